/*
 * A view model for the drama test dialog. It holds the master repository, the current index into
 * an array of all character masters, and a ContentModels array. That array is replaced either by
 * the category list or by one category's drama list. Each assignment goes through SetProperty,
 * which lets the dialog react to the ContentModels property name.
 */
using System.ComponentModel;
using System.Linq;
using GeneratedCommon.Data;

namespace BrateVo.DotRike.Development
{
    public class DebugDramaTestDialogModel: BindableBase
    {
        /// <summary>
        /// This struct holds the backing field so it can be passed by ref to SetProperty.
        /// </summary>
        struct NotifyRecord
        {
            public DebugContentModel[] ContentModels;
        }

        MasterRepository _masters;
        int _characterIndex;
        CharacterMaster[] _characterMasters;
        NotifyRecord _value;

        /// <summary>
        /// This needs at least one character, because the index starts at 0.
        /// </summary>
        public CharacterMaster CharacterMaster => _characterMasters[_characterIndex];

        public DebugDramaTestDialogModel(MasterRepository Masters)
        {
            _masters = Masters;
            _characterIndex = 0;
            _characterMasters = Masters.Characters.ToArray();
            CreateCategoryContentModels();
        }

        public void CreateCategoryContentModels()
        {
            ContentModels = _masters.Dramas.Select(x => new DebugContentModel(x.Id, $"{x.Id}. {x.Title}", x)).ToArray();
        }
        public void CreateDramaContentModels(int categoryId)
        {
            ContentModels = _masters.GetDrama(categoryId).Dramas.Select(x => new DebugContentModel(x.Id, $"{x.Id}. {x.Title}", x)).ToArray();
        }

        /// <summary>
        /// The index wraps to the start. With three characters it goes 0, 1, 2, 0.
        /// </summary>
        public void ChangeCharacter()
        {
            _characterIndex++;
            if (_characterIndex >= _characterMasters.Length) _characterIndex = 0;
        }

        public DebugContentModel[] ContentModels
        {
            get => _value.ContentModels;
            set => SetProperty(ref _value.ContentModels, value, ContentModelsProperty);
        }
        /// <summary>
        /// A single cached instance is reused for every ContentModels notification.
        /// </summary>
        static readonly PropertyChangedEventArgs ContentModelsProperty
            = new PropertyChangedEventArgs(nameof(ContentModels));
    }
}
