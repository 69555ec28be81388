// Stand-in for UnityEngine.WWW: a yieldable download built on UnityWebRequest, as Unity's own WWW is
// (POST when a form or data is given).
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest request;

        public WWW(string url)
        {
            request = UnityWebRequest.Get(url);
            request.SendWebRequest();
        }

        public WWW(string url, WWWForm form)
        {
            request = UnityWebRequest.Post(url, form);
            request.SendWebRequest();
        }

        public WWW(string url, byte[] postData) : this(url, postData, null)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            request = new UnityWebRequest(url, postData == null ? "GET" : "POST", new DownloadHandlerBuffer(),
                postData == null ? null : new UploadHandlerRaw(postData));
            if (headers != null)
            {
                foreach (var header in headers)
                {
                    request.SetRequestHeader(header.Key, header.Value);
                }
            }
            request.SendWebRequest();
        }

        public string url { get { return request.url; } }
        public bool isDone { get { return request.isDone; } }
        public float progress { get { return Math.Max(0f, request.downloadProgress); } }
        public float uploadProgress { get { return Math.Max(0f, request.uploadProgress); } }
        public override bool keepWaiting { get { return !request.isDone; } }
        public byte[] bytes { get { return request.isDone ? request.downloadHandler.data ?? new byte[0] : new byte[0]; } }
        public string text { get { return request.isDone ? request.downloadHandler.text ?? "" : ""; } }

        // null on success; "404 Not Found" style for HTTP errors, as Unity's WWW reports them
        public string error
        {
            get
            {
                if (!request.isDone)
                {
                    return null;
                }
                if (request.isNetworkError)
                {
                    return request.error;
                }
                if (request.responseCode >= 400)
                {
                    string status = request.error;
                    return status != null && status.StartsWith("HTTP/1.1 ") ? status.Substring(9) : request.responseCode.ToString();
                }
                return null;
            }
        }

        public Dictionary<string, string> responseHeaders
        {
            get
            {
                var headers = new Dictionary<string, string>();
                if (request.isDone && request.GetResponseHeaders() != null)
                {
                    foreach (var header in request.GetResponseHeaders())
                    {
                        headers[header.Key.ToUpperInvariant()] = header.Value;
                    }
                    headers["STATUS"] = request.statusLine;
                }
                return headers;
            }
        }

        // A new texture on each call, as in Unity.
        public Texture2D texture
        {
            get
            {
                var tex = new Texture2D(2, 2);
                byte[] data = bytes;
                if (data.Length > 0)
                {
                    tex.LoadImage(data);
                }
                return tex;
            }
        }

        public static string EscapeURL(string s)
        {
            return UnityWebRequest.EscapeURL(s);
        }

        public static string UnEscapeURL(string s)
        {
            return UnityWebRequest.UnEscapeURL(s);
        }

        public void Dispose()
        {
            request.Dispose();
        }
    }

    // Stand-in for UnityEngine.WWWForm: urlencoded fields, or multipart/form-data once binary data is added.
    public class WWWForm
    {
        readonly List<string> names = new List<string>();
        readonly List<byte[]> values = new List<byte[]>();
        readonly List<string> fileNames = new List<string>();
        readonly List<string> types = new List<string>();
        readonly string boundary;
        bool containsFiles;

        public WWWForm()
        {
            var random = new System.Random();
            var chars = new char[40];
            for (int i = 0; i < chars.Length; i++)
            {
                chars[i] = (char)('a' + random.Next(26));
            }
            boundary = new string(chars);
        }

        public void AddField(string fieldName, string value)
        {
            names.Add(fieldName);
            values.Add(Encoding.UTF8.GetBytes(value ?? ""));
            fileNames.Add(null);
            types.Add("text/plain; charset=\"utf-8\"");
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            containsFiles = true;
            names.Add(fieldName);
            values.Add(contents ?? new byte[0]);
            fileNames.Add(fileName ?? fieldName + ".dat");
            types.Add(mimeType ?? "application/octet-stream");
        }

        public Dictionary<string, string> headers
        {
            get
            {
                var result = new Dictionary<string, string>();
                result["Content-Type"] = containsFiles
                    ? "multipart/form-data; boundary=\"" + boundary + "\""
                    : "application/x-www-form-urlencoded";
                return result;
            }
        }

        public byte[] data
        {
            get
            {
                var stream = new System.IO.MemoryStream();
                if (containsFiles)
                {
                    for (int i = 0; i < names.Count; i++)
                    {
                        var head = new StringBuilder();
                        head.Append("--").Append(boundary).Append("\r\n");
                        head.Append("Content-Type: ").Append(types[i]).Append("\r\n");
                        head.Append("Content-disposition: form-data; name=\"").Append(names[i]).Append('"');
                        if (fileNames[i] != null)
                        {
                            head.Append("; filename=\"").Append(fileNames[i]).Append('"');
                        }
                        head.Append("\r\n\r\n");
                        Write(stream, head.ToString());
                        stream.Write(values[i], 0, values[i].Length);
                        Write(stream, "\r\n");
                    }
                    Write(stream, "--" + boundary + "--");
                }
                else
                {
                    for (int i = 0; i < names.Count; i++)
                    {
                        Write(stream, (i > 0 ? "&" : "") + WWW.EscapeURL(names[i]) + "="
                            + WWW.EscapeURL(Encoding.UTF8.GetString(values[i])));
                    }
                }
                return stream.ToArray();
            }
        }

        static void Write(System.IO.MemoryStream stream, string s)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(s);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
