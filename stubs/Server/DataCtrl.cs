// Stand-in for the DataCtrl backend (`{HttpDN}/InterfaceManage/DataCtrl/...`) used by ServerManager and
// MsgPolling (gen A). Envelope {status, result, message, data}; "state" is added so gen B readers accept it.
// F_UsingMark: "0" offline, "1" idle, "2" calling/waiting, "3" called, "5" invited, "4"/"7" in a room.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StubServer
{
    public sealed partial class DataCtrl
    {
        /// <summary>
        /// Serves the DataCtrl interfaces from the shared Store. The constructor turns the seed
        /// users into user records keyed by unique code and maps each interface name to a handler;
        /// Handle notes the request host, checks the authToken and then dispatches. A user's state
        /// lives in F_UsingMark and F_RoomId: a call creates a room plus an assist record, and
        /// StartCall, AcceptCall, Enter, Leave and Close move users and records between states,
        /// with Close writing the outcome into the record. Lists, ratings and statistics are read
        /// back from those records and from login sessions that heartbeats stretch. Replies go out
        /// through Ok or Fail.
        /// </summary>
        private readonly Store _s;
        /// <summary>
        /// Handler per interface name; the lookup ignores case, so "getqrdata" finds GetQrData, and
        /// several names share one handler (GetUpdate and GetUpdateInfo, or the three chat
        /// getters).
        /// </summary>
        private readonly Dictionary<string, Func<Req, Res>> _api;
        /// <summary>
        /// Host of the latest request, set by Handle before any handler runs; HeadUrl prefixes
        /// relative avatar paths with it, so a view built between requests uses the last host seen.
        /// </summary>
        private string _host = "";

        public DataCtrl(Store store)
        {
            _s = store;
            // Each seed becomes a record keyed by its generated unique code (account plus "_001"
            // or "_002"); a later seed yielding the same code replaces the earlier one.
            foreach (JObject seed in _s.SeedArray("users"))
            {
                JObject u = FromSeed(seed);
                _s.Users[(string)u["F_UniqueCode"]] = u;
            }
            // UserHeartbeat stretches the caller's latest session and returns the caller's view;
            // SendTextAction fixes the action type to "012", takes textContent as content and
            // stores no file id.
            _api = new Dictionary<string, Func<Req, Res>>(StringComparer.OrdinalIgnoreCase)
            {
                ["GetUpdateInfo"] = GetUpdateInfo, ["GetUpdate"] = GetUpdateInfo,
                ["GetQrData"] = GetQrData, ["UploadQrData"] = UploadQrData,
                ["UpdateUserInfo"] = UpdateUserInfo, ["UserLogin"] = UserLogin,
                ["UserHeartbeat"] = r => { Beat(r.P("uid")); return Ok(View(Me(r))); }, ["UserLogout"] = UserLogout, ["GetUserStatus"] = r => Ok(Counts()),
                ["StartCall"] = StartCall, ["AcceptCall"] = AcceptCall, ["RefuseCall"] = RefuseCall,
                ["InviteUser"] = InviteUser, ["AcceptInvite"] = AcceptInvite, ["RefuseInvite"] = RefuseInvite,
                ["ExitRoom"] = ExitRoom, ["GetRoomInfoById"] = GetRoomInfo, ["PreemptOrder"] = PreemptOrder,
                ["UpdateAgoraId"] = UpdateAgoraId, ["UploadVideoFileName"] = UploadVideoFileName,
                ["SendTextAction"] = r => SendAction(r, "012", r.P("textContent"), ""),
                ["SendFileAction"] = r => SendAction(r, r.P("actionType"), r.P("fileUrl"), r.P("fileId")),
                ["GetTextAction"] = GetAction, ["GetFileAction"] = GetAction, ["RequirestText"] = GetAction,
                ["UploadTempFile"] = UploadTempFile,
                ["GetSelectExpertList"] = GetSelectExpertList, ["GetPreemptUserList"] = GetPreemptUserList,
                ["GetMaterialList"] = r => Ok(Library("material", r)), ["GetVideoList"] = r => Ok(Library("video", r)),
                ["GetAssistList"] = GetAssistList, ["EvaluateScore"] = EvaluateScore, ["UpdateAssistClass"] = UpdateAssistClass,
                ["GetExpertStatisticsData"] = r => Ok(Overview(r, true)), ["GetEngineerStatisticsData"] = r => Ok(Overview(r, false)),
                ["GetExpertBarData"] = r => Ok(Bar(r, true)), ["GetEngineerBarData"] = r => Ok(Bar(r, false)),
                ["GetExpertPieData"] = r => Ok(Pie(r)),
                ["GetStandardCheckList"] = r => Ok(Checks()), ["GetStandardCheckStepList"] = r => Ok(Steps(r.P("checkId"))),
                ["GetStandardCheckInfo"] = r => Ok(CheckResultsOf(r.P("uid"))), ["UploadStandardCheckInfo"] = UploadStandardCheckInfo,
            };
            AddGenB();
        }

        // --- plumbing ---
        public Res Handle(Req r, string name)
        {
            // Set before the name lookup, so even an unknown interface updates the host.
            _host = r.Host;
            // An unknown interface gets a normal JSON failure (status 0, result 0), not an HTTP
            // error code.
            if (!_api.TryGetValue(name, out var h)) return Fail("未知接口:" + name);
            // A failed token check is the only failure here sent with status 1; names that IsGenB
            // accepts skip the check.
            if (!IsGenB(name) && !TokenOk(r, name)) return Fail("Token验证失败", 1);
            return h(r);
        }

        /// <summary>
        /// Names that may be called with no authToken header; when a header is sent, it must still
        /// be valid for these too.
        /// </summary>
        private static readonly HashSet<string> NoToken = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "GetUpdateInfo", "GetUpdate", "GetQrData", "UploadQrData", "UpdateUserInfo", "UserLogin"
        };

        // authToken is the shared default token, or "{F_Id}|{F_UserToken}" of a logged-in user.
        private bool TokenOk(Req r, string name)
        {
            string t = r.Header("authToken");
            if (t == null) return NoToken.Contains(name);
            if (t == _s.Cred("defaultToken")) return true;
            // The token is split on '|' into F_Id and F_UserToken; "7|abc" gives two parts, while
            // "7|a|b" gives three and fails.
            string[] p = t.Split('|');
            // An empty token part never matches, so users who never logged in, or whose token
            // UserLogout cleared, are refused; UserLogin's fresh token also ends the previous
            // pair.
            return p.Length == 2 && _s.Users.Values.Any(u => (string)u["F_Id"] == p[0] && (string)u["F_UserToken"] == p[1] && p[1] != "");
        }

        public static Res Ok(object data)
        {
            // A null argument becomes JSON null; anything else goes through JToken.FromObject, so
            // Ok("") sends data "".
            return Res.Json(new JObject { ["status"] = 0, ["result"] = 1, ["state"] = "success", ["message"] = "", ["data"] = data == null ? JValue.CreateNull() : JToken.FromObject(data) });
        }

        public static Res Fail(string message, int status = 0)
        {
            // result 0 and state "error" mark the failure; status stays 0 unless given.
            return Res.Json(new JObject { ["status"] = status, ["result"] = 0, ["state"] = "error", ["message"] = message, ["data"] = JValue.CreateNull() });
        }

        private JObject User(string uid)
        {
            // Returns the stored object itself, so handlers change the record in place; a null or
            // unknown uid gives null.
            return uid != null && _s.Users.TryGetValue(uid, out var u) ? u : null;
        }

        private JObject Me(Req r)
        {
            // An unknown uid gets a throwaway offline record that is not stored, so polling and
            // list calls still get a view.
            return User(r.P("uid")) ?? new JObject { ["F_UniqueCode"] = r.P("uid"), ["F_UsingMark"] = "0" };
        }

        private static string Mark(JObject u)
        {
            // A record with no mark reads as offline.
            return (string)u["F_UsingMark"] ?? "0";
        }

        private static void SetMark(JObject u, string mark, string room = null)
        {
            u["F_UsingMark"] = mark;
            // A null room leaves F_RoomId as it is; "" clears it.
            if (room != null) u["F_RoomId"] = room;
        }

        private JObject View(JObject u)
        {
            // Works on a deep copy, so dropping the "_"-prefixed fields and rewriting the avatar
            // URL never touch the stored record.
            var v = (JObject)u.DeepClone();
            foreach (var p in v.Properties().Where(p => p.Name.StartsWith("_")).ToList()) p.Remove();
            v["F_UserHeaderUrl"] = HeadUrl(u);
            return v;
        }

        private string HeadUrl(JObject u)
        {
            string path = (string)u["F_UserHeaderUrl"];
            // Empty paths and paths starting with "http" are returned as they are; any other path,
            // such as "/img/a.png", is prefixed with _host.
            return string.IsNullOrEmpty(path) || path.StartsWith("http") ? path : _host + path;
        }

        private JObject FromSeed(JObject seed)
        {
            // isExpert decides both the role ("001" or "002") and the code suffix; areas are
            // joined with '|', so ["A","B"] becomes "A|B", the form Match splits. Seeded users
            // start offline with no token and no room.
            bool expert = (int)seed["isExpert"] == 1;
            string code = (string)seed["userUniquecode"] + (expert ? "_001" : "_002");
            return new JObject
            {
                ["F_Id"] = _s.NewId(), ["F_UniqueCode"] = code, ["F_UserAccount"] = (string)seed["userUniquecode"],
                ["F_UserName"] = seed["realName"], ["F_NickName"] = seed["nickName"], ["F_UserRole"] = expert ? "001" : "002",
                ["F_UserHeaderUrl"] = seed["headIco"], ["F_MobilePhone"] = seed["phone"], ["F_Email"] = "",
                ["F_UserCompany"] = seed["divisionId"], ["F_UserDepartment"] = seed["orgId"], ["F_UserStar"] = seed["userStar"],
                ["F_UserMedal"] = seed["badgeName"], ["F_UserSkillLevel"] = seed["gradeName"],
                ["F_UserExpertiseAreas"] = string.Join("|", seed["areas"] ?? new JArray()),
                ["F_UserExpertiseProducts"] = "", ["F_UserExpertiseProductTypes"] = "", ["listTeamId"] = new JArray(seed["divisionId"]), ["F_UsingMark"] = "0", ["F_RoomId"] = "", ["F_UserToken"] = "",
            };
        }

        // --- login ---
        private Res GetUpdateInfo(Req r)
        {
            // A copy, so the version check and URL prefix never change the seed.
            var info = (JObject)_s.Seed["appUpdate"].DeepClone();
            // Only when both versions parse and the seed's is higher does the seed's F_ForceUpdate
            // pass; current "1.2" against seed "1.3" keeps it, while "1.3" or an unparsable value
            // gives 0.
            bool newer = Version.TryParse(r.P("currentVersion"), out var cur) && Version.TryParse((string)info["F_AppVersion"], out var last) && last > cur;
            info["F_ForceUpdate"] = newer ? (int)info["F_ForceUpdate"] : 0;
            info["F_AppUrl"] = r.Host + (string)info["F_AppUrl"];
            return Ok(info);
        }

        // QR hand-over: the desktop polls GetQrData(deviceCode); a phone posts UploadQrData with the tokens,
        // or with phone+password and the server issues them.
        private Res GetQrData(Req r)
        {
            // The first poll creates the slot; every poll raises requestCount by one.
            JObject q = Qr(r.P("deviceCode"));
            q["requestCount"] = (int)q["requestCount"] + 1;
            return Ok(q);
        }

        private Res UploadQrData(Req r)
        {
            // The desktop sees these tokens on its next GetQrData, since this call only answers
            // "".
            JObject q = Qr(r.P("deviceCode"));
            string refresh = r.P("refreshToken");
            JObject seed = _s.SeedArray("users").OfType<JObject>().FirstOrDefault(u => (string)u["phone"] == r.P("phone"));
            // Server-issued tokens apply only when no refreshToken was posted and the phone
            // matches a seed user; userCode is then the seed's code without the role suffix.
            if (refresh == "" && seed != null)
            {
                // A wrong password fails before the slot is changed.
                if ((string)seed["password"] != r.P("password")) return Fail("密码错误");
                string code = (string)seed["userUniquecode"];
                refresh = _s.Encrypt(_s.IssueRefreshToken(code));
                q["userCode"] = code;
                q["accessToken"] = _s.Encrypt(_s.IssueAccessToken(code));
            }
            // With neither a posted token nor a matching phone the slot stays as it was.
            if (refresh == "") return Fail("缺少refreshToken");
            q["refreshToken"] = refresh;
            // Non-empty posted values win over the ones just issued.
            foreach (string k in new[] { "appKey", "accessToken", "userCode" })
            {
                if (r.P(k) != "") q[k] = r.P(k);
            }
            return Ok("");
        }

        private JObject Qr(string device)
        {
            // Unknown device codes get an empty slot that is stored, so polling before any upload
            // returns empty tokens.
            if (!_s.QrCodes.TryGetValue(device, out var q))
            {
                q = new JObject { ["requestCount"] = 0, ["deviceCode"] = device, ["appKey"] = "", ["accessToken"] = "", ["refreshToken"] = "", ["userCode"] = "" };
                _s.QrCodes[device] = q;
            }
            return q;
        }

        private Res UpdateUserInfo(Req r)
        {
            JObject info;
            try
            {
                // A missing or empty userJson also fails to parse and lands in the catch.
                info = JObject.Parse(r.P("userJson"));
            }
            catch (JsonException)
            {
                return Fail("userJson格式错误");
            }
            string uid = (string)info["F_UniqueCode"];
            if (string.IsNullOrEmpty(uid)) return Fail("缺少F_UniqueCode");
            JObject u = User(uid);
            if (u == null)
            {
                // A new user gets its own F_Id and starts offline with no room and no token.
                u = new JObject { ["F_Id"] = _s.NewId(), ["F_UsingMark"] = "0", ["F_RoomId"] = "", ["F_UserToken"] = "" };
                _s.Users[uid] = u;
            }
            foreach (var p in info.Properties())
            {
                // Only non-null F_ fields are copied, and the server-owned id, mark, room and
                // token are skipped; {"F_UserName":"A","F_UsingMark":"3"} changes only the name.
                if (p.Name.StartsWith("F_") && p.Name != "F_Id" && p.Name != "F_UsingMark" && p.Name != "F_RoomId" && p.Name != "F_UserToken" && p.Value.Type != JTokenType.Null)
                {
                    u[p.Name] = p.Value;
                }
            }
            return Ok("");
        }

        private Res UserLogin(Req r)
        {
            JObject u = User(r.P("uid"));
            if (u == null) return Fail("用户不存在");
            // A fresh token per login makes any earlier "{F_Id}|token" pair of this user fail
            // TokenOk.
            u["F_UserToken"] = Guid.NewGuid().ToString("N");
            // Only an offline user becomes idle; a user logging in again while in a call keeps the
            // mark and room.
            if (Mark(u) == "0") SetMark(u, "1", "");
            // Starts at zero length; Beat moves "end" forward on each heartbeat or list poll.
            _s.Sessions.Add(new JObject { ["uid"] = r.P("uid"), ["start"] = DateTime.Now, ["end"] = DateTime.Now });
            return Ok(View(u));
        }

        private Res UserLogout(Req r)
        {
            // Accepts the user as uid or as uniqueCode.
            JObject u = User(r.P("uid") != "" ? r.P("uid") : r.P("uniqueCode"));
            if (u == null) return Fail("用户不存在");
            JObject room = Room((string)u["F_RoomId"]);
            // Leave may close the room and reset the others in it.
            if (room != null) Leave(room, u);
            // Forced offline after Leave, which would have left the user idle.
            SetMark(u, "0", "");
            u["F_UserToken"] = "";
            return Ok("");
        }

        // Heartbeats stretch the latest session of the user (online time statistics).
        private void Beat(string uid)
        {
            // Only the user's latest session is stretched; with none, nothing happens.
            JObject last = _s.Sessions.LastOrDefault(x => (string)x["uid"] == uid);
            if (last != null) last["end"] = DateTime.Now;
        }

        // --- calls and rooms ---
        private JObject Room(string id)
        {
            return id != null && _s.Rooms.TryGetValue(id, out var room) ? room : null;
        }

        private JObject NewRoom(JObject caller, JObject callee, string assistType, Req r)
        {
            // Room and assist record get separate ids.
            string id = _s.NewId(), assistId = _s.NewId();
            // Blank or malformed JSON gives null, so the order and search fields below become
            // null.
            JObject order = ParseJson(r.P("orderDtoJson")), search = ParseJson(r.P("searchInfoJson"));
            var assist = new JObject
            {
                // A new call gets its own assist number; a call again from the records keeps the one it passes.
                ["F_Id"] = assistId, ["F_RoomId"] = id, ["F_CallTypeId"] = assistType, ["F_AssistOrderId"] = r.P("assistId") != "" ? r.P("assistId") : "XZ" + assistId,
                ["F_OrderId"] = order?["srvNo"], ["F_OrderType"] = order?["orderClass"]?.ToString(), ["F_OrderRequestTime"] = order?["requestTime"],
                ["F_CallReason"] = order?["callReason"], ["F_SupportType"] = search?["supportType"], ["F_FaultType"] = search?["supportTypeSon"],
                ["F_FaultModel"] = search?["machineTypeName"], ["F_Hours"] = search?["hoursNum"], ["F_Status"] = 0, ["F_CallTime"] = 0,
                ["F_CreatorTime"] = Store.Now(), ["F_StartTalkTime"] = "", ["F_EndTalkTime"] = "", ["F_ExpertScore"] = 0,
                ["F_AssistParticipantList"] = new JArray(),
            };
            // The passive side stays empty for a published request until AcceptCall fills it.
            Side(assist, "Active", caller);
            if (callee != null) Side(assist, "Passive", callee);
            _s.Assists.Add(assist);
            // "opened" stays null until someone accepts: the test used throughout for an
            // unanswered room. "members" are those in the room now, "participants" everyone who
            // ever entered.
            var room = new JObject
            {
                ["id"] = id, ["caller"] = caller["F_UniqueCode"], ["callee"] = callee?["F_UniqueCode"], ["assistType"] = assistType,
                ["members"] = new JArray(), ["participants"] = new JArray(), ["assist"] = assist["F_Id"], ["order"] = order, ["opened"] = null,
            };
            _s.Rooms[id] = room;
            return room;
        }

        private static JObject ParseJson(string s)
        {
            try
            {
                return string.IsNullOrWhiteSpace(s) ? null : JObject.Parse(s);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static void Side(JObject a, string side, JObject u)
        {
            a["F_" + side + "UniqueCode"] = u["F_UniqueCode"];
            a["F_" + side + "Name"] = u["F_UserName"];
            a["F_" + side + "Role"] = u["F_UserRole"];
            a["F_" + side + "Account"] = u["F_UserAccount"];
            a["F_" + side + "Company"] = u["F_UserCompany"];
            a["F_" + side + "Department"] = u["F_UserDepartment"];
            a["F_" + side + "HeaderUrl"] = u["F_UserHeaderUrl"];
            a["F_" + side + "MobilePhone"] = u["F_MobilePhone"];
            a["F_" + side + "Version"] = u["F_AppVersion"];
            a["F_" + side + "DeviceType"] = u["F_AppTypeCode"];
        }

        private JObject AssistOf(JObject room)
        {
            return _s.Assists.FirstOrDefault(a => (string)a["F_Id"] == (string)room["assist"]);
        }

        private static void Link(JObject target, JObject from, string prefix)
        {
            target["F_" + prefix + "Account"] = from["F_UniqueCode"];
            target["F_" + prefix + "Name"] = from["F_UserName"];
            target["F_" + prefix + "HeaderUrl"] = from["F_UserHeaderUrl"];
            if (prefix == "Asker")
            {
                target["F_AskerCompany"] = from["F_UserCompany"];
                target["F_AskerDepartment"] = from["F_UserDepartment"];
            }
        }

        private Res StartCall(Req r)
        {
            JObject me = User(r.P("uid")), other = User(r.P("tid"));
            if (me == null || other == null) return Fail("用户不存在");
            if (r.P("callFlag") == "0")
            {
                JObject pending = Room((string)me["F_RoomId"]);
                // callFlag "0" cancels: only an unanswered room is closed, with status 2; an
                // answered room is left as it is.
                if (pending != null && pending["opened"].Type == JTokenType.Null) Close(pending, 2);
                return Ok("");
            }
            // Checked in this order: an offline callee, then a busy one (any mark but "1"), then
            // the caller's own state.
            if (Mark(other) == "0") return Fail("对方不在线");
            if (Mark(other) != "1") return Fail("对方正忙");
            if (Mark(me) != "1") return Fail("当前状态不能呼叫");
            JObject room = NewRoom(me, other, r.P("assistType"), r);
            // Caller waits ("2"), callee is called ("3"), both pointed at the new room.
            SetMark(me, "2", (string)room["id"]);
            SetMark(other, "3", (string)room["id"]);
            // Link writes onto each user record whom they deal with; RoleInfo reads these fields
            // back.
            Link(other, me, "Asker");
            Link(me, other, "Wait");
            return Ok((string)room["id"]);
        }

        private Res PreemptOrder(Req r)
        {
            // Publishes a request with no callee; the "preempt" flag lets GetPreemptUserList show
            // the caller until an expert accepts.
            JObject me = User(r.P("uid") != "" ? r.P("uid") : r.P("uniqueCode"));
            if (me == null) return Fail("用户不存在");
            if (r.P("callFlag") == "0")
            {
                JObject pending = Room((string)me["F_RoomId"]);
                if (pending != null && pending["opened"].Type == JTokenType.Null) Close(pending, 2);
                return Ok(View(me));
            }
            if (Mark(me) != "1") return Fail("当前状态不能发起");
            // Published requests carry type "002", which Overview counts as preempted.
            JObject room = NewRoom(me, null, "002", r);
            room["preempt"] = true;
            SetMark(me, "2", (string)room["id"]);
            // The question text comes from searchInfoJson's questionDes, or "" when absent.
            me["F_QuestionInfo"] = (string)ParseJson(r.P("searchInfoJson"))?["questionDes"] ?? "";
            return Ok(View(me));
        }

        // The callee (or an expert taking a published request) accepts: both sides enter the room.
        private Res AcceptCall(Req r)
        {
            JObject me = User(r.P("uid")), room = Room(r.P("roomId"));
            if (me == null || room == null) return Fail("房间不存在");
            // The first accept sets "opened", so a second expert accepting the same room fails
            // here.
            if (room["opened"].Type != JTokenType.Null) return Fail("已被其他专家接听");
            JObject caller = User((string)room["caller"]);
            // A published room has no callee yet, so anyone may accept; a direct call only by the
            // one called.
            if ((string)room["callee"] != null && (string)room["callee"] != (string)me["F_UniqueCode"]) return Fail("不是被呼叫方");
            room["callee"] = me["F_UniqueCode"];
            // Close measures the talk time from this moment.
            room["opened"] = DateTime.Now;
            JObject assist = AssistOf(room);
            Side(assist, "Passive", me);
            assist["F_Status"] = 1;
            assist["F_StartTalkTime"] = Store.Now();
            // Room type "003" puts both sides in mark "7", any other type in "4".
            string inRoom = (string)room["assistType"] == "003" ? "7" : "4";
            Enter(room, caller, inRoom);
            Enter(room, me, inRoom);
            Link(me, caller, "Asker");
            // "Wait" is the other party of the call on both sides: whom the rating or case report names.
            Link(me, caller, "Wait");
            // Each side's Wait fields now name the other.
            Link(caller, me, "Wait");
            return Ok("");
        }

        private void Enter(JObject room, JObject u, string mark)
        {
            SetMark(u, mark, (string)room["id"]);
            var members = (JArray)room["members"];
            // Repeated entries of the same user are not added twice to either list.
            if (!members.Any(m => (string)m == (string)u["F_UniqueCode"])) members.Add(u["F_UniqueCode"]);
            var part = (JArray)room["participants"];
            if (!part.Any(m => (string)m == (string)u["F_UniqueCode"])) part.Add(u["F_UniqueCode"]);
            JObject assist = AssistOf(room);
            var list = (JArray)assist["F_AssistParticipantList"];
            // The participants are the others in the call: the caller is the record's active side.
            if ((string)u["F_UniqueCode"] != (string)room["caller"] && !list.Any(p => (string)p["F_UserUniqueCode"] == (string)u["F_UniqueCode"]))
            {
                // Each participant entry has its own talk start; Close fills its end,
                // EvaluateScore its score.
                list.Add(new JObject
                {
                    ["F_Id"] = _s.NewId(), ["F_AssistId"] = assist["F_Id"], ["F_UserUniqueCode"] = u["F_UniqueCode"], ["F_UserName"] = u["F_UserName"],
                    ["F_UserRole"] = u["F_UserRole"], ["F_UserCompany"] = u["F_UserCompany"], ["F_UserDepartment"] = u["F_UserDepartment"],
                    ["F_UserHeaderUrl"] = u["F_UserHeaderUrl"], ["F_MobilePhone"] = u["F_MobilePhone"], ["F_StartTalkTime"] = Store.Now(), ["F_Score"] = "",
                });
            }
        }

        private Res RefuseCall(Req r)
        {
            JObject room = Room(r.P("roomId"));
            if (room == null) return Fail("房间不存在");
            // Refusing an answered room is a no-op that still succeeds.
            if (room["opened"].Type == JTokenType.Null) Close(room, 2);
            return Ok("");
        }

        // Ends a room: everyone in it or called into it goes back to idle ("1").
        private void Close(JObject room, int status)
        {
            // Users invited into the room (mark "5") also match here, since F_RoomId points at the
            // room; offline users stay offline.
            foreach (JObject u in _s.Users.Values.Where(u => (string)u["F_RoomId"] == (string)room["id"]).ToList())
            {
                SetMark(u, Mark(u) == "0" ? "0" : "1", "");
            }
            JObject assist = AssistOf(room);
            // An answered room always ends with status 3 and a talk time, whatever status was
            // passed; an unanswered one keeps the given status.
            if (room["opened"].Type != JTokenType.Null)
            {
                assist["F_EndTalkTime"] = Store.Now();
                // Opened at 10:00:00 and closed at 10:02:30 gives 150 seconds.
                assist["F_CallTime"] = (int)(DateTime.Now - (DateTime)room["opened"]).TotalSeconds;
                // Only participant entries without an end time get one.
                foreach (JObject p in assist["F_AssistParticipantList"]) p["F_EndTalkTime"] ??= Store.Now();
                status = 3;
            }
            assist["F_Status"] = status;
            assist["F_StatisticsFlag"] = 1;
            // The room goes, but its assist record stays, which lets ExitRoom and
            // UploadVideoFileName still find it by room id.
            _s.Rooms.Remove((string)room["id"]);
        }

        private void Leave(JObject room, JObject u)
        {
            ((JArray)room["members"]).Where(m => (string)m == (string)u["F_UniqueCode"]).ToList().ForEach(m => m.Remove());
            SetMark(u, Mark(u) == "0" ? "0" : "1", "");
            // Once fewer than two members remain, the room closes, so the other side is reset too.
            if (((JArray)room["members"]).Count < 2) Close(room, 3);
        }

        // data "0": the call took place (the client then asks for a rating); "1": it never connected.
        // Leaving a room the other side already closed is no error.
        private Res ExitRoom(Req r)
        {
            JObject me = User(r.P("uid")), room = Room(r.P("roomId"));
            // The latest record for the room, used when the room is already gone.
            JObject ended = _s.Assists.LastOrDefault(a => (string)a["F_RoomId"] == r.P("roomId"));
            if (me == null || (room == null && ended == null)) return Fail("房间不存在");
            // With the room gone the record decides: status 3 gives "0", any other "1".
            if (room == null) return Ok((int)ended["F_Status"] == 3 ? "0" : "1");
            // Read before Leave, which may close and remove the room.
            bool talked = room["opened"].Type != JTokenType.Null;
            Leave(room, me);
            return Ok(talked ? "0" : "1");
        }

        private Res InviteUser(Req r)
        {
            JObject me = User(r.P("uid")), other = User(r.P("tid"));
            // Only a user currently pointed at a room can invite into it.
            JObject room = me == null ? null : Room((string)me["F_RoomId"]);
            if (room == null || other == null) return Fail("不在房间中");
            if (r.P("callFlag") == "0")
            {
                // Withdrawing resets the invitee only while still invited to this same room.
                if (Mark(other) == "5" && (string)other["F_RoomId"] == (string)room["id"]) SetMark(other, "1", "");
                return Ok("");
            }
            // An offline target and a busy one get different messages.
            if (Mark(other) != "1") return Fail(Mark(other) == "0" ? "对方不在线" : "对方正忙");
            // The invite points the invitee at the room, so Close resets an invitee who never
            // answered.
            SetMark(other, "5", (string)room["id"]);
            Link(other, me, "Asker");
            return Ok("");
        }

        private Res AcceptInvite(Req r)
        {
            JObject me = User(r.P("uid")), room = Room(r.P("roomId"));
            // The invite holds only while the user's mark is still "5" and the room exists.
            if (me == null || room == null || Mark(me) != "5") return Fail("邀请已失效");
            Enter(room, me, (string)room["assistType"] == "003" ? "7" : "4");
            return Ok("");
        }

        private Res RefuseInvite(Req r)
        {
            JObject me = User(r.P("uid"));
            // Refusing from any other state changes nothing and still succeeds.
            if (me != null && Mark(me) == "5") SetMark(me, "1", "");
            return Ok("");
        }

        private JObject RoleInfo(JObject u)
        {
            // F_UsingMark is sent as a number, non-numeric marks as 0; F_AgoraId is "" until
            // UpdateAgoraId, and F_WaitUserAccount is read from the F_WaitAccount field that Link
            // writes.
            return new JObject
            {
                ["F_Id"] = u["F_Id"], ["F_UserRole"] = u["F_UserRole"], ["F_UserAccount"] = u["F_UserAccount"], ["F_UserName"] = u["F_UserName"],
                ["F_AgoraId"] = u["F_AgoraId"] ?? "", ["F_MobilePhone"] = u["F_MobilePhone"], ["F_Email"] = u["F_Email"],
                ["F_UserCompany"] = u["F_UserCompany"], ["F_UniqueCode"] = u["F_UniqueCode"], ["F_UserUniqueCode"] = u["F_UniqueCode"],
                ["F_UserHeaderUrl"] = HeadUrl(u), ["F_UsingMark"] = int.TryParse(Mark(u), out int m) ? m : 0,
                ["F_RoomId"] = u["F_RoomId"], ["F_AskerAccount"] = u["F_AskerAccount"], ["F_WaitUserAccount"] = u["F_WaitAccount"],
            };
        }

        private Res GetRoomInfo(Req r)
        {
            JObject room = Room(r.P("roomId"));
            if (room == null) return Fail("房间不存在");
            // Members whose user record is missing are dropped.
            var members = room["members"].Select(m => User((string)m)).Where(u => u != null).ToList();
            JObject order = room["order"] as JObject, caller = User((string)room["caller"]);
            var data = new JObject
            {
                ["F_RoomId"] = room["id"], ["F_CallerName"] = caller?["F_UserName"],
                ["F_ParticipantList"] = new JArray(room["participants"].Select(m => User((string)m)).Where(u => u != null).Select(RoleInfo)),
                ["F_OrderId"] = order?["srvNo"] ?? "", ["F_OrderType"] = order?["orderClass"]?.ToString() ?? "", ["F_FaultModel"] = AssistOf(room)["F_FaultModel"] ?? "",
                ["F_Hours"] = AssistOf(room)["F_Hours"] ?? "", ["F_SupportType"] = AssistOf(room)["F_SupportType"] ?? "", ["F_FaultType"] = AssistOf(room)["F_FaultType"] ?? "",
                ["F_OrderRequestTime"] = order?["requestTime"] ?? "", ["F_Description"] = order?["callReason"] ?? "", ["F_CallReason"] = order?["callReason"] ?? "",
            };
            // Experts are users with role "001"; everyone else goes into F_UserList.
            return Ok(new JObject
            {
                ["F_UserList"] = new JArray(members.Where(u => (string)u["F_UserRole"] != "001").Select(RoleInfo)),
                ["F_ExpertList"] = new JArray(members.Where(u => (string)u["F_UserRole"] == "001").Select(RoleInfo)),
                ["F_RoomData"] = data,
            });
        }

        private Res UpdateAgoraId(Req r)
        {
            JObject me = User(r.P("uid"));
            if (me == null) return Fail("用户不存在");
            // RoleInfo reports this id in room and participant lists.
            me["F_AgoraId"] = r.P("agoraId");
            return Ok("");
        }

        private Res UploadVideoFileName(Req r)
        {
            // The latest record for the room, which survives the room's closing.
            JObject assist = _s.Assists.LastOrDefault(a => (string)a["F_RoomId"] == r.P("roomId"));
            if (assist == null) return Fail("没有该房间的应援记录");
            assist["F_VideoFilePath"] = r.P("videoFileName");
            // A missing or non-numeric imageFlag is stored as 0.
            assist["F_VideoImageFlag"] = int.TryParse(r.P("imageFlag"), out int f) ? f : 0;
            return Ok("");
        }

        // --- chat and files in a room: stored, returned by id ---
        private Res SendAction(Req r, string type, string content, string fileId)
        {
            JObject me = User(r.P("uid"));
            if (me == null) return Fail("用户不存在");
            // F_DestRoleType is always "".
            var chat = new JObject
            {
                ["F_Id"] = _s.NewId(), ["F_RoomId"] = r.P("roomId"), ["F_SrcUniqueCode"] = me["F_UniqueCode"], ["F_SrcRoleType"] = me["F_UserRole"],
                ["F_DestUniqueCode"] = r.P("tid"), ["F_DestRoleType"] = "", ["F_ActionTime"] = Store.Now(), ["F_ActionType"] = type,
                ["F_TextSummary"] = r.P("textSummary"), ["F_FileId"] = fileId, ["F_TextContent"] = content,
            };
            _s.Chats[(string)chat["F_Id"]] = chat;
            return Ok(chat);
        }

        private Res GetAction(Req r)
        {
            // The id is taken from textId, else id, else fileId.
            string id = r.P("textId") != "" ? r.P("textId") : r.P("id") != "" ? r.P("id") : r.P("fileId");
            // An exact chat id wins; otherwise the latest chat whose F_FileId equals the id.
            JObject chat = _s.Chats.TryGetValue(id, out var c) ? c : _s.Chats.Values.LastOrDefault(x => (string)x["F_FileId"] == id);
            return chat == null ? Fail("消息不存在") : Ok(chat);
        }

        private Res UploadTempFile(Req r)
        {
            // Only the first uploaded file is stored.
            if (r.Files.Count == 0) return Fail("没有文件");
            var f = r.Files[0];
            string path = _s.SaveFile("TempFile", f.FileName, f.Data);
            var info = new JObject { ["flag"] = "1", ["materialName"] = Path.GetFileName(path), ["materialPath"] = path, ["message"] = "上传成功" };
            // Built by hand so the file info sits both under data and at the top level.
            var res = new JObject { ["status"] = 0, ["result"] = 1, ["state"] = "success", ["message"] = "", ["data"] = info, ["attachment"] = path };
            // Only keys missing at the top are copied: flag, materialName and materialPath are
            // added, while "message" keeps its top-level "".
            foreach (var p in info.Properties()) res[p.Name] ??= p.Value;
            return Res.Json(res);
        }

        // --- user lists polled by MsgPolling ---
        private bool Match(JObject u, Req r, string nameKey)
        {
            // Each empty filter is skipped. Expertise areas match if any id in the comma list,
            // e.g. "a1,a2", is among the user's '|'-separated areas, e.g. "a2|a5". Names match by
            // substring. For onlineFlag, marks "2", "3", "4", "5" and "7" all count as busy.
            string company = r.P("companyName"), dep = r.P("departmentName"), areas = r.P("expertAreaIds"), name = r.P(nameKey), online = r.P("onlineFlag");
            if (company != "" && (string)u["F_UserCompany"] != company) return false;
            if (dep != "" && (string)u["F_UserDepartment"] != dep) return false;
            if (areas != "" && !areas.Split(',', StringSplitOptions.RemoveEmptyEntries).Any(a => ((string)u["F_UserExpertiseAreas"] ?? "").Split('|').Contains(a))) return false;
            if (name != "" && !((string)u["F_UserName"] ?? "").Contains(name)) return false;
            // onlineFlag is the state dropdown's index - 1: "0" offline, "1" idle, "2" busy.
            if (online != "" && online != (Mark(u) == "0" ? "0" : Mark(u) == "1" ? "1" : "2")) return false;
            return true;
        }

        private Res GetSelectExpertList(Req r)
        {
            JObject me = Me(r);
            // Polling this list also counts as a heartbeat.
            Beat(r.P("uid"));
            JObject v = View(me);
            // OrderBy is stable and false sorts first, so online experts come first, each group in
            // store order, cut to the page size.
            v["otherRoleList"] = new JArray(_s.Users.Values.Where(u => u != me && (string)u["F_UserRole"] == "001" && Match(u, r, "expertName"))
                .OrderBy(u => Mark(u) == "0").Select(View).Take(PageSize(r)));
            return Ok(v);
        }

        private Res GetPreemptUserList(Req r)
        {
            JObject me = Me(r);
            Beat(r.P("uid"));
            JObject v = View(me);
            // Published requests not yet accepted, shown as their callers.
            v["otherRoleList"] = new JArray(_s.Rooms.Values.Where(x => x["preempt"] != null && x["opened"].Type == JTokenType.Null)
                .Select(x => User((string)x["caller"])).Where(u => u != null).Select(View));
            string role = r.P("roleType");
            // An empty roleType lists all roles.
            v["searchUserList"] = new JArray(_s.Users.Values.Where(u => u != me && (role == "" || (string)u["F_UserRole"] == role) && Match(u, r, "searchName"))
                .Select(View).Take(PageSize(r)));
            v["userCountData"] = Counts();
            return Ok(v);
        }

        private static int PageSize(Req r)
        {
            // A missing, non-numeric, zero or negative pageSize gives 50.
            return int.TryParse(r.P("pageSize"), out int n) && n > 0 ? n : 50;
        }

        private JObject Counts()
        {
            // Experts are busy in any mark but "0" or "1"; other users count as busy only while
            // waiting ("2").
            var experts = _s.Users.Values.Where(u => (string)u["F_UserRole"] == "001").ToList();
            var users = _s.Users.Values.Where(u => (string)u["F_UserRole"] != "001").ToList();
            return new JObject
            {
                ["totalExpertCount"] = experts.Count, ["totalUserCount"] = users.Count,
                ["onlineExpertCount"] = experts.Count(u => Mark(u) != "0"), ["onlineUserCount"] = users.Count(u => Mark(u) != "0"),
                ["busyExpertCount"] = experts.Count(u => Mark(u) != "0" && Mark(u) != "1"), ["busyUserCount"] = users.Count(u => Mark(u) == "2"),
            };
        }

        // --- libraries: folders, files and file types from the seed; paths made absolute ---
        private JObject Library(string kind, Req r)
        {
            // A copy, so the host prefix is not added to the seed again on every request.
            JObject lib = (JObject)_s.Seed[kind == "video" ? "videos" : "materials"].DeepClone();
            foreach (JObject f in lib["itemList"]) f["F_ImagePath"] = Abs(r, (string)f["F_ImagePath"]);
            foreach (JObject f in lib["itemDetailList"]) f["F_FilePath"] = Abs(r, (string)f["F_FilePath"]);
            lib["fileTypeList"] = _s.Seed["fileTypes"].DeepClone();
            return lib;
        }

        private static string Abs(Req r, string path)
        {
            // The same rule as HeadUrl, but with this request's host.
            return string.IsNullOrEmpty(path) || path.StartsWith("http") ? path : r.Host + path;
        }

        // --- assist records, ratings, case reports (a record is named by its id, or by its room id right after the call) ---
        private IEnumerable<JObject> AssistsOf(string uid)
        {
            // A record belongs to a user as caller, as callee or as a participant.
            return _s.Assists.Where(a => (string)a["F_ActiveUniqueCode"] == uid || (string)a["F_PassiveUniqueCode"] == uid
                || a["F_AssistParticipantList"].Any(p => (string)p["F_UserUniqueCode"] == uid));
        }

        private Res GetAssistList(Req r)
        {
            // Page numbers start at 1; page 2 with size 50 skips the first 50 records.
            int page = int.TryParse(r.P("pageNo"), out int p) && p > 0 ? p : 1, size = PageSize(r);
            // Records are appended as calls start, so reversing puts the newest first.
            var list = AssistsOf(r.P("uid")).Reverse();
            // callFlag 1: the calls the user made, 2: the calls the user took part in otherwise.
            if (r.P("callFlag") != "") list = list.Where(a => ((string)a["F_ActiveUniqueCode"] == r.P("uid")) == (r.P("callFlag") == "1"));
            return Ok(new JArray(list.Skip((page - 1) * size).Take(size).Select(AssistView)));
        }

        // A record as the client's log reads it: F_AssistOrderType is the call type, F_CallTypeId the outcome
        // (001 connected, 002 not answered, 003 refused), F_Status 1 once rated, the order's videos as "name|url&...".
        private JObject AssistView(JObject a)
        {
            var v = (JObject)a.DeepClone();
            // Status 1 or 3 shows as "001", 2 as "003", 0 as "002".
            int status = (int)a["F_Status"];
            v["F_AssistOrderType"] = a["F_CallTypeId"];
            v["F_CallTypeId"] = status == 1 || status == 3 ? "001" : status == 2 ? "003" : "002";
            // Rated means EvaluateScore set F_ScoreTime.
            v["F_Status"] = a["F_ScoreTime"] != null ? 1 : 0;
            JToken videos = _s.SeedArray("orders").FirstOrDefault(o => (string)o["srvNo"] == (string)a["F_OrderId"])?["orderVideoList"];
            // Two videos give "视频1|url1&视频2|url2".
            if (videos != null) v["F_EviVideoList"] = string.Join("&", videos.Select((x, i) => "视频" + (i + 1) + "|" + (string)x["video"]));
            return v;
        }

        private Res EvaluateScore(Req r)
        {
            // First match in store order, by record id (assistId or recordId) or by room id in
            // assistId.
            JObject a = _s.Assists.FirstOrDefault(x => (string)x["F_Id"] == r.P("assistId") || (string)x["F_Id"] == r.P("recordId") || (string)x["F_RoomId"] == r.P("assistId"));
            if (a == null) return Fail("应援记录不存在");
            var stars = new List<(string Code, double Star, string Desc)>();
            if (r.P("starJson") != "")
            {
                // starJson rates each expert separately; without it one rating goes to the callee.
                foreach (JObject s in JArray.Parse(r.P("starJson"))) stars.Add(((string)s["expertUniqueCode"], (double)s["star"], (string)s["description"]));
            }
            else
            {
                stars.Add(((string)a["F_PassiveUniqueCode"], double.Parse(r.P("star")), r.P("description")));
            }
            foreach (var s in stars)
            {
                // Only participant entries get a score; codes not among them still count in the
                // average.
                JToken p = a["F_AssistParticipantList"].FirstOrDefault(x => (string)x["F_UserUniqueCode"] == s.Code);
                if (p != null)
                {
                    p["F_Score"] = s.Star.ToString();
                    p["F_ScoreTime"] = Store.Now();
                }
            }
            // Stars 4 and 5 give 4.5; descriptions are joined with ';'.
            a["F_ExpertScore"] = stars.Average(s => s.Star);
            a["F_ScoreTime"] = Store.Now();
            a["F_Description"] = string.Join(";", stars.Select(s => s.Desc));
            return Ok("");
        }

        private Res UpdateAssistClass(Req r)
        {
            // Found as in EvaluateScore, but not by recordId.
            JObject a = _s.Assists.FirstOrDefault(x => (string)x["F_Id"] == r.P("assistId") || (string)x["F_RoomId"] == r.P("assistId"));
            if (a == null) return Fail("应援记录不存在");
            // Every field is overwritten; a missing parameter stores "".
            a["F_FaultModel"] = r.P("faultModel");
            a["F_SupportType"] = r.P("supportType");
            a["F_FaultType"] = r.P("faultType");
            a["F_FaultLevel"] = r.P("faultLevel");
            a["F_FaultProcessResult"] = r.P("faultResult");
            a["F_VideoFileAlias"] = r.P("videoName");
            a["F_VideoFileTransferId"] = r.P("videoItemId");
            a["F_VideoFileTransferPath"] = r.P("videoPath");
            return Ok("");
        }

        // --- statistics computed from the stored records and sessions ---
        private static DateTime Time(JToken t)
        {
            // Unparsable times become DateTime.MinValue, before any range start.
            return DateTime.TryParse((string)t, out var d) ? d : DateTime.MinValue;
        }

        private JObject Overview(Req r, bool expert)
        {
            string uid = r.P("tid") != "" ? r.P("tid") : r.P("uid");
            // Weeks start on Monday: Sunday (0) goes back 6 days, Wednesday (3) back 2.
            DateTime today = DateTime.Today, week = today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
            // Only finished talks (status 3) on the user's own side: callee for an expert, caller
            // for an engineer.
            var mine = AssistsOf(uid).Where(a => (string)a[expert ? "F_PassiveUniqueCode" : "F_ActiveUniqueCode"] == uid && (int)a["F_Status"] == 3).ToList();
            Func<DateTime, IEnumerable<JObject>> since = d => mine.Where(a => Time(a["F_CreatorTime"]) >= d);
            Func<IEnumerable<JObject>, int> preempt = l => l.Count(a => (string)a["F_CallTypeId"] == "002");
            // Seconds are summed first, then divided as integers: 90 + 45 = 135 gives 2.
            Func<IEnumerable<JObject>, int> minutes = l => l.Sum(a => (int)a["F_CallTime"]) / 60;
            return expert
                ? new JObject
                {
                    ["todayOrderCount"] = since(today).Count(), ["todayPreemptCount"] = preempt(since(today)), ["todayServiceTime"] = minutes(since(today)),
                    ["weekOrderCount"] = since(week).Count(), ["weekPreemptCount"] = preempt(since(week)), ["weekServiceTime"] = minutes(since(week)),
                }
                : new JObject
                {
                    ["todaySupportCount"] = since(today).Count(), ["todayPreemptCount"] = preempt(since(today)), ["todayServedTime"] = minutes(since(today)),
                    ["weekSupportCount"] = since(week).Count(), ["weekPreemptCount"] = preempt(since(week)), ["weekServedTime"] = minutes(since(week)),
                };
        }

        // Expert typeFlag: 1 services, 2 service minutes, 3 online hours, 4 talk minutes in any room.
        // Engineer typeFlag: 1 calls, 2 return visits, 3 published requests, 4 served minutes, 5 served calls, 6 refused calls.
        // timeFlag: 1 per day, 2 per month, 3 per year, over [startDate, endDate].
        private JObject Bar(Req r, bool expert)
        {
            string uid = r.P("tid") != "" ? r.P("tid") : r.P("uid"), type = r.P("typeFlag"), span = r.P("timeFlag");
            // Without dates the range is the last 30 days; one day is added to the end so the end
            // date counts in full.
            DateTime start = DateTime.TryParse(r.P("startDate"), out var s) ? s : DateTime.Today.AddDays(-30);
            DateTime end = (DateTime.TryParse(r.P("endDate"), out var e) ? e : DateTime.Today).AddDays(1);
            var values = new List<(DateTime When, double Value)>();
            if (expert && type == "3")
            {
                // Each session adds its length in hours at its start time.
                foreach (var x in _s.Sessions.Where(x => (string)x["uid"] == uid)) values.Add(((DateTime)x["start"], ((DateTime)x["end"] - (DateTime)x["start"]).TotalHours));
            }
            else
            {
                string side = expert ? "F_PassiveUniqueCode" : "F_ActiveUniqueCode";
                foreach (JObject a in AssistsOf(uid))
                {
                    int status = (int)a["F_Status"];
                    // The talk seconds as fractional minutes, e.g. 150 gives 2.5.
                    double minutes = (int)a["F_CallTime"] / 60.0;
                    string call = (string)a["F_CallTypeId"];
                    bool mineSide = (string)a[side] == uid;
                    // Each record adds this value to the bucket of its creation time; counting
                    // types add 1 or 0.
                    double v = expert
                        ? type == "1" ? (mineSide && status == 3 ? 1 : 0) : type == "2" ? (mineSide ? minutes : 0) : minutes
                        : type == "1" ? (mineSide && call == "001" ? 1 : 0) : type == "2" ? (call == "003" ? 1 : 0) : type == "3" ? (mineSide && call == "002" ? 1 : 0)
                        : type == "4" ? (mineSide ? minutes : 0) : type == "5" ? (mineSide && status == 3 ? 1 : 0) : (mineSide && status == 2 ? 1 : 0);
                    values.Add((Time(a["F_CreatorTime"]), v));
                }
            }
            var list = new JArray();
            // A yearly view with a start before 2000 begins in the year of the earliest value, or
            // today when there are none.
            if (span == "3" && start.Year < 2000) start = values.Count > 0 ? new DateTime(values.Min(v => v.When).Year, 1, 1) : DateTime.Today;
            // A yearly end beyond 2100 is cut back to tomorrow.
            if (span == "3" && end.Year > 2100) end = DateTime.Today.AddDays(1);
            // One bucket per day, month or year from start until end, so a three-day range gives
            // three entries.
            for (DateTime d = start; d < end; d = span == "2" ? d.AddMonths(1) : span == "3" ? d.AddYears(1) : d.AddDays(1))
            {
                DateTime next = span == "2" ? d.AddMonths(1) : span == "3" ? d.AddYears(1) : d.AddDays(1);
                double sum = values.Where(v => v.When >= d && v.When < next).Sum(v => v.Value);
                // Keys are day of month, month number or year; sums are rounded to one decimal and
                // sent as text, 1.26 as "1.3".
                list.Add(new JObject { ["Key"] = span == "2" ? d.Month.ToString() : span == "3" ? d.Year.ToString() : d.Day.ToString(), ["Value"] = Math.Round(sum, 1).ToString() });
            }
            return new JObject { ["list"] = list };
        }

        // typeFlag 1: services by support type (its name); 2: connected vs not connected calls.
        private JObject Pie(Req r)
        {
            string uid = r.P("tid") != "" ? r.P("tid") : r.P("uid");
            DateTime start = DateTime.TryParse(r.P("startDate"), out var s) ? s : DateTime.MinValue;
            // Without dates the range is open; an end date counts in full.
            DateTime end = DateTime.TryParse(r.P("endDate"), out var e) ? e.AddDays(1) : DateTime.MaxValue;
            // Only records where the user was the callee.
            var mine = AssistsOf(uid).Where(a => (string)a["F_PassiveUniqueCode"] == uid && Time(a["F_CreatorTime"]) >= start && Time(a["F_CreatorTime"]) < end).ToList();
            // typeFlag 2 splits into finished (status 3) and others; otherwise finished records
            // are grouped by the seed's name for the support type, the raw code when there is no
            // name, or "其他" when there is none.
            var groups = r.P("typeFlag") == "2"
                ? mine.GroupBy(a => (int)a["F_Status"] == 3 ? "成功" : "失败")
                : mine.Where(a => (int)a["F_Status"] == 3).GroupBy(a => string.IsNullOrEmpty((string)a["F_SupportType"]) ? "其他"
                    : (string)_s.Seed["supportTypes"][(string)a["F_SupportType"]] ?? (string)a["F_SupportType"]);
            return new JObject { ["list"] = new JArray(groups.Select(g => new JObject { ["Key"] = g.Key, ["Value"] = g.Count().ToString() })) };
        }

        // --- standard checks ---
        private JArray Checks()
        {
            // Each check is sent with its step count instead of its steps.
            return new JArray(_s.SeedArray("standardChecks").Select(c =>
            {
                var v = (JObject)c.DeepClone();
                v.Remove("steps");
                v["F_CheckStepCount"] = c["steps"].Count();
                return v;
            }));
        }

        private JArray Steps(string checkId)
        {
            JToken c = _s.SeedArray("standardChecks").FirstOrDefault(x => (string)x["F_Id"] == checkId);
            // An unknown check id gives an empty array.
            return c == null ? new JArray() : (JArray)c["steps"].DeepClone();
        }

        private JArray CheckResultsOf(string uid)
        {
            // An empty uid returns every stored result.
            return new JArray(_s.CheckResults.Where(x => uid == "" || (string)x["F_UniqueCode"] == uid));
        }

        private Res UploadStandardCheckInfo(Req r)
        {
            // The check JSON may come as checkJson or as json.
            JObject c = ParseJson(r.P("checkJson")) ?? ParseJson(r.P("json"));
            if (c == null) return Fail("checkJson格式错误");
            // Files are sorted by name before saving, so the '|'-joined image paths follow
            // file-name order.
            var paths = r.Files.OrderBy(f => f.FileName).Select(f => _s.SaveFile("Check", f.FileName, f.Data)).ToList();
            // F_SortCode is the count before adding, so results number 0, 1, 2 in upload order.
            var result = new JObject
            {
                ["F_Id"] = _s.NewId(), ["F_CheckStandardId"] = c["checkStandardId"], ["F_UniqueCode"] = c["userUniqueCode"] ?? r.P("uid"),
                ["F_CheckCode"] = c["checkCode"], ["F_CheckSerialNo"] = c["checkSerialNo"], ["F_CheckName"] = c["checkName"],
                ["F_StepImagePaths"] = string.Join("|", paths), ["F_CheckDeviceNo"] = c["checkDeviceNo"], ["F_CheckTime"] = c["checkTime"],
                ["F_StepStatus"] = c["stepStatus"], ["F_StepExceptionReasons"] = c["stepExceptionReasons"], ["F_SortCode"] = _s.CheckResults.Count,
                ["F_CreatorTime"] = Store.Now(), ["F_CreatorUserId"] = c["userUniqueCode"] ?? r.P("uid"),
            };
            // A null or empty userUniqueCode in the JSON falls back to the uid.
            if (string.IsNullOrEmpty((string)result["F_UniqueCode"])) result["F_UniqueCode"] = r.P("uid");
            _s.CheckResults.Add(result);
            return Ok(result);
        }
    }
}
