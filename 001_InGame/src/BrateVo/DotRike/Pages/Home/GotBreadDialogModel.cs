/*
 * Holds the text and thumbnail for a dialog announcing an acquired item. The message is formatted
 * once at construction from the item's display name. Name and description are read from the master
 * on each access.
 */
using BrateVo.DotRike.Common.Thumbnail;
using GeneratedCommon.Data;

namespace BrateVo.DotRike.Pages.Home
{
    public class GotBreadDialogModel : BindableBase
    {
        ItemMaster _master;
        
        public string Description { get; private set; }
        
        public string ItemName => _master.GetDisplayName();
        
        public ItemThumbnailContentModel Thumbnail { get; private set; }
        
        public string ItemDescription => _master.Description;

        public GotBreadDialogModel(ItemMaster itemMaster)
        {
            _master = itemMaster;

            Description = string.Format(TermDefinition.HomePage.AcquiredBreadFormat, ItemName);
            Thumbnail = new ItemThumbnailContentModel(_master.Type, _master.ImageId);
        }
    }
}
