// Stand-in for the Tencent COS XML SDK v5 (COSXML): CosXmlServer keeps the objects of each bucket in a local
// folder, Application.persistentDataPath/cos/<bucket>/<key>. PutObject copies the file there and returns its
// ETag (MD5 hex in quotes); HeadObject reads eTag and size back, CosServerException 404 when absent. Errors
// come as the SDK's CosClientException / CosServerException.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using COSXML.Auth;
using COSXML.Callback;
using COSXML.CosException;
using COSXML.Model.Object;
using UnityEngine;

namespace COSXML
{
    public sealed class CosXmlConfig
    {
        public string Region { get; private set; }
        public bool IsHttps { get; private set; }
        public bool IsDebugLog { get; private set; }

        public sealed class Builder
        {
            readonly CosXmlConfig config = new CosXmlConfig();

            public Builder SetRegion(string region)
            {
                config.Region = region;
                return this;
            }

            public Builder IsHttps(bool isHttps)
            {
                config.IsHttps = isHttps;
                return this;
            }

            public Builder SetDebugLog(bool debugLog)
            {
                config.IsDebugLog = debugLog;
                return this;
            }

            public CosXmlConfig Build()
            {
                return config;
            }
        }
    }

    public class CosXmlServer
    {
        /// <summary>
        /// Region and IsHttps are stored in the config but never read here, and the credentials are
        /// only checked; the SDK builds each request's host and scheme from the region and signs
        /// the request with the credentials.
        /// </summary>
        readonly CosXmlConfig config;
        readonly QCloudCredentialProvider credentialProvider;

        public CosXmlServer(CosXmlConfig config, QCloudCredentialProvider qcloudCredentailProvider)
        {
            this.config = config;
            credentialProvider = qcloudCredentailProvider;
        }

        public PutObjectResult PutObject(PutObjectRequest request)
        {
            string target = Check(request);
            if (string.IsNullOrEmpty(request.srcPath) || !File.Exists(request.srcPath))
            {
                throw new CosClientException((int)ClientErrorCode.SINK_SOURCE_NOT_FOUND, "local file not exists: " + request.srcPath);
            }
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(request.srcPath, target, true);
            long length = new FileInfo(target).Length;
            // The callback runs once, with the whole length as both completed and total, after the
            // copy is done; the SDK calls it repeatedly while the upload is in progress.
            request.progressCallback?.Invoke(length, length);
            var result = new PutObjectResult { eTag = ETag(target) };
            result.SetHeaders("ETag", result.eTag);
            Log("PutObject " + request.bucket + "/" + request.key);
            return result;
        }

        public HeadObjectResult HeadObject(HeadObjectRequest request)
        {
            string target = Check(request);
            if (!File.Exists(target))
            {
                throw new CosServerException(404, "Not Found") { errorCode = "NoSuchKey", errorMessage = "The specified key does not exist.", resource = request.bucket + "/" + request.key };
            }
            var result = new HeadObjectResult { eTag = ETag(target), size = new FileInfo(target).Length };
            result.SetHeaders("ETag", result.eTag);
            result.SetHeaders("Content-Length", result.size.ToString());
            return result;
        }

        // Validates the request and credentials; returns the local path of the object.
        string Check(ObjectRequest request)
        {
            if (string.IsNullOrEmpty(request.bucket) || string.IsNullOrEmpty(request.key)
                || request.bucket.IndexOfAny(new[] { '/', '\\' }) >= 0 || request.bucket.StartsWith("."))
            {
                throw new CosClientException((int)ClientErrorCode.INVALID_ARGUMENT, "bucket or key is empty");
            }
            if (credentialProvider == null || !credentialProvider.IsValid())
            {
                throw new CosClientException((int)ClientErrorCode.INVALID_CREDENTIALS, "credentials are empty");
            }
            if (credentialProvider.IsExpired())
            {
                throw new CosServerException(403, "Forbidden") { errorCode = "AccessDenied", errorMessage = "Request has expired", resource = request.bucket + "/" + request.key };
            }
            string root = Path.GetFullPath(Path.Combine(Application.persistentDataPath, "cos", request.bucket));
            string target = Path.GetFullPath(Path.Combine(root, request.key.TrimStart('/')));
            if (!target.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.Ordinal))
            {
                throw new CosClientException((int)ClientErrorCode.INVALID_ARGUMENT, "invalid key: " + request.key);
            }
            return target;
        }

        static string ETag(string path)
        {
            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(path))
            {
                return "\"" + Convert.ToHexString(md5.ComputeHash(stream)).ToLowerInvariant() + "\"";
            }
        }

        void Log(string message)
        {
            if (config != null && config.IsDebugLog)
            {
                Debug.Log("COSXML: " + message);
            }
        }
    }

    public enum ClientErrorCode
    {
        INVALID_ARGUMENT = 10000,
        INVALID_CREDENTIALS = 10001,
        BAD_REQUEST = 10002,
        SINK_SOURCE_NOT_FOUND = 10003
    }
}

namespace COSXML.Auth
{
    public abstract class QCloudCredentialProvider
    {
        internal abstract bool IsValid();
        internal abstract bool IsExpired();
    }

    public class DefaultSessionQCloudCredentialProvider : QCloudCredentialProvider
    {
        readonly string tmpSecretId;
        readonly string tmpSecretKey;
        readonly long tmpExpiredTime;
        readonly string tmpToken;

        // tmpExpiredTime: Unix time in seconds.
        public DefaultSessionQCloudCredentialProvider(string tmpSecretId, string tmpSecretKey, long tmpExpiredTime, string tmpToken)
        {
            this.tmpSecretId = tmpSecretId;
            this.tmpSecretKey = tmpSecretKey;
            this.tmpExpiredTime = tmpExpiredTime;
            this.tmpToken = tmpToken;
        }

        internal override bool IsValid()
        {
            return !string.IsNullOrEmpty(tmpSecretId) && !string.IsNullOrEmpty(tmpSecretKey);
        }

        internal override bool IsExpired()
        {
            return tmpExpiredTime <= DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }
    }
}

namespace COSXML.Callback
{
    public delegate void OnProgressCallback(long completed, long total);

    public delegate void OnSuccessCallback<T>(T result) where T : COSXML.Model.CosResult;

    public delegate void OnFailedCallback(CosClientException clientException, CosServerException serverException);
}

namespace COSXML.CosException
{
    public class CosClientException : Exception
    {
        public int errorCode;

        public CosClientException(int errorCode, string message) : base(message)
        {
            this.errorCode = errorCode;
        }
    }

    public class CosServerException : Exception
    {
        public int statusCode;
        public string statusMessage;
        public string errorCode;
        public string errorMessage;
        public string requestId;
        public string resource;

        public CosServerException(int statusCode, string statusMessage) : base(statusCode + " " + statusMessage)
        {
            this.statusCode = statusCode;
            this.statusMessage = statusMessage;
            // Each exception gets a new random id here; in the SDK the request id comes from the
            // server's response.
            requestId = Guid.NewGuid().ToString("N");
        }

        public string GetInfo()
        {
            return "{statusCode:" + statusCode + ", statusMessage:" + statusMessage + ", errorCode:" + errorCode
                + ", errorMessage:" + errorMessage + ", requestId:" + requestId + ", resource:" + resource + "}";
        }
    }
}

namespace COSXML.Model
{
    public abstract class CosRequest
    {
    }

    public abstract class CosResult
    {
        /// <summary>
        /// Stays 200 "OK" on every result in this stub; the SDK fills the code and message from the
        /// HTTP response.
        /// </summary>
        public int httpCode = 200;
        public string httpMessage = "OK";
        public Dictionary<string, List<string>> responseHeaders = new Dictionary<string, List<string>>();

        internal void SetHeaders(string name, string value)
        {
            responseHeaders[name] = new List<string> { value };
        }

        public virtual string GetResultInfo()
        {
            var info = new StringBuilder().Append(httpCode).Append(' ').Append(httpMessage).Append('\n');
            foreach (var header in responseHeaders)
            {
                info.Append(header.Key).Append(": ").Append(string.Join(",", header.Value)).Append('\n');
            }
            return info.ToString();
        }
    }
}

namespace COSXML.Model.Object
{
    public abstract class ObjectRequest : COSXML.Model.CosRequest
    {
        public string bucket;
        public string key;

        protected ObjectRequest(string bucket, string key)
        {
            this.bucket = bucket;
            this.key = key;
        }
    }

    public sealed class PutObjectRequest : ObjectRequest
    {
        internal string srcPath;
        internal OnProgressCallback progressCallback;

        public PutObjectRequest(string bucket, string key, string srcPath) : base(bucket, key)
        {
            this.srcPath = srcPath;
        }

        public void SetCosProgressCallback(OnProgressCallback progressCallback)
        {
            this.progressCallback = progressCallback;
        }
    }

    public sealed class HeadObjectRequest : ObjectRequest
    {
        public HeadObjectRequest(string bucket, string key) : base(bucket, key)
        {
        }
    }

    public sealed class PutObjectResult : COSXML.Model.CosResult
    {
        public string eTag;
    }

    public sealed class HeadObjectResult : COSXML.Model.CosResult
    {
        public string eTag;
        public long size;
    }
}
