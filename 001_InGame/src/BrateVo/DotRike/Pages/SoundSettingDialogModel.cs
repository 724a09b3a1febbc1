/*
 * Exposes the option model's music, effect and voice volumes as pass-through properties, so reads
 * and writes go straight to the shared OptionModel. Nothing is cached here, and SaveClientConfig
 * hands persistence to that same model.
 */
using WelneLio.ComponentModel;
using BrateVo.DotRike.Game.Children;
using UnityEngine;

namespace BrateVo.DotRike.Pages
{
    public class SoundSettingDialogModel : DisposeOnDetachingBindableBase
    {
        OptionModel _optionModel;
        public float BgmVolume
        {
            get { return _optionModel.BgmVolume; }
            set { _optionModel.BgmVolume = value; }
        }
        public float SeVolume
        {
            get { return _optionModel.SeVolume; }
            set { _optionModel.SeVolume = value; }
        }
        public float VoiceVolume
        {
            get { return _optionModel.VoiceVolume; }
            set { _optionModel.VoiceVolume = value; }
        }

        public SoundSettingDialogModel(OptionModel optionModel)
        {
            _optionModel = optionModel;
        }
        public void SaveClientConfig()
        {
            _optionModel.SaveClientConfig();
        }
    }
}
