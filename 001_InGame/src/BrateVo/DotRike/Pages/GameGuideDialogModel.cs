/*
 * Holds the title and document items that GameGuideDialog reads once per bind; neither changes
 * after construction.
 */
using GeneratedCommon.Data;
namespace BrateVo.DotRike.Pages
{
    /// <summary>
    /// GameGuideDialog の ViewModel
    /// </summary>
    public class GameGuideDialogModel : BindableBase
    {
        public string Title { get; private set; }

        public DocumentItem[] DocumentItems { get; private set; }

        public GameGuideDialogModel(string title, DocumentItem[] items)
        {
            Title = title;
            DocumentItems = items;
        }
    }
}
