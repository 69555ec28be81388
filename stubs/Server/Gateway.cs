// Stand-in for the video gateway used by SYVideoUpload (`/gateway/app_login`, `/video/index/checkFileMd5`,
// `/video/index/fileUpload`, played back under `/media/`) and for the Agora cloud recording REST API
// (`/v1/apps/{appId}/cloud_recording/...`) used by VideoRecording.
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace StubServer
{
    /// <summary>
    /// Serves two APIs from the shared Store: Handle answers the video gateway, and Recording
    /// answers the cloud recording paths. For the gateway, app_login with the configured key and
    /// secret adds a new token to Store.GatewayTokens. Every other gateway path needs an
    /// Authorization header made of the app key, one space and one of those tokens. Uploaded chunks
    /// are written to video/chunks/{MD5}/{index} until that folder holds as many files as the
    /// chunks count. The parts are then joined in index order into video/files/{company}/{MD5}.mp4,
    /// the chunk folder is deleted, and the joined file is kept only if its MD5 matches. Recording
    /// keeps one JObject per resourceId in Store.Recordings: start needs a resourceId from acquire,
    /// and query and stop also need the sid that start set.
    /// </summary>
    public sealed class Gateway
    {
        private readonly Store _s;

        public Gateway(Store store)
        {
            _s = store;
        }

        private string VideoDir(params string[] parts)
        {
            return Path.Combine(new[] { _s.DataDir, "video" }.Concat(parts).ToArray());
        }

        public Res Handle(Req r)
        {
            if (r.Path == "/gateway/app_login") return Login(r);
            string auth = r.Header("Authorization") ?? "";
            string[] a = auth.Split(' ');
            if (a.Length != 2 || a[0] != _s.Cred("videoAppKey") || !_s.GatewayTokens.Contains(a[1])) return Res.Json(new JObject { ["code"] = 401, ["message"] = "未授权" }, 401);
            if (r.Path == "/video/index/checkFileMd5") return CheckMd5(r.P("md5").Trim().ToUpperInvariant(), r.P("company"));
            if (r.Path == "/video/index/fileUpload") return Upload(r);
            return Res.Json(new JObject { ["code"] = 404, ["message"] = "not found" }, 404);
        }

        private Res Login(Req r)
        {
            JObject body;
            try
            {
                body = JObject.Parse(r.Body);
            }
            catch (Exception)
            {
                return Res.Json(new JObject { ["code"] = 0, ["message"] = "请求格式错误" });
            }
            if ((string)body["app_key"] != _s.Cred("videoAppKey") || (string)body["app_secret"] != _s.Cred("videoSecretKey"))
            {
                return Res.Json(new JObject { ["code"] = 0, ["message"] = "app_key或app_secret错误" });
            }
            string token = Guid.NewGuid().ToString("N");
            _s.GatewayTokens.Add(token);
            return Res.Json(new JObject { ["code"] = 1, ["message"] = "success", ["result"] = new JObject { ["access_token"] = token } });
        }

        // 200 + server path when the file is complete, 202 + chunk list when partly there, 201 otherwise.
        private Res CheckMd5(string md5, string company)
        {
            string done = Directory.Exists(VideoDir("files")) ? Directory.GetFiles(VideoDir("files"), md5 + ".mp4", SearchOption.AllDirectories).FirstOrDefault() : null;
            if (done != null)
            {
                string folder = Path.GetFileName(Path.GetDirectoryName(done));
                return Res.Json(new JObject { ["code"] = 200, ["message"] = "文件已存在", ["result"] = "文件已存在", ["data"] = "/data/files/" + folder + "/" + md5 + ".mp4" });
            }
            string chunks = VideoDir("chunks", md5);
            if (Directory.Exists(chunks) && Directory.GetFiles(chunks).Length > 0)
            {
                var list = Directory.GetFiles(chunks).Select(Path.GetFileName).OrderBy(int.Parse);
                return Res.Json(new JObject { ["code"] = 202, ["message"] = "该文件上传了一部分", ["data"] = new JArray(list) });
            }
            return Res.Json(new JObject { ["code"] = 201, ["message"] = "该文件没有上传过" });
        }

        // Stores chunk `chunk` of `chunks`; after the last one the file is assembled and its MD5 checked.
        private Res Upload(Req r)
        {
            string md5 = r.P("md5").Trim().ToUpperInvariant();
            if (r.Files.Count == 0 || md5 == "" || !int.TryParse(r.P("chunk"), out int chunk) || !int.TryParse(r.P("chunks"), out int chunks) || chunk < 0 || chunk >= chunks)
            {
                return Res.Json(new JObject { ["code"] = 0, ["message"] = "参数错误" });
            }
            string dir = VideoDir("chunks", md5);
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(Path.Combine(dir, chunk.ToString()), r.Files[0].Data);
            if (Directory.GetFiles(dir).Length < chunks) return Res.Json(new JObject { ["code"] = 1, ["message"] = "上传成功", ["data"] = chunk });
            string company = string.IsNullOrWhiteSpace(r.P("company")) ? "default" : Regex.Replace(r.P("company"), "[^A-Za-z0-9_-]", "_");
            string target = VideoDir("files", company, md5 + ".mp4");
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            using (var output = File.Create(target))
            {
                for (int i = 0; i < chunks; i++)
                {
                    output.Write(File.ReadAllBytes(Path.Combine(dir, i.ToString())));
                }
            }
            Directory.Delete(dir, true);
            string actual = Convert.ToHexString(MD5.HashData(File.ReadAllBytes(target)));
            if (actual != md5)
            {
                File.Delete(target);
                return Res.Json(new JObject { ["code"] = 0, ["message"] = "MD5校验失败: " + actual });
            }
            return Res.Json(new JObject { ["code"] = 1, ["message"] = "上传成功，文件合并完成", ["data"] = "/data/files/" + company + "/" + md5 + ".mp4" });
        }

        // --- cloud recording: acquire -> start -> query -> stop, Basic auth and app id checked ---
        public Res Recording(Req r)
        {
            Match m = Regex.Match(r.Path, "^/v1/apps/([^/]+)/cloud_recording/(acquire|resourceid/([^/]+)/(?:sid/([^/]+)/)?mode/([^/]+)/(start|query|stop))$");
            if (!m.Success) return Res.Json(new JObject { ["code"] = 404, ["reason"] = "not found" }, 404);
            if (r.Header("Authorization") != "Basic " + _s.Cred("agoraCredentials")) return Res.Json(new JObject { ["code"] = 401, ["reason"] = "Invalid authentication credentials" }, 401);
            if (m.Groups[1].Value != _s.Cred("agoraAppId")) return Res.Json(new JObject { ["code"] = 404, ["reason"] = "app not found" }, 404);
            JObject body = null;
            try
            {
                body = r.Body.Trim() == "" ? new JObject() : JObject.Parse(r.Body);
            }
            catch (Exception)
            {
                return Res.Json(new JObject { ["code"] = 2, ["reason"] = "invalid json" }, 400);
            }
            if (m.Groups[2].Value == "acquire")
            {
                string id = "res-" + Guid.NewGuid().ToString("N");
                _s.Recordings[id] = new JObject { ["resourceId"] = id, ["cname"] = body["cname"], ["uid"] = body["uid"], ["sid"] = null, ["status"] = 0 };
                return Res.Json(new JObject { ["cname"] = body["cname"], ["uid"] = body["uid"], ["resourceId"] = id });
            }
            if (!_s.Recordings.TryGetValue(m.Groups[3].Value, out JObject rec)) return Res.Json(new JObject { ["code"] = 404, ["reason"] = "resource not found" }, 404);
            string action = m.Groups[6].Value;
            if (action == "start")
            {
                if ((string)body["cname"] != (string)rec["cname"]) return Res.Json(new JObject { ["code"] = 2, ["reason"] = "cname mismatch" }, 400);
                rec["sid"] = "sid-" + Guid.NewGuid().ToString("N").Substring(0, 16);
                rec["status"] = 5;
                rec["started"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                rec["prefix"] = string.Join("/", body.SelectToken("clientRequest.storageConfig.fileNamePrefix") ?? new JArray());
                return Res.Json(new JObject { ["cname"] = rec["cname"], ["uid"] = rec["uid"], ["resourceId"] = rec["resourceId"], ["sid"] = rec["sid"] });
            }
            if ((string)rec["sid"] != m.Groups[4].Value) return Res.Json(new JObject { ["code"] = 404, ["reason"] = "sid not found" }, 404);
            string prefix = (string)rec["prefix"];
            string file = (prefix == "" ? "" : prefix + "/") + rec["sid"] + "_" + rec["cname"] + ".m3u8";
            if (action == "query")
            {
                if ((int)rec["status"] != 5) return Res.Json(new JObject { ["code"] = 404, ["reason"] = "recording stopped" }, 404);
                return Res.Json(new JObject
                {
                    ["resourceId"] = rec["resourceId"], ["sid"] = rec["sid"],
                    ["serverResponse"] = new JObject { ["fileListMode"] = "string", ["fileList"] = file, ["status"] = 5, ["sliceStartTime"] = rec["started"] },
                });
            }
            rec["status"] = 6;
            // Stop here always reports uploadingStatus "uploaded" and one m3u8 name built from the
            // prefix, sid and cname, whereas the Agora service can also report other upload states
            // such as "backuped".
            return Res.Json(new JObject
            {
                ["resourceId"] = rec["resourceId"], ["sid"] = rec["sid"],
                ["serverResponse"] = new JObject { ["fileListMode"] = "string", ["fileList"] = file, ["uploadingStatus"] = "uploaded" },
            });
        }
    }
}
