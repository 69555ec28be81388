// Stand-in for ServerMessManager's DataCtrl API (gen B "_31" calls and the gen C calls its jobs make).
// Replies {state:"success"|"error", message, data}; for RequestInfo readers data is a JSON string.
// The calls reuse the gen A handlers with their parameters renamed.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StubServer
{
    public sealed partial class DataCtrl
    {
        private readonly HashSet<string> _genB = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        private bool IsGenB(string name)
        {
            return _genB.Contains(name);
        }

        // Adds a gen B call: params renamed (new=old), the A handler run, its reply re-wrapped.
        private void B(string name, Func<Req, Res> handler, bool dataAsString, params string[] renames)
        {
            _genB.Add(name);
            _api[name] = r =>
            {
                string t = r.Header("authToken");
                string[] p = (t ?? "").Split('|');
                bool anonymous = t == null || t == _s.Cred("defaultToken") || p.Length != 2 || p[1] == "";
                if (!anonymous && !_s.Users.Values.Any(u => (string)u["F_Id"] == p[0] && (string)u["F_UserToken"] == p[1]))
                {
                    return Res.Json(new JObject { ["status"] = 1, ["result"] = 0, ["state"] = "error", ["message"] = "Token验证失败", ["data"] = "" });
                }
                foreach (string rename in renames)
                {
                    // "uid=field" copies a parameter; "uid=field:001" turns a gen C account into that role's unique code.
                    string[] kv = rename.Split('=', ':');
                    if (r.P(kv[1]) != "") r.Form[kv[0]] = kv.Length > 2 ? AccountUid(r.P(kv[1]), kv[2] == "role" ? r.P("roleType") : kv[2]) : r.P(kv[1]);
                }
                JObject a = JObject.Parse(System.Text.Encoding.UTF8.GetString(handler(r).Data));
                bool ok = (int?)a["result"] == 1;
                JToken data = a["data"];
                var res = new JObject
                {
                    ["status"] = a["status"], ["result"] = ok ? 1 : 0, ["state"] = ok ? "success" : "error", ["message"] = a["message"],
                    ["data"] = !ok ? "" : dataAsString ? (data == null || data.Type == JTokenType.Null ? "" : data.Type == JTokenType.String ? (string)data : data.ToString(Formatting.None)) : data,
                };
                if (ok && data is JObject o) foreach (var prop in o.Properties()) res[prop.Name] ??= prop.Value;
                return Res.Json(res);
            };
        }

        private void AddGenB()
        {
            AddGenC();
            var libMaterial = _api["GetMaterialList"];
            var libVideo = _api["GetVideoList"];
            B("GetMaterialList", libMaterial, false);
            B("GetVideoList", libVideo, false);
            B("UpdateUserInfo_31", UpdateUserInfo, true);
            B("UserCheckLogin_31", UserLogin, true, "uid=userUniqueCode");
            B("UserCheckToken_31", r =>
            {
                JObject u = User(r.P("userUniqueCode"));
                return u != null && (string)u["F_UserToken"] == r.P("authToken") && r.P("authToken") != "" ? Ok(View(u)) : Fail("Token验证失败");
            }, true);
            B("UserLogout_31", UserLogout, true, "uid=uniqueCode");
            B("UserWaiting_31", GetSelectExpertList, true, "uid=userUniqueCode");
            B("ExpertWaiting_31", GetPreemptUserList, true, "uid=expertUniqueCode");
            B("GetExpertList_31", GetSelectExpertList, true, "uid=expertUniqueCode");
            B("PreemptOrder_31", PreemptOrderB, true);
            B("UserAndExpertCall_31", CallB, true);
            B("CreateConversationRoom_31", r =>
            {
                // roleType is the answering side's own role (SYPubRoomManager.AgreeUserCall: the expert sends "001").
                JObject callee = User(r.P("roleType") == "001" ? r.P("expertUniqueCode") : r.P("userUniqueCode"));
                JObject caller = User(r.P("roleType") == "001" ? r.P("userUniqueCode") : r.P("expertUniqueCode"));
                r.Form["uid"] = (string)callee?["F_UniqueCode"] ?? "";
                r.Form["tid"] = (string)caller?["F_UniqueCode"] ?? "";
                r.Form["roomId"] = (string)callee?["F_RoomId"] ?? "";
                Res res = AcceptCall(r);
                return (int)JObject.Parse(System.Text.Encoding.UTF8.GetString(res.Data))["result"] == 1 ? Ok((string)r.Form["roomId"]) : res;
            }, true);
            B("ExpertRefuseInvite_31", Decline, true, "uid=ansUniqueCode");
            B("ExpertAcceptInvite_31", r => Mark(Me(r)) == "5" ? AcceptInvite(r) : AcceptCall(r), true, "uid=expertUniqueCode");
            B("InviteOtherExpert_31", InviteUser, true, "uid=askUniqueCode", "tid=ansUniqueCode");
            B("GetAssistanceInfo_31", GetAssistList, true, "uid=userUniqueCode");
            B("UpdateExpertScore_31", EvaluateScore, true, "assistId=assistOrderId", "star=score");
            B("GetStandardCheckList_31", r => Ok(Checks()), true);
            B("GetStandardCheckStepList_31", r => Ok(Steps(r.P("checkId"))), true);
            B("GetStandardCheckInfo_31", r => Ok(CheckResultsOf(r.P("userUniqueCode"))), true);
            B("UploadStandardCheckInfo_31", UploadStandardCheckInfo, true);
            B("GetExpertStatisticsData_31", r => Ok(Overview(r, true)), false, "uid=uniqueCode");
            B("GetExpertBarData_31", r => Ok(Bar(r, true)), false, "uid=uniqueCode");
            B("GetExpertPieData_31", r => Ok(Pie(r)), false, "uid=uniqueCode");
            B("GetExpertUserStatus_31", r => Ok(Counts()), false);
            B("GetUpdate", r =>
            {
                JObject info = (JObject)JObject.Parse(System.Text.Encoding.UTF8.GetString(GetUpdateInfo(r).Data))["data"];
                info["F_ForceUpdate"] = (int)info["F_ForceUpdate"] != 0;
                info["F_AppUrl"] = (string)_s.Seed["appUpdate"]["F_AppUrl"];
                return Ok(info);
            }, false);
            B("GetRoomInfoById_31", GetRoomInfo, true);
            B("UpdateVideoRecord", UploadVideoFileName, true, "roomId=assistOrderId");
            B("SendText", r =>
            {
                var chat = new JObject { ["F_Id"] = _s.NewId(), ["F_ActionType"] = "012", ["F_TextContent"] = r.P("textContent"), ["F_ActionTime"] = Store.Now() };
                _s.Chats[(string)chat["F_Id"]] = chat;
                return Ok(new JObject { ["F_Id"] = chat["F_Id"], ["F_Content"] = chat["F_TextContent"] });
            }, true);
            B("RequirestText", r =>
            {
                return _s.Chats.TryGetValue(r.P("id"), out var c) ? Ok(new JObject { ["F_Id"] = c["F_Id"], ["F_Content"] = c["F_TextContent"] }) : Fail("消息不存在");
            }, true);
            B("GetFileInfo", r =>
            {
                JToken f = _s.Seed["materials"]["itemDetailList"].Concat(_s.Seed["videos"]["itemDetailList"]).FirstOrDefault(x => (string)x["F_Id"] == r.P("fileId"));
                if (f == null) return Fail("文件不存在");
                var v = (JObject)f.DeepClone();
                v["F_FilePath"] = Abs(r, (string)v["F_FilePath"]);
                return Ok(v);
            }, true);
        }

        // Gen C sends accounts (user code or phone) and a role ("001"/"1" expert) instead of unique codes.
        private string AccountUid(string account, string role)
        {
            if (account.Contains('_')) return account;
            JToken seed = _s.SeedArray("users").FirstOrDefault(u => (string)u["phone"] == account);
            return (seed == null ? account : (string)seed["userUniquecode"]) + (role == "001" || role == "1" ? "_001" : "_002");
        }

        private void AddGenC()
        {
            B("UserCheckLogin", r =>
            {
                JToken seed = _s.SeedArray("users").FirstOrDefault(u => (string)u["userUniquecode"] == r.P("userAccount") || (string)u["phone"] == r.P("userAccount"));
                if (seed == null || (r.P("password") != (string)seed["password"] && r.P("password").ToLowerInvariant() != Store.Md5Hex((string)seed["password"]))) return Fail("账号或密码错误");
                r.Form["uid"] = (string)seed["userUniquecode"] + ((int)seed["isExpert"] == 1 ? "_001" : "_002");
                return UserLogin(r);
            }, true);
            // The wrapper has already refused a token that is not the user's; an anonymous one is refused here.
            B("UserCheckToken", r => (r.Header("authToken") ?? "").Split('|').Length == 2 ? Ok(new JObject()) : Fail("Token验证失败"), true);
            B("UserLogout", UserLogout, true, "uid=userAccount:role");
            B("UpdateAgoraId", UpdateAgoraId, true, "uid=account:role");
            B("UserWaiting", r =>
            {
                string uid = AccountUid(r.P("userAccount"), r.P("roleType"));
                string role = uid.EndsWith("_001") ? "002" : "001";
                // The caller's own row is in the list too (PubRoomManager.CheckUsingMask reads its state there); callers are named by account.
                return Ok(new JObject { ["otherProList"] = new JArray(_s.Users.Values.Where(u => ((string)u["F_UserRole"] == role && Mark(u) != "0") || (string)u["F_UniqueCode"] == uid).Select(u =>
                {
                    JObject v = RoleInfo(u);
                    foreach (string key in new[] { "F_AskerAccount", "F_WaitUserAccount" }) v[key] = (string)User((string)v[key])?["F_UserAccount"] ?? v[key];
                    return v;
                })) });
            }, true);
            B("UserAndExpertCall", r =>
            {
                bool userCalls = r.P("roleType") != "001";
                r.Form["uid"] = AccountUid(userCalls ? r.P("userAccount") : r.P("expertAccount"), userCalls ? "002" : "001");
                r.Form["tid"] = AccountUid(userCalls ? r.P("expertAccount") : r.P("userAccount"), userCalls ? "001" : "002");
                return StartCall(r);
            }, true);
            B("CreateConversationRoom", r =>
            {
                bool userAnswers = r.P("roleType") == "2";
                JObject callee = User(AccountUid(userAnswers ? r.P("userAccount") : r.P("expertAccount"), userAnswers ? "002" : "001"));
                r.Form["uid"] = (string)callee?["F_UniqueCode"] ?? "";
                r.Form["roomId"] = (string)callee?["F_RoomId"] ?? "";
                Res res = AcceptCall(r);
                return (int)JObject.Parse(System.Text.Encoding.UTF8.GetString(res.Data))["result"] == 1 ? Ok(r.Form["roomId"]) : res;
            }, true);
            B("ExpertRefuseInvite", Decline, true, "uid=ansAccount:001");
            B("InviteOtherExpert", InviteUser, true, "uid=askAccount:001", "tid=ansAccount:001");
            B("ExpertAcceptInvite", AcceptInvite, true, "uid=expertAccount:001");
        }

        // Refuses an invite or a call, or leaves the room when already in it.
        private Res Decline(Req r)
        {
            JObject me = Me(r);
            if (Mark(me) == "5") return RefuseInvite(r);
            if (r.P("roomId") == "") r.Form["roomId"] = (string)me["F_RoomId"] ?? "";
            JObject room = Room(r.P("roomId"));
            return room != null && room["opened"].Type != JTokenType.Null ? ExitRoom(r) : RefuseCall(r);
        }

        // An expert takes a published request (callFlag 1), or a user publishes/cancels one.
        private Res PreemptOrderB(Req r)
        {
            JObject me = User(r.P("uniqueCode"));
            if (me == null) return Fail("用户不存在");
            r.Form["uid"] = r.P("uniqueCode");
            if ((string)me["F_UserRole"] != "001") return PreemptOrder(r);
            JObject room = _s.Rooms.Values.FirstOrDefault(x => x["preempt"] != null && x["opened"].Type == JTokenType.Null
                && (r.P("orderId") == "" || (string)x["order"]?["srvNo"] == r.P("orderId") || (string)AssistOf(x)["F_OrderId"] == r.P("orderId")));
            if (room == null) return Fail("工单已被抢或不存在");
            r.Form["roomId"] = (string)room["id"];
            Res res = AcceptCall(r);
            return (int)JObject.Parse(System.Text.Encoding.UTF8.GetString(res.Data))["result"] == 1 ? Ok(View(me)) : res;
        }

        // roleType is the caller's role: "002" user calls expert, "001" expert calls user.
        private Res CallB(Req r)
        {
            bool userCalls = r.P("roleType") != "001";
            r.Form["uid"] = userCalls ? r.P("userUniqueCode") : r.P("expertUniqueCode");
            r.Form["tid"] = userCalls ? r.P("expertUniqueCode") : r.P("userUniqueCode");
            if (r.P("searchInfoJson") == "" && r.P("questionInfo").StartsWith("{")) r.Form["searchInfoJson"] = r.P("questionInfo");
            if (r.P("orderId") != "") r.Form["orderDtoJson"] = new JObject { ["srvNo"] = r.P("orderId"), ["orderClass"] = r.P("orderType") }.ToString(Formatting.None);
            r.Form["assistId"] = r.P("assistOrderId");
            return StartCall(r);
        }
    }
}
