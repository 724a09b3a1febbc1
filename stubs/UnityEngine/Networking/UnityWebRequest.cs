// Stand-in for the Unity engine: UnityEngine.Networking (UnityWebRequest, UnityWebRequestAssetBundle and the download
// handlers). Requests read this machine's files, given as a path or a file:// address: an asset bundle is a
// directory, other data a file. Nothing is fetched from the network: any other address fails as a connection error.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public abstract class DownloadHandler : IDisposable
    {
        public bool isDone { get; internal set; }

        internal virtual void Receive(string localPath)
        {
        }

        public virtual void Dispose()
        {
        }
    }

    public class DownloadHandlerAssetBundle : DownloadHandler
    {
        private AssetBundle m_Bundle;
        private string m_Path;

        public DownloadHandlerAssetBundle(string url, uint crc)
        {
        }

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
        public const string kHttpVerbGET = "GET";

        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError,
        }

        private bool m_Sent;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, object uploadHandler) : this(url, method)
        {
            this.downloadHandler = downloadHandler;
        }

        public string url { get; set; }

        public string method { get; set; }

        public DownloadHandler downloadHandler { get; set; }

        public bool disposeDownloadHandlerOnDispose { get; set; } = true;

        public long responseCode { get; private set; }

        public string error { get; private set; }

        public Result result { get; private set; } = Result.InProgress;

        public bool isNetworkError => result == Result.ConnectionError || result == Result.DataProcessingError;

        public bool isHttpError => result == Result.ProtocolError;

        /// <summary>The local path of a file address or path; null for a network address.</summary>
        internal static string LocalPath(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                return Uri.UnescapeDataString(new Uri(url).LocalPath);
            }
            if (url.Contains("://"))
            {
                return null;
            }
            return Path.GetFullPath(url);
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            if (!m_Sent)
            {
                m_Sent = true;
                var path = LocalPath(url);
                if (path == null)
                {
                    Fail(Result.ConnectionError, "Cannot connect to destination host");
                }
                else if (!File.Exists(path) && !Directory.Exists(path))
                {
                    Fail(Result.ConnectionError, "Cannot connect to destination host");
                }
                else
                {
                    try
                    {
                        downloadHandler?.Receive(path);
                        responseCode = 200;
                        result = Result.Success;
                    }
                    catch (IOException e)
                    {
                        Fail(Result.DataProcessingError, e.Message);
                    }
                    catch (UnauthorizedAccessException e)
                    {
                        Fail(Result.DataProcessingError, e.Message);
                    }
                }
                if (downloadHandler != null)
                {
                    downloadHandler.isDone = true;
                }
            }
            op.Complete();
            return op;
        }

        private void Fail(Result failure, string message)
        {
            result = failure;
            error = message;
            responseCode = 0;
        }

        public void Dispose()
        {
            if (disposeDownloadHandlerOnDispose)
            {
                downloadHandler?.Dispose();
            }
        }
    }

    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri) => GetAssetBundle(uri, 0u);

        public static UnityWebRequest GetAssetBundle(string uri, uint crc) =>
            new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAssetBundle(uri, crc), null);
    }
}
