/*
 * Loads Unity asset bundles from the platform folder under StreamingAssets and exposes each load
 * as a Task by running coroutines through TaskHelper. InitializeAsync must finish first: it loads
 * the bundle named after the platform and reads its AssetBundleManifest, and every later bundle
 * load throws until that manifest is set. Finished bundles are cached by name with a reference
 * count. Downloads are kept in a second table, so concurrent requests for one name share a single
 * task. After a bundle loads, the manifest's dependency list for it is loaded through the same
 * cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using GeneratedCommon.Tasks;
using WelneLio;
using UnityEngine;
using UnityEngine.Networking;

namespace BrateVo.DotRike.AssetBundleManager
{
	public class AssetBundleManager
	{
		AssetBundleManifest _assetBundleManifest;
		string _baseDownloadingURL = "";
		
		/// <summary>
		/// Filled only when a download succeeds, so a lookup here never finds a bundle that is
		/// still downloading.
		/// </summary>
		Dictionary<string, LoadedAssetBundle> _loadedAssetBundles = new Dictionary<string, LoadedAssetBundle>();
		/// <summary>
		/// Every started download, keyed by bundle name. Entries stay after completion, so once a
		/// download has failed, later requests for that name get the same task back.
		/// </summary>
		Dictionary<string, Task<LoadedAssetBundle>> _downloadingTasks = new Dictionary<string, Task<LoadedAssetBundle>>();
		
		
		public AssetBundleManager()
		{
			var format = "{0}/{1}/{2}/";
			// Produces <streamingAssetsPath>/AssetBundles/<platform>/ with a trailing slash, so
			// LoadAssetBundleInternalIterator can append a bundle name directly.
			_baseDownloadingURL = string.Format(format, Application.streamingAssetsPath, "AssetBundles", Utility.GetPlatformName());
		}

		public Task InitializeAsync()
		{
			return TaskHelper.StartCoroutine(
				InitializeIterator(Utility.GetPlatformName())
			);
		}

		IEnumerator InitializeIterator(string manifestAssetBundleName)
		{
			// The true flag skips the manifest-null guard and the dependency pass, since both need
			// the manifest this call is about to produce.
			var loadAssetBundleTask = LoadAssetBundleAsync(manifestAssetBundleName, true);
			yield return loadAssetBundleTask;

			var assetBundle = loadAssetBundleTask.Result.AssetBundle;
			Debug.Log(assetBundle.GetAllAssetNames());
			var t = TaskHelper.StartCoroutine<UnityEngine.Object>(
				c => LoadAssetIterator(c, assetBundle, "AssetBundleManifest", typeof(AssetBundleManifest))
			);
			yield return t;

			// Set only after the asset load finishes, so ordinary bundle loads requested before
			// then still throw.
			_assetBundleManifest = (AssetBundleManifest)t.Result;
		}
		
		Task<LoadedAssetBundle> LoadAssetBundleAsync(string assetBundleName, bool isLoadingAssetBundleManifest = false)
		{
			Debug.Log("Loading Asset Bundle " + (isLoadingAssetBundleManifest ? "Manifest: " : ": ") + assetBundleName);
			
			// Ordinary loads need the manifest to resolve dependencies. This throw happens
			// synchronously, before any task is created.
			if (!isLoadingAssetBundleManifest && _assetBundleManifest == null)
			{
				throw new Exception("Please initialize AssetBundleManifest by calling AssetBundleManager.Initialize()");
			}
			
			return TaskHelper.StartCoroutine<LoadedAssetBundle>(
				c => LoadAssetBundleIterator(c, assetBundleName, isLoadingAssetBundleManifest)
			);
		}
		
		IEnumerator LoadAssetBundleIterator(Action<LoadedAssetBundle> setResult, string assetBundleName, bool isLoadingAssetBundleManifest)
		{
			var task = LoadAssetBundleInternalAsync(assetBundleName);
			yield return task;
			
			// The bundle is handed to the caller's task before dependencies are loaded, and the
			// iterator keeps running afterwards to load them.
			setResult(task.Result);
			
			if (!isLoadingAssetBundleManifest)
			{
				yield return LoadDependenciesIterator(assetBundleName);
			}
		}
		
		Task<LoadedAssetBundle> LoadAssetBundleInternalAsync(string assetBundleName)
		{
			LoadedAssetBundle bundle = null;
			// Each call that finds a finished bundle raises its count. Example: one download
			// followed by two later calls gives ReferencedCount 3. Callers that receive the shared
			// in-flight task add nothing.
			_loadedAssetBundles.TryGetValue(assetBundleName, out bundle);
			if (bundle != null)
			{
				bundle.AddReferencedCount();
				return Task.FromResult(bundle);
			}
			
			Task<LoadedAssetBundle> downloadingTask;
			if (_downloadingTasks.TryGetValue(assetBundleName, out downloadingTask))
			{
				return downloadingTask;
			}
			
			var task = TaskHelper.StartCoroutine<LoadedAssetBundle>(
				c => LoadAssetBundleInternalIterator(c, assetBundleName)
			);
			// Registered before the coroutine yields, so a request for the same name made in the
			// meantime gets this task instead of starting a second download.
			_downloadingTasks.Add(assetBundleName, task);
			
			// The cache is filled only on success. A failed download leaves nothing here.
			task.OnSuccess(r => {
					_loadedAssetBundles.Add(assetBundleName, r);
				});
			return task;
		}
		
		IEnumerator LoadAssetBundleInternalIterator(Action<LoadedAssetBundle> setResult, string assetBundleName)
		{
			string url = _baseDownloadingURL + assetBundleName;
			
			using (var uwr = UnityWebRequestAssetBundle.GetAssetBundle(url))
			{
				yield return uwr.SendWebRequest();
				
				// Either error flag ends the load with an exception carrying the bundle name, the
				// URL and the request's error text.
				if (uwr.isNetworkError || uwr.isHttpError)
				{
					Debug.Log(uwr.error);
					throw new Exception(string.Format("Failed downloading bundle {0} from {1}: {2}", assetBundleName, url, uwr.error));
				}
				
				// GetContent gives null when the downloaded data is not an asset bundle.
				AssetBundle bundle = DownloadHandlerAssetBundle.GetContent(uwr);
				if (bundle == null)
				{
					throw new Exception(string.Format("{0} is not a valid asset bundle.", assetBundleName));
				}
				
				setResult(new LoadedAssetBundle(bundle));
			}
		}
		
		IEnumerator LoadDependenciesIterator(string assetBundleName)
		{
			if (_assetBundleManifest == null)
			{
				throw new Exception("Please initialize AssetBundleManifest by calling AssetBundleManager.Initialize()");
			}
			
			// Get dependecies from the AssetBundleManifest object..
			string[] dependencies = _assetBundleManifest.GetAllDependencies(assetBundleName);
			// GetAllDependencies returns direct and indirect dependencies, so the loop needs no
			// recursion. An empty array ends the pass at once.
			if (dependencies.Length == 0)
				yield break;
			
			for (int i = 0; i < dependencies.Length; ++i)
			{
				// Each dependency goes through the cache, so one already loaded only has its count
				// raised. Dependencies are awaited one after another, in manifest order.
				yield return LoadAssetBundleInternalAsync(dependencies[i]);
			}
		}
		
		public Task<string[]> GetAllAssetNamesAsync(string assetBundleName)
		{
			Debug.Log("from " + assetBundleName + " bundle");
			return LoadAssetBundleAsync(assetBundleName).OnSuccess(r => r.AssetBundle.GetAllAssetNames());
		}
		
		/// <summary>
		/// Synchronous: only bundles already in the finished cache are used, and null comes back
		/// otherwise, including while a download is still running. The reference count is not
		/// touched.
		/// </summary>
		public UnityEngine.Object LoadAsset(string assetBundleName, string path, Type type)
		{
			LoadedAssetBundle loadedBundle = null;
			_loadedAssetBundles.TryGetValue(assetBundleName, out loadedBundle);
			if (loadedBundle == null)
				return null;
			
			return loadedBundle.AssetBundle.LoadAsset(path, type);
		}

		public UnityEngine.Object[] LoadAssetAll(string assetBundleName, string path, Type type)
		{
			LoadedAssetBundle loadedBundle = null;
			_loadedAssetBundles.TryGetValue(assetBundleName, out loadedBundle);
			if (loadedBundle == null)
				return null;
			
			return loadedBundle.AssetBundle.LoadAssetWithSubAssets(path, type);
		}

		public Task<UnityEngine.Object> LoadAssetAsync(string assetBundleName, string path, Type type)
		{
			Debug.Log("Loading " + path + " from " + assetBundleName + " bundle");
			
			// The asset load starts only after the bundle task and its dependency pass succeed.
			return LoadAssetBundleAsync(assetBundleName).OnSuccessWithTask(r =>
				TaskHelper.StartCoroutine<UnityEngine.Object>(
					c => LoadAssetIterator(c, r.AssetBundle, path, type)
				)
			);
		}
		
		IEnumerator LoadAssetIterator(Action<UnityEngine.Object> setResult, AssetBundle assetBundle, string assetPath, Type type)
		{
			var req = assetBundle.LoadAssetAsync(assetPath, type);
			// WaitWhile re-checks the request every frame until it is done.
			yield return new WaitWhile(() => !req.isDone);
			setResult(req.asset);
		}

		/// <summary>
		/// Pairs a bundle with a count that starts at 1 for the load that created it and rises by
		/// one on each cache hit. Nothing in this class lowers it.
		/// </summary>
		public class LoadedAssetBundle
		{
			public AssetBundle AssetBundle { get; private set; }
			public int ReferencedCount { get; private set; }
			
			public LoadedAssetBundle(AssetBundle assetBundle)
			{
				AssetBundle = assetBundle;
				ReferencedCount = 1;
			}
			
			public void AddReferencedCount()
			{
				ReferencedCount++;
			}
		}
	}
}
