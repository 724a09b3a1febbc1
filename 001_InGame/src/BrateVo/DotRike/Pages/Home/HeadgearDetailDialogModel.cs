/*
 * Prepares the display data for the headgear detail dialog from an item master and a character id.
 * Name and description come straight from the master, and the ability text is rebuilt on each
 * read. A character preview is created only for headgear items.
 */
using GeneratedCommon.Data;
using BrateVo.DotRike.Common.Thumbnail;

namespace BrateVo.DotRike.Pages.Home
{
    public class HeadgearDetailDialogModel : BindableBase
    {
        ItemMaster _itemMaster;
        int _characterMasterId;
        
        public string Name => _itemMaster.GetDisplayName();
        
        public ItemThumbnailContentModel Thumbnail { get; private set; }
        
        public string Description => _itemMaster.Description;
        
        public string EffectiveText
        {
            get
            {
                // Puts each non-empty ability text on its own line and trims the trailing newline.
                // Two abilities "A" and "B" give "A", newline, "B", and no abilities give an empty
                // string.
                var stringLangBuilder = new System.Text.StringBuilder();
                foreach (var ability in _itemMaster.Abilities.EmptyIfNull())
                {
                    var abilityText = ability.GetAbilityText(true);
                    if (!string.IsNullOrEmpty(abilityText))
                    {
                        stringLangBuilder.AppendLine(abilityText);
                    }
                }
                return stringLangBuilder.ToString().TrimEnd();
            }
        }
        
        public RenderCharacterViewModel RenderCharacter { get; private set; }

        public HeadgearDetailDialogModel(MasterRepository masters, ItemMaster itemMaster, int characterMasterId)
        {
            _itemMaster = itemMaster;
            _characterMasterId = characterMasterId;

            // The character master supplies only the image id for the preview.
            var characterMaster = masters.GetCharacter(_characterMasterId);

            Thumbnail = new ItemThumbnailContentModel(itemMaster.Type, itemMaster.ImageId);
            var state = RenderCharacterViewModel.InitialRenderCharacterState.None;

            // Any other item type leaves RenderCharacter null.
            switch (itemMaster.Type)
            {
                case ItemCategoryType.Headgear:
                    RenderCharacter = new RenderCharacterViewModel(characterMaster.ImageId, null, null, itemMaster, state);
                    break;
            }

        }
    }
}
