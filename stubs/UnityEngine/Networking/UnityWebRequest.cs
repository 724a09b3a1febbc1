// Stand-in for the Unity engine: UnityEngine.Networking (UnityWebRequest, UnityWebRequestAssetBundle and the asset
// bundle download handler). Requests read this machine's files, given as a path or a file:// address: an asset bundle
// is a directory. Nothing is fetched from the network: any other address fails as a connection error.
using System;
using System.IO;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public abstract class DownloadHandler
    {
        internal abstract void Receive(string localPath);
    }

    public class DownloadHandlerAssetBundle : DownloadHandler
    {
        private AssetBundle m_Bundle;
        private string m_Path;

        internal override void Receive(string localPath) => m_Path = localPath;

        /// <summary>The bundle (opened on first call), or null when the address held no bundle.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (m_Bundle == null && m_Path != null && Directory.Exists(m_Path))
                {
                    m_Bundle = AssetBundle.LoadFromFile(m_Path);
                }
                return m_Bundle;
            }
        }

        public static AssetBundle GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerAssetBundle)?.assetBundle;
    }

    public class UnityWebRequest : IDisposable
    {
        private readonly string m_Url;

        internal UnityWebRequest(string url, DownloadHandler downloadHandler)
        {
            m_Url = url;
            this.downloadHandler = downloadHandler;
        }

        public DownloadHandler downloadHandler { get; }

        public string error { get; private set; }

        public bool isNetworkError => error != null;

        /// <summary>No HTTP server answers here, so no request ends in an HTTP error.</summary>
        public bool isHttpError => false;

        /// <summary>The local path of a file address or path; null for a network address.</summary>
        private static string LocalPath(string url)
        {
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                return Uri.UnescapeDataString(new Uri(url).LocalPath);
            }
            return url.Contains("://") ? null : Path.GetFullPath(url);
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var path = LocalPath(m_Url);
            if (path == null || !File.Exists(path) && !Directory.Exists(path))
            {
                error = "Cannot connect to destination host";
            }
            else
            {
                downloadHandler.Receive(path);
            }
            var op = new UnityWebRequestAsyncOperation();
            op.Complete();
            return op;
        }

        public void Dispose()
        {
        }
    }

    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri) => new UnityWebRequest(uri, new DownloadHandlerAssetBundle());
    }
}
