// Stand-in for the partner portal (`.../external`) used by JalvoriaServerManager (gen A) and SYServerManager
// (gen B): password and refresh-token logins, tokens AES-encrypted with the shared key, X-Auth-Token checked
// (HTTP 401 when unknown or stale), expert definitions, user base, orders, QR scan, AI answers, machine data
// and the order video path. Envelope {status, result, dataResult, message, data}.
using Newtonsoft.Json.Linq;

namespace StubServer
{
    /// <summary>
    /// Answers portal paths after /external from the shared Store and its seed data. The two login
    /// paths check appKey and appSecret. Every other path needs an X-Auth-Token header that
    /// Store.CheckAccessToken turns into a user code, and only paths under /portal/arexpert/ar are
    /// routed. A password login returns an access token from Store.IssueAccessToken and a refresh
    /// token from Store.IssueRefreshToken, both passed through Store.Encrypt. ByRefreshToken looks
    /// up the plain refresh token in Store.RefreshTokens and returns it unchanged along with a new
    /// access token. Order lists page through the seed orders of the calling user and channel.
    /// Rtdata adds the minutes since this Portal was created to the seed counters. The video path
    /// call stores the path in Store.VideoPaths and appends it to the matching seed order's video
    /// list.
    /// </summary>
    public sealed class Portal
    {
        private readonly Store _s;
        private readonly DateTime _started = DateTime.UtcNow;

        public Portal(Store store)
        {
            _s = store;
        }

        private static Res Ok(object data)
        {
            return Res.Json(new JObject { ["status"] = 200, ["result"] = 1, ["dataResult"] = 1, ["message"] = "success", ["data"] = data == null ? JValue.CreateNull() : JToken.FromObject(data) });
        }

        private static Res Fail(string message, int http = 200)
        {
            return Res.Json(new JObject { ["status"] = http == 200 ? 500 : http, ["result"] = 0, ["dataResult"] = 0, ["message"] = message, ["data"] = JValue.CreateNull() }, http);
        }

        public Res Handle(Req r, string path)
        {
            if (path == "/upms/oauth/token/byPassword") return ByPassword(r);
            if (path == "/upms/oauth/token/byRefreshToken") return ByRefreshToken(r);
            string code = _s.CheckAccessToken(r.Header("X-Auth-Token"));
            if (code == null) return Fail("401 Unauthorized: token invalid or expired", 401);
            const string ar = "/portal/arexpert/ar";
            if (!path.StartsWith(ar)) return Fail("not found", 404);
            switch (path.Substring(ar.Length))
            {
                case "/expert/def/areas": return Ok(_s.SeedArray("areas"));
                case "/expert/def/division": return Ok(_s.SeedArray("divisions"));
                case "/expert/def/division/org": return Ok(new JArray(_s.SeedArray("orgs").Where(o => (string)o["divisionId"] == r.P("divisionId"))));
                case "/expert/def/product": return Ok(_s.SeedArray("products"));
                case "/expert/def/product/type":
                    return Ok(_s.SeedArray("products").FirstOrDefault(p => (string)p["productId"] == r.P("productId"))?["arExpertProductTypeList"] ?? new JArray());
                case "/expert/user/base": return Ok(UserBase(_s.SeedUser(code), r));
                case "/expert/list":
                    return Ok(new JArray(_s.SeedArray("users").Where(u => (int)u["isExpert"] == 1
                        && (r.P("areasId") == "" || r.P("areasId").Split(',').Any(a => u["areas"].Any(x => (string)x == a)))).Select(u => UserBase((JObject)u, r))));
                case "/order/evi/bySrvEngineer": return Orders(r, code, "evi");
                case "/order/mobile/bySrvEngineer": return Orders(r, code, "mobile");
                case "/qrcode/scan": return Scan(r);
                case "/ai": return Ai(r);
                case "/rtdata": return RtData(r);
                case "/order/video/upload/path": return VideoPath(r);
                case "/order/video/upload/info":
                    var cos = (JObject)_s.Seed["cos"].DeepClone();
                    cos["videoBasePath"] = (string)cos["videoBasePath"] + "/" + r.P("srvNo");
                    return Ok(cos);
            }
            return Fail("not found", 404);
        }

        private bool AppOk(Req r)
        {
            return r.P("appKey") == _s.Cred("appKey") && r.P("appSecret") == _s.Cred("appSecret");
        }

        private JObject Tokens(string code, string refresh)
        {
            return new JObject { ["accessToken"] = _s.Encrypt(_s.IssueAccessToken(code)), ["refreshToken"] = _s.Encrypt(refresh), ["userCode"] = code };
        }

        // password is the lowercase MD5 hex of the user's password.
        private Res ByPassword(Req r)
        {
            if (!AppOk(r)) return Fail("appKey或appSecret错误");
            JObject u = _s.SeedArray("users").OfType<JObject>().FirstOrDefault(x => (string)x["phone"] == r.P("username"));
            if (u == null || Store.Md5Hex((string)u["password"]) != r.P("password").ToLowerInvariant()) return Fail("用户名或密码错误");
            string code = (string)u["userUniquecode"];
            return Ok(Tokens(code, _s.IssueRefreshToken(code)));
        }

        // refreshToken is the plain token (the client deciphers what it got); unknown ones get HTTP 401.
        private Res ByRefreshToken(Req r)
        {
            if (!AppOk(r)) return Fail("appKey或appSecret错误");
            if (r.P("authCode") != _s.Cred("authCode")) return Fail("authCode错误");
            if (!_s.RefreshTokens.TryGetValue(r.P("refreshToken"), out string code)) return Fail("401 refreshToken invalid", 401);
            return Ok(Tokens(code, r.P("refreshToken")));
        }

        private JObject UserBase(JObject u, Req r)
        {
            var areas = _s.SeedArray("areas");
            return new JObject
            {
                ["areasList"] = new JArray(areas.Where(a => u["areas"].Any(x => (string)x == (string)a["areasId"]))),
                ["roleDetailList"] = u["roles"] ?? new JArray(),
                ["badgeName"] = u["badgeName"], ["divisionId"] = u["divisionId"], ["gradeName"] = u["gradeName"],
                ["headIco"] = r.Host + (string)u["headIco"], ["isExpert"] = u["isExpert"], ["mobile"] = u["phone"], ["nickName"] = u["nickName"],
                ["orgId"] = u["orgId"], ["realName"] = u["realName"], ["jalvoriaOrgPath"] = (string)u["divisionId"] + "/" + (string)u["orgId"],
                ["userRange"] = u["userRange"] ?? "", ["userStar"] = u["userStar"], ["userUniquecode"] = u["userUniquecode"],
            };
        }

        // orderClass 0 (SYServerManager.GetOrder's "全部") lists every class.
        private Res Orders(Req r, string code, string channel)
        {
            int current = int.TryParse(r.P("current"), out int c) && c > 0 ? c : 1, size = int.TryParse(r.P("size"), out int s) && s > 0 ? s : 20;
            var list = _s.SeedArray("orders").OfType<JObject>()
                .Where(o => (string)o["srvEngineer"] == code && (string)o["channel"] == channel && (r.P("orderClass") == "" || r.P("orderClass") == "0" || (string)o["orderClass"] == r.P("orderClass")))
                .Skip((current - 1) * size).Take(size)
                .Select(o =>
                {
                    var v = (JObject)o.DeepClone();
                    v.Remove("srvEngineer");
                    v.Remove("channel");
                    return v;
                });
            return Ok(new JArray(list));
        }

        private Res Scan(Req r)
        {
            JToken m = _s.SeedArray("machines").FirstOrDefault(x => (string)x["qrcode"] == r.P("qrcode"));
            return m == null ? Fail("二维码验证失败：未识别的二维码") : Ok(m["scan"]);
        }

        private Res Ai(Req r)
        {
            string question = "";
            try
            {
                question = (string)JObject.Parse(r.Body)["question"] ?? "";
            }
            catch (Exception)
            {
                return Fail("请求格式错误");
            }
            JToken hit = _s.SeedArray("ai").FirstOrDefault(a => question.Contains((string)a["keyword"]));
            var answer = new JObject
            {
                ["type"] = hit?["type"] ?? "text", ["subType"] = hit?["subType"] ?? "text",
                ["value"] = hit == null ? "抱歉，暂时没有找到关于“" + question + "”的答案。" : (string)hit["type"] == "image" ? r.Host + (string)hit["value"] : hit["value"],
                ["data"] = hit?["data"] ?? new JArray(), ["intention"] = hit?["intention"] ?? "intent_none",
            };
            return Ok(new JObject { ["answer"] = answer, ["notice"] = hit?["notice"] });
        }

        // Seed values of the machine, with its clock and work counters moving with time.
        private Res RtData(Req r)
        {
            JToken m = _s.SeedArray("machines").FirstOrDefault(x => (string)x["machineId"] == r.P("machineId") || (string)x["qrcode"] == r.P("machineId"));
            if (m == null) return Fail("设备不存在");
            var d = (JObject)m["rtdata"].DeepClone();
            int minutes = (int)(DateTime.UtcNow - _started).TotalMinutes;
            int now = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            d["serialno"] = m["machineId"];
            d["currentSystemTime"] = now;
            d["receiveTime"] = now;
            d["worktime"] = (int)d["worktime"] + minutes;
            d["totalWorktime"] = (int)d["totalWorktime"] + minutes;
            d["engineSpeed"] = (int)d["engineSpeed"] + (now % 7) * 10;
            return Ok(d);
        }

        private Res VideoPath(Req r)
        {
            if (r.P("srvNo") == "" || r.P("videoPath") == "") return Fail("缺少srvNo或videoPath");
            _s.VideoPaths[r.P("srvNo")] = r.P("videoPath");
            JToken order = _s.SeedArray("orders").FirstOrDefault(o => (string)o["srvNo"] == r.P("srvNo"));
            if (order != null)
            {
                if (order["orderVideoList"] == null || order["orderVideoList"].Type != JTokenType.Array) order["orderVideoList"] = new JArray();
                ((JArray)order["orderVideoList"]).Add(new JObject { ["video"] = r.P("videoPath"), ["createTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() });
            }
            return Ok(true);
        }
    }
}
