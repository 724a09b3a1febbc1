/*
 * Holds one detail text for the detail view. It is set once in the constructor, and no change is
 * ever raised for it.
 */
namespace BrateVo.DotRike.Views
{
    using GeneratedCommon.Data;

    /// <summary>
    /// 図鑑DocumentItemDetailのモデル
    /// </summary>
    public class DocumentItemDetailContentModel : BindableBase
    {
        /// <summary>
        /// 紹介文.
        /// </summary>
        public string DetailText { get; private set; }

        public DocumentItemDetailContentModel(string detailText)
        {
            this.DetailText = detailText;
        }
    }
}
