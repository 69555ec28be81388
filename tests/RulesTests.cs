/*
 * Checks, without a server, the behaviour the jobs rely on: token encryption, the event hub,
 * stream message parsing, reply parsing, list rows, group sizing and code tables. Each test builds
 * its GameObjects by hand with the child names the components look up, so no scene or prefab is
 * needed. Frame-dependent layout is advanced through Host.RunFrames from the PlayerTest base, and
 * a private parser is reached through reflection.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Rules the jobs rest on that need no server: the token cipher, event dispatch, stream messages, replies.</summary>
public class RulesTests : PlayerTest
{
    [Fact]
    public void TokenCipherRoundTripsAndRejectsAnotherKey()
    {
        string token = "refresh-0123456789abcdefghij";
        string sealedToken = EncryptDecipherTool.Encrypt(token, JalvoriaServerManager.mAESKey);
        Assert.NotEqual(token, sealedToken);
        Assert.Equal(token, EncryptDecipherTool.Decipher(sealedToken, JalvoriaServerManager.mAESKey));
        // A 32-character key other than the real one must give an empty string rather than throw,
        // and so must input that is not Base64.
        Assert.Equal("", EncryptDecipherTool.Decipher(sealedToken, "abcdefghabcdefghabcdefghabcdefgh"));
        Assert.Equal("", EncryptDecipherTool.Decipher("not base64!", JalvoriaServerManager.mAESKey));
    }

    [Fact]
    public void EventCenterDispatchesToEachListenerUntilRemoved()
    {
        List<object> got = new List<object>();
        System.Action<object> listener = o => got.Add(o);
        EventCenter.AddEventListener("RulesTests_Event", listener);
        // Only this dispatch happens while the listener is registered, so the list must end as
        // exactly { 1 }; dispatching to an event with no listeners must not throw.
        EventCenter.DispatchEvent("RulesTests_Event", 1);
        EventCenter.RemoveEventListener("RulesTests_Event", listener);
        EventCenter.DispatchEvent("RulesTests_Event", 2);
        EventCenter.DispatchEvent("RulesTests_Nobody", 3);
        Assert.Equal(new object[] { 1 }, got);
    }

    [Fact]
    public void StreamMessageParsesKeyValuePairs()
    {
        AgoraStreamMsg msg = new GameObject("Agora").AddComponent<AgoraStreamMsg>();
        // GetMesData is private, so it is called through reflection.
        MethodInfo parse = typeof(AgoraStreamMsg).GetMethod("GetMesData", BindingFlags.NonPublic | BindingFlags.Instance);
        // Pairs are split on ';' and each pair at its first '=', so F keeps "abc=1.pdf". The "x"
        // with no '=' must be skipped, and "oops" must not throw and must leave D at 1.
        MesData data = (MesData)parse.Invoke(msg, new object[] { "T=11;S=005;F=abc=1.pdf;x;D=oops;U=7" });
        Assert.Equal(11, data.T);
        Assert.Equal("005", data.S);
        Assert.Equal("abc=1.pdf", data.F);
        Assert.Equal(1, data.D);
        Assert.Equal(7u, data.U);
        // The room's own parser keeps an '=' in a chat text too.
        RemoteControlManager room = new GameObject("RemoteControlManager").AddComponent<RemoteControlManager>();
        // Here GetMesData is public on the room component, and the CHAT code is sent as its
        // integer value.
        Assert.Equal("1+1=2", room.GetMesData("T=" + (int)SendCmdState.CHAT + ";F=1+1=2").F);
    }

    [Fact]
    public void ServerReplyParsesThroughJsonUtility()
    {
        string json = "{\"status\":200,\"result\":1,\"message\":\"ok\",\"data\":{\"accessToken\":\"a\",\"refreshToken\":\"r\"}}";
        // JsonUtility needs the generic wrapper and the nested data to match the JSON field names
        // exactly.
        RequestData<TokenData> reply = JsonUtility.FromJson<RequestData<TokenData>>(json);
        Assert.Equal(200, reply.status);
        Assert.Equal("r", reply.data.refreshToken);
    }

    [Fact]
    public void ListRowsAreReusedAndSelectOneAtATime()
    {
        // UIList finds its row template and its row parent by the child names "Templete" and
        // "Content", so both are built under the list object.
        GameObject go = new GameObject("List");
        GameObject templete = new GameObject("Templete");
        templete.transform.SetParent(go.transform);
        new GameObject("Text").AddComponent<Text>().transform.SetParent(templete.transform);
        new GameObject("Content").transform.SetParent(go.transform);
        UIList list = go.AddComponent<UIList>();

        list.SetData<OneTextItemRenderer>(new List<string> { "a", "b", "c" });
        Transform content = go.transform.Find("Content");
        Assert.Equal(3, content.childCount);
        Assert.Equal("b", content.GetChild(1).GetComponentInChildren<Text>().text);
        // After rows are cloned from it, the template itself is hidden.
        Assert.False(templete.activeSelf);
        list.SelectItemByIndex(2);
        list.SelectItemByIndex(0);
        // Selecting index 0 after index 2 leaves only 0 selected.
        Assert.Equal(0, list.IndexSelected());

        // With fewer items the rows are reused: three children remain, the first is refilled and
        // the rest are hidden rather than destroyed.
        list.SetData<OneTextItemRenderer>(new List<string> { "x" });
        Assert.Equal(3, content.childCount);
        Assert.Equal("x", content.GetChild(0).GetComponentInChildren<Text>().text);
        Assert.False(content.GetChild(1).gameObject.activeSelf);
        list.ClearItems();
        // Clearing the items also resets the selection to -1.
        Assert.Equal(-1, list.IndexSelected());
    }

    [Fact]
    public void AGroupFilledWhileHiddenFitsItsItemsOnceShown()
    {
        GameObject go = new GameObject("List", typeof(RectTransform));
        go.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 150);
        go.AddComponent<GridLayoutGroup>().cellSize = new Vector2(600, 150);
        new GameObject("Item", typeof(RectTransform)).transform.SetParent(go.transform);
        GroupSize group = go.AddComponent<GroupSize>();
        // Two frames let GroupSize start before the object is hidden.
        Host.RunFrames(2);
        go.SetActive(false);
        for (int i = 0; i < 3; i++) group.AddChildByOrder().SetActive(true);
        go.SetActive(true);
        // After it is shown again, two more frames let it refit; three 150-high items give 450.
        Host.RunFrames(2);
        Assert.Equal(450, go.GetComponent<RectTransform>().sizeDelta.y);
    }

    [Fact]
    public void CodeTablesMapNamesAndCodesBothWays()
    {
        // Looks up a support type by code, checks the reverse lookup, and then checks every fault
        // name against its code in both directions.
        string support = Config.GetSupportTypeById("001");
        Assert.Equal("001", Config.GetSupportTypeId(support));
        foreach (KeyValuePair<string, string> fault in Config.GetFaultTypeDic(support))
        {
            Assert.Equal(fault.Key, Config.GetFaultTypeId("001", fault.Value));
            Assert.Equal(fault.Value, Config.GetFaultTypeById("001", fault.Key));
        }
        // Unknown names give an empty string or an empty dictionary rather than throwing.
        Assert.Equal("", Config.GetSupportTypeId("no such type"));
        Assert.Empty(Config.GetFaultTypeDic("no such type"));
    }
}
