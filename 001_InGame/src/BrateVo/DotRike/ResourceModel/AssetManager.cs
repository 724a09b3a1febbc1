/*
 * Lazily builds and caches resource providers for drama assets and sounds. Sounds is a group
 * wrapping an asset-bundle provider rooted at "Sounds". Dramas is a ResourceManager that combines
 * a "Drama"-rooted provider with that same Sounds instance, so drama lookups can also reach sound
 * assets. Each provider is created on first access and reused afterwards.
 */
using System;
using WelneLio.Resource;
using System.Reactive.Disposables;

namespace BrateVo.DotRike.ResourceModel
{
    public class AssetManager : IDisposable
    {
        public const string DramaImagePath = "Drama";
        IResourceProvider _dramaResources;

        public const string SoundPath = "Sounds";
        IResourceProvider _sounds;

        public IResourceProvider Dramas
        {
            get
            {
                if (this._dramaResources == null)
                {
                    var resourceManager = new ResourceManager();
                    resourceManager.Children.Add(new AssetBundleResourceProvider() { RootPath = DramaImagePath });
                    // Reading Sounds here creates or reuses the cached sound provider, so Dramas
                    // and Sounds share one instance.
                    resourceManager.Children.Add(this.Sounds);
                    this._dramaResources = resourceManager;
                }
                return this._dramaResources;
            }
        }

        public IResourceProvider Sounds
        {
            get { return this._sounds ?? (this._sounds = this.GetAudioResourceProvider(SoundPath)); }
        }

        IResourceProvider GetAudioResourceProvider(string path)
        {
            // A null path gives a provider with its default RootPath instead of setting one.
            var abrp = path != null ? new AssetBundleResourceProvider() { RootPath = path } : new AssetBundleResourceProvider();
            var group = new ResourceProviderGroup();
            group.Children.Add(abrp);
            return group;
        }

        CompositeDisposable _disposable = new CompositeDisposable();
        public void Dispose()
        {
            _disposable.Dispose();
        }
    }
}
