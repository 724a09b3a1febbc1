using GeneratedCommon.Data;

namespace BrateVo.DotRike.Pages
{
    /// <summary>
    /// One tamed monster in the favourites dialog; IsFavorite is its mark, changed by the dialog's toggles.
    /// </summary>
    public class FavoriteMonstersContentModel : BindableBase
    {
        private bool _isFavorite;

        /// <summary>
        /// Position in the tamed-enemy list.
        /// </summary>
        public int Index { get; private set; }

        public GalleryMasterEnemy GalleryMasterEnemy { get; private set; }

        public bool IsFavorite
        {
            get { return _isFavorite; }
            set { SetProperty(ref _isFavorite, value); }
        }

        public FavoriteMonstersContentModel(int index, GalleryMasterEnemy galleryMasterEnemy, bool isFavorite)
        {
            Index = index;
            GalleryMasterEnemy = galleryMasterEnemy;
            _isFavorite = isFavorite;
        }
    }
}
