// State of the stand-in server: seed data (seed.json), users, sessions, tokens, rooms, records and files.
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace StubServer
{
    public sealed class Store
    {
        public readonly string DataDir;
        public readonly bool TempDir;     // made here, removed on Stop
        public readonly string ShippedDir = AppContext.BaseDirectory;
        public readonly JObject Seed;
        public bool Log = Environment.GetEnvironmentVariable("STUB_SERVER_LOG") == "1";

        // DataCtrl (gen A and B/C) state
        public readonly Dictionary<string, JObject> Users = new Dictionary<string, JObject>();       // by F_UniqueCode
        public readonly Dictionary<string, JObject> Rooms = new Dictionary<string, JObject>();       // by room id
        public readonly Dictionary<string, JObject> Chats = new Dictionary<string, JObject>();       // ChatContent by F_Id
        public readonly List<JObject> Assists = new List<JObject>();                                 // UsageInfoEntity
        public readonly List<JObject> CheckResults = new List<JObject>();                            // StandardCheckResultEntity
        public readonly List<JObject> Sessions = new List<JObject>();                                // {uid, start, end}
        public readonly Dictionary<string, JObject> QrCodes = new Dictionary<string, JObject>();     // by deviceCode

        // Portal state
        public readonly Dictionary<string, string> RefreshTokens = new Dictionary<string, string>(); // token -> userUniquecode
        public readonly Dictionary<string, (string User, DateTime Expires)> AccessTokens = new Dictionary<string, (string, DateTime)>();
        public readonly Dictionary<string, string> VideoPaths = new Dictionary<string, string>();    // srvNo -> path

        // Gateway and recording state
        public readonly HashSet<string> GatewayTokens = new HashSet<string>();
        public readonly Dictionary<string, JObject> Recordings = new Dictionary<string, JObject>();  // by resourceId

        private int _nextId = 1000;

        public Store(string dataDir)
        {
            TempDir = dataDir == null;
            DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "stubserver-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(DataDir);
            string seedPath = Path.Combine(DataDir, "seed.json");
            if (!File.Exists(seedPath)) seedPath = Path.Combine(ShippedDir, "seed.json");
            Seed = JObject.Parse(File.ReadAllText(seedPath));
        }

        public string Cred(string key)
        {
            return (string)Seed["credentials"][key];
        }

        public string NewId()
        {
            return (++_nextId).ToString();
        }

        public static string Now()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        public JArray SeedArray(string name)
        {
            return (JArray)Seed[name] ?? new JArray();
        }

        /// <summary>The seeded portal user with this unique code (the part before "_001"/"_002").</summary>
        public JObject SeedUser(string code)
        {
            if (code == null) return null;
            int i = code.IndexOf('_');
            string bare = i < 0 ? code : code.Substring(0, i);
            return SeedArray("users").OfType<JObject>().FirstOrDefault(u => (string)u["userUniquecode"] == bare);
        }

        // --- tokens: AES-CBC/PKCS7, key = UTF-8 of the shared aesKey, zero IV, Base64; as the app's EncryptDecipherTool ---
        public string Encrypt(string content)
        {
            using Aes aes = Aes.Create();
            aes.Key = Encoding.UTF8.GetBytes(Cred("aesKey"));
            aes.IV = new byte[16];
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            byte[] data = Encoding.UTF8.GetBytes(content);
            return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length));
        }

        public string Decipher(string content)
        {
            try
            {
                using Aes aes = Aes.Create();
                aes.Key = Encoding.UTF8.GetBytes(Cred("aesKey"));
                aes.IV = new byte[16];
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                byte[] data = Convert.FromBase64String(content);
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
            }
            catch (Exception)
            {
                return "";
            }
        }

        public string IssueRefreshToken(string userCode)
        {
            string token = "rt-" + Guid.NewGuid().ToString("N");
            RefreshTokens[token] = userCode;
            return token;
        }

        public string IssueAccessToken(string userCode)
        {
            string token = "at-" + Guid.NewGuid().ToString("N");
            double minutes = (double?)Seed["credentials"]["accessTokenMinutes"] ?? 120;
            AccessTokens[token] = (userCode, DateTime.UtcNow.AddMinutes(minutes));
            return token;
        }

        /// <summary>The user code behind a live access token, or null when unknown or stale.</summary>
        public string CheckAccessToken(string token)
        {
            if (token != null && AccessTokens.TryGetValue(token, out var t) && t.Expires > DateTime.UtcNow) return t.User;
            return null;
        }

        public static string Md5Hex(string s)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(s))).ToLowerInvariant();
        }

        // --- files: uploads under DataDir, shipped files under files/ ---
        public string SaveFile(string folder, string fileName, byte[] data)
        {
            string name = NewId() + "_" + Path.GetFileName(string.IsNullOrEmpty(fileName) ? "file.bin" : fileName);
            string rel = "/Files/" + folder + "/" + DateTime.Now.ToString("yyyyMMdd") + "/" + name;
            string full = Path.Combine(DataDir, rel.TrimStart('/'));
            Directory.CreateDirectory(Path.GetDirectoryName(full));
            File.WriteAllBytes(full, data);
            return rel;
        }

        public Res ServeFile(string urlPath)
        {
            string rel = Uri.UnescapeDataString(urlPath).TrimStart('/');
            if (rel.Contains("..")) return Res.Text("bad path", 400);
            foreach (string root in new[] { DataDir, Path.Combine(ShippedDir, "files") })
            {
                string full = Path.Combine(root, rel);
                if (File.Exists(full))
                {
                    return new Res { Type = ContentType(full), Data = File.ReadAllBytes(full) };
                }
            }
            return Res.Text("not found: /" + rel, 404);
        }

        private static string ContentType(string path)
        {
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".png": return "image/png";
                case ".jpg": case ".jpeg": return "image/jpeg";
                case ".pdf": return "application/pdf";
                case ".mp4": return "video/mp4";
                case ".txt": return "text/plain; charset=utf-8";
                case ".json": return "application/json";
                default: return "application/octet-stream";
            }
        }
    }
}
