// Stand-in for the Agora RTC service's channels, for the engine stand-in (stubs/SDKs/Agora/AgoraChannel.cs):
// `/agora/{join,send,leave,poll}` with the form fields channel, uid (and streamId, data for send). Per channel
// name it keeps the members and, for each, what it has not yet received: the others' joins, leaves (QUIT, or
// DROPPED for a member that has not asked for DropSeconds) and data-stream messages, in order. Every reply
// hands the asking member what waits for it. No video or audio is carried.
using Newtonsoft.Json.Linq;

namespace StubServer
{
    public sealed class Channel
    {
        private const double DropSeconds = 5;
        private const int Quit = 0, Dropped = 1;

        private sealed class Member
        {
            public readonly List<JObject> Pending = new List<JObject>();
            public DateTime Seen = DateTime.UtcNow;
        }

        private readonly Dictionary<string, Dictionary<uint, Member>> _channels = new Dictionary<string, Dictionary<uint, Member>>();

        public Res Handle(Req r, string action)
        {
            string name = r.P("channel");
            uint uid;
            if (name == "" || !uint.TryParse(r.P("uid"), out uid)) return Res.Json(new JObject { ["error"] = "channel and uid are needed" }, 400);
            Dictionary<uint, Member> members;
            if (!_channels.TryGetValue(name, out members)) _channels[name] = members = new Dictionary<uint, Member>();
            foreach (var silent in members.Where(m => m.Key != uid && (DateTime.UtcNow - m.Value.Seen).TotalSeconds > DropSeconds).ToList())
            {
                Remove(members, silent.Key, Dropped);
            }
            Member me;
            members.TryGetValue(uid, out me);
            switch (action)
            {
                case "join":
                    me = new Member();
                    foreach (var other in members.Where(m => m.Key != uid))
                    {
                        other.Value.Pending.Add(new JObject { ["type"] = "joined", ["uid"] = uid });
                        me.Pending.Add(new JObject { ["type"] = "joined", ["uid"] = other.Key });
                    }
                    members[uid] = me;
                    break;
                case "send":
                    if (me == null) break;
                    foreach (var other in members.Where(m => m.Key != uid))
                    {
                        other.Value.Pending.Add(new JObject { ["type"] = "message", ["uid"] = uid, ["streamId"] = int.Parse(r.P("streamId")), ["data"] = r.P("data") });
                    }
                    break;
                case "leave":
                    if (me != null) Remove(members, uid, Quit);
                    me = null;
                    break;
                case "poll":
                    break;
                default:
                    return Res.Json(new JObject { ["error"] = "not found" }, 404);
            }
            if (members.Count == 0) _channels.Remove(name);
            var events = new JArray();
            if (me != null)
            {
                me.Seen = DateTime.UtcNow;
                foreach (JObject e in me.Pending) events.Add(e);
                me.Pending.Clear();
            }
            return Res.Json(new JObject { ["events"] = events });
        }

        private static void Remove(Dictionary<uint, Member> members, uint uid, int reason)
        {
            members.Remove(uid);
            foreach (Member other in members.Values) other.Pending.Add(new JObject { ["type"] = "offline", ["uid"] = uid, ["reason"] = reason });
        }
    }
}
