/*
 * Holds the player's options in a ClientConfig read from clientconfig.json in the game's storage
 * when the model is built. The property setters change only this in-memory copy; nothing reaches
 * storage until SaveClientConfig, except SetGdprAgreed, which writes at once. LanguageCode and
 * UsePushNotifications publish to their observables only when the value really changes. The static
 * language methods read and write the file on their own, so they need no GameModel and do not
 * touch an instance's loaded copy.
 */
using System;
using System.Linq;
using System.Reactive.Subjects;
using GeneratedCommon.Serialization.Json;
using WelneLio.Storage;

namespace BrateVo.DotRike.Game.Children
{
    /// <summary>
    /// The player's options, kept in the client config file apart from the save (it outlives a
    /// deleted save and is read before the masters).
    /// </summary>
    public class OptionModel
    {
        const string ClientConfigFileName = "clientconfig.json";

        readonly GameModel _game;
        readonly Subject<LanguageCode> _languageCodeChanged = new Subject<LanguageCode>();
        readonly Subject<bool> _usePushNotificationsChanged = new Subject<bool>();
        /// <summary>
        /// Every property reads and writes through this copy; Delete replaces it rather than
        /// editing it.
        /// </summary>
        ClientConfig _config;

        internal OptionModel(GameModel game)
        {
            _game = game;
            _config = ReadConfig(game.Storage);
        }

        public float BgmVolume
        {
            get { return _config.BgmVolume; }
            set { _config.BgmVolume = value; }
        }

        public float SeVolume
        {
            get { return _config.SeVolume; }
            set { _config.SeVolume = value; }
        }

        public float VoiceVolume
        {
            get { return _config.VoiceVolume; }
            set { _config.VoiceVolume = value; }
        }

        public bool IsUseGamePad
        {
            get { return _config.IsUseGamePad; }
            set { _config.IsUseGamePad = value; }
        }

        public bool IsLeftHanded
        {
            get { return _config.IsLeftHanded; }
            set { _config.IsLeftHanded = value; }
        }

        public bool IsDashModeDisabled
        {
            get { return _config.IsDashModeDisabled; }
            set { _config.IsDashModeDisabled = value; }
        }

        public bool DefaultIsAutoDash
        {
            get { return _config.DefaultIsAutoDash; }
            set { _config.DefaultIsAutoDash = value; }
        }

        public bool IsSignin
        {
            get { return _config.IsSignin; }
            set { _config.IsSignin = value; }
        }

        public bool UsePushNotifications
        {
            get { return _config.UsePushNotifications; }
            set
            {
                // Setting the same value does nothing, so subscribers see only changes.
                if (_config.UsePushNotifications == value) return;
                _config.UsePushNotifications = value;
                _usePushNotificationsChanged.OnNext(value);
            }
        }

        /// <summary>
        /// 0 until a language is chosen.
        /// </summary>
        public LanguageCode LanguageCode
        {
            get { return _config.LanguageCode; }
            set
            {
                if (_config.LanguageCode == value) return;
                _config.LanguageCode = value;
                _languageCodeChanged.OnNext(value);
            }
        }

        public IObservable<LanguageCode> LanguageCodeChanged => _languageCodeChanged;

        public IObservable<bool> UsePushNotificationsChanged => _usePushNotificationsChanged;

        public void SaveClientConfig()
        {
            WriteConfig(_game.Storage, _config);
        }

        /// <summary>
        /// Forgets the options.
        /// </summary>
        public void Delete()
        {
            // The file is removed and defaults come back in memory, without raising the change
            // events.
            _game.Storage.Delete(ClientConfigFileName);
            _config = new ClientConfig();
        }

        public bool GetGdprAgreed()
        {
            return _config.IsGdprAgreed;
        }

        public void SetGdprAgreed()
        {
            _config.IsGdprAgreed = true;
            // Written at once, unlike the plain option setters.
            SaveClientConfig();
        }

        /// <summary>
        /// The language's own name from the masters, or its code when the masters lack it.
        /// </summary>
        public string GetLanguageDisplayName(LanguageCode languageCode)
        {
            // The masters may still be null when options are read; then, or when the language is
            // missing, the enum's name is shown.
            var language = _game.Masters == null ? null : _game.Masters.Languages.FirstOrDefault(x => x.Code == languageCode);
            return language == null ? languageCode.ToString() : language.Name;
        }

        public static LanguageCode GetCurrentLanguageCode(IStorage storage)
        {
            return ReadConfig(storage).LanguageCode;
        }

        public static void SetCurrentLanguageCode(IStorage storage, LanguageCode languageCode)
        {
            // Reading first keeps the other saved options; an unreadable file is replaced with
            // defaults plus this language.
            var config = ReadConfig(storage);
            config.LanguageCode = languageCode;
            WriteConfig(storage, config);
        }

        /// <summary>
        /// The config in the storage; defaults when there is none or it cannot be read.
        /// </summary>
        static ClientConfig ReadConfig(IStorage storage)
        {
            var file = new JsonFileStorage<ClientConfig>(storage, ClientConfigFileName, JsonSerializerFactory.Instance);
            try
            {
                // Any read or parse error gives a fresh default config instead of throwing.
                return file.Exists() ? file.Read() : new ClientConfig();
            }
            catch (Exception)
            {
                return new ClientConfig();
            }
        }

        static void WriteConfig(IStorage storage, ClientConfig config)
        {
            // Overwrites the whole file with the given config.
            new JsonFileStorage<ClientConfig>(storage, ClientConfigFileName, JsonSerializerFactory.Instance).Save(config);
        }
    }

    /// <summary>
    /// Stored as JSON; the initializers are what a new player and an unreadable file get: full
    /// volumes, push notifications on, every other flag off and language 0.
    /// </summary>
    public class ClientConfig
    {
        public float BgmVolume { get; set; } = 1f;

        public float SeVolume { get; set; } = 1f;

        public float VoiceVolume { get; set; } = 1f;

        public bool IsUseGamePad { get; set; }

        public bool IsLeftHanded { get; set; }

        public bool IsDashModeDisabled { get; set; }

        public bool DefaultIsAutoDash { get; set; }

        public bool IsSignin { get; set; }

        public bool UsePushNotifications { get; set; } = true;

        public LanguageCode LanguageCode { get; set; }

        public bool IsGdprAgreed { get; set; }
    }
}
