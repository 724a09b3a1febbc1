/*
 * Manages the game's display language. When no language is saved, it picks one from the OS; it
 * saves changes in the option model's client config and reloads master data whenever the language
 * is set. Loading puts a folder for the chosen language in front of the shared resource folder,
 * then reads the saved sync result; if that read throws, the result is deleted and an error dialog
 * is shown. Static accessors let code without a main scene read or write the language code
 * directly in local storage.
 */
using System;
using System.Collections;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GeneratedCommon.Serialization;
using WelneLio;
using WelneLio.Inventories;
using WelneLio.Resource;
using WelneLio.Storage;
using BrateVo.DotRike.Game;
using BrateVo.DotRike.Game.Children;
using BrateVo.DotRike.Pages;
using TaskNavigation.Navigatables.Dialogs;
using GeneratedCommon.Tasks;

namespace BrateVo.DotRike
{
    public class LocalizationManager
    {
        private string _resourcePath;
        private ISerializerFactory _serializer;
        private GameModel _game;
        private OptionModel _optionModel;
        private DialogGroup _dialogGroup;

        public LanguageCode LanguageCode
        {
            get { return _optionModel.LanguageCode; }
        }

        public string CurrentLanguageDisplayName
        {
            get { return _optionModel.GetLanguageDisplayName(LanguageCode); }
        }

        /// <summary>
        /// Stays false until Initialize finds a saved language or SaveLanguageCodeSetting runs; a
        /// language detected from the OS leaves it false.
        /// </summary>
        public bool IsLanguageSelected { get; private set; }

        /// <summary>
        /// マスターデータの一覧を返す
        /// </summary>
        public LanguageMaster[] LanguageMasters
        {
            get { return _game.Masters.Languages.ToArray(); }
        }

        /// <summary>
        /// Prefers the live manager of the current main scene; before one exists, it reads the
        /// stored setting straight from the persistent data folder.
        /// </summary>
        public static LanguageCode CurrentLanguageCode
        {
            get
            {
                var main = MainScene.Current;
                if (main != null)
                {
                    return main.LocalizationManager.LanguageCode;
                }

                var local = new LocalFolderStorage(UnityEngine.Application.persistentDataPath);
                return OptionModel.GetCurrentLanguageCode(local);
            }
        }

        public static void SetCurrentLanguageCode(LanguageCode languageCode)
        {
            // With a main scene, the choice is saved and masters are reloaded without waiting, so
            // this call returns before the new language has loaded. Without one, only the stored
            // setting changes.
            var main = MainScene.Current;
            if (main != null)
            {
                main.LocalizationManager.SaveLanguageCodeSetting(languageCode);
                main.LocalizationManager.LoadMastersAsync(languageCode, CancellationToken.None).FireAndForget();
            }
            else
            {
                var local = new LocalFolderStorage(UnityEngine.Application.persistentDataPath);
                OptionModel.SetCurrentLanguageCode(local, languageCode);
            }
        }

        public IObservable<LanguageCode> LanguageCodeChanged
        {
            get
            {
                return _game.OptionModel.LanguageCodeChanged;
            }
        }

        /// <summary>
        /// The language served by the base resource folder alone, and the fallback for any OS
        /// language not recognised below.
        /// </summary>
        private LanguageCode UniversalLanguageCode = LanguageCode.Japanese;

        public LocalizationManager(GameModel game, DialogGroup dialogGroup, string resourcePath, ISerializerFactory serializer)
        {
            _game = game;
            _dialogGroup = dialogGroup;
            _optionModel = _game.OptionModel;
            _resourcePath = resourcePath;
            _serializer = serializer;
            IsLanguageSelected = false;
        }

        public void Initialize()
        {
            // A language code of 0 means no language has been saved yet.
            IsLanguageSelected = _optionModel.LanguageCode != 0; // 言語設定が存在するとき
            if (!IsLanguageSelected)
            {
                // クライアントコンフィグに言語設定がないとき、OS言語から判別した言語設定を設定ファイルに反映しておく
                _optionModel.LanguageCode = DetectOSLanguageSetting();
                // The detected language is written to the client config at once, so later reads,
                // including the static CurrentLanguageCode, see it.
                _optionModel.SaveClientConfig();
            }
        }

        // デバイスの言語設定を対応言語に合わせて自動判別する言語を追加する際は判定処理もここに実装
        private LanguageCode DetectOSLanguageSetting()
        {
            switch (UnityEngine.Application.systemLanguage)
            {

                case UnityEngine.SystemLanguage.English:
                    return LanguageCode.English;

                case UnityEngine.SystemLanguage.Japanese:
                    return LanguageCode.Japanese;

                // Every other OS language, such as French, falls back to Japanese.
                default:
                    return UniversalLanguageCode;
            }
        }

        /// <summary>
        /// 言語ごとのリソースを優先して参照するリソースプロバイダを組み立ててマスターデータを読み込み、
        /// 読み込み後にセーブデータに対応する文言を読み込む
        /// </summary>
        public Task LoadMastersAsync(LanguageCode languageCode, CancellationToken ct)
        {
            var resourceProviders = new ResourceProviderGroup();
            // For a language other than the base one, an extra folder named after the lower-cased
            // enum name is added first; for example, English gives _resourcePath + "/english". The
            // base folder is always added last.
            if (languageCode != UniversalLanguageCode)
            {
                ConditionalDebug.Log(string.Format("Language setting={0}", languageCode));
                resourceProviders.Children.Add(new AssetBundleResourceProvider()
                {
                    RootPath = _resourcePath + "/" + languageCode.ToString().ToLower()
                });
            }
            resourceProviders.Children.Add(new AssetBundleResourceProvider() { RootPath = _resourcePath });

            var rawDataResourceProvider = new RawDataResourceProvider(resourceProviders);
            // Cancellation is checked only here, after the providers are built; a cancelled token
            // returns a completed Task and nothing is loaded.
            if (ct.IsCancellationRequested)
            {
                return Task.CompletedTask;
            }

            return _game.LoadMastersAsync(rawDataResourceProvider, _serializer, ct).OnSuccessWithTask(() =>
            {
                // ローカライズは言語が変更になるたびに読み込まれるため、ゲームマスターの読み込み後に実行する
                return TaskHelper.StartCoroutine(LoadSavedataIterator());
            });
        }

        public void SaveLanguageCodeSetting(LanguageCode code)
        {
            _optionModel.LanguageCode = code;
            _optionModel.SaveClientConfig();
            // Any explicit save counts as a choice, so IsLanguageSelected becomes true even when
            // the same language had been detected automatically.
            IsLanguageSelected = true;
        }

        public string GetTerm(string key)
        {
            var term = _game.Masters.GetTermDefinition(new Identity(key));
            // A missing key yields an empty string rather than null.
            return term == null ? "" : term.DisplayTerm;
        }

        /// <summary>
        /// Retries until LoadSyncResult completes without throwing. After each failure the sync
        /// result is deleted, the damaged-data error is shown, and loading is tried again.
        /// </summary>
        private IEnumerator LoadSavedataIterator()
        {
            // セーブデータに対応する文言の読み込みを行う
            while (true)
            {
                // The exception is captured here and handled after the try block, because C#
                // iterators cannot yield inside a try block that has a catch clause.
                Exception exception = null;
                try
                {
                    _game.LoadSyncResult();
                }
                catch (Exception e)
                {
                    exception = e;
                }

                if (exception == null)
                {
                    break;
                }

                // The sync result is deleted before the dialog appears, so it is already removed
                // while the error is on screen.
                _game.DeleteSyncResult();

                var message = TermDefinition.Common.SaveDataDamegedDesciption;
                yield return _dialogGroup.ShowAsync(TermDefinition.Common.Error, message);
            }
        }
    }
}
