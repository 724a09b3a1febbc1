/*
 * Carries the text and image id shown by ImageDialog; both are set once in the constructor.
 */
using GeneratedCommon.Data;

namespace BrateVo.DotRike.Pages.Dungeon
{
    public class ImageDialogModel : BindableBase
    {
        public string Description { get; private set; }

        public int ImageId { get; private set; }

        public ImageDialogModel(string description, int imageId)
        {
            this.Description = description;
            this.ImageId = imageId;
        }
    }
}
