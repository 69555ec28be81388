/// <summary>
/// 场景: the scenes of generation B, named by SYLoadManager.MySceneDic.
/// </summary>
public enum MyScene
{
    LoginScene,
    MenuScene,
    HallScene,
    UserListScene,
    ChannelScene
}
