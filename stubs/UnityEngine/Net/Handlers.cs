// Stand-in for UnityEngine.Networking's upload and download handlers: they hold the bytes sent and received.
using System;
using System.Text;

namespace UnityEngine.Networking
{
    public class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }

        /// <summary>
        /// Empty in this stub; in Unity, Dispose frees the handler's native memory.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }

    public class DownloadHandler : IDisposable
    {
        volatile bool complete;
        byte[] received;

        public bool isDone { get { return complete; } }
        public byte[] data { get { return GetData(); } }
        public string text { get { return GetText(); } }

        protected virtual byte[] GetData()
        {
            return received;
        }

        protected virtual string GetText()
        {
            byte[] bytes = GetData();
            return bytes == null ? null : Encoding.UTF8.GetString(bytes);
        }

        // Called by the request (worker thread) with the whole body.
        internal void Receive(byte[] bytes)
        {
            received = bytes;
            complete = true;
        }

        /// <summary>
        /// Empty here, whereas Unity's Dispose releases the native download buffer.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D decoded;

        // Decoded on first use (on the main thread), as Unity does.
        public Texture2D texture
        {
            get
            {
                if (decoded == null && isDone && data != null && data.Length > 0)
                {
                    decoded = new Texture2D(2, 2);
                    decoded.LoadImage(data);
                }
                return decoded;
            }
        }
    }
}
