/// <summary>
/// 跟随方式: how CameraFollow tracks its target (Type3 looks at it, Type4 copies its rotation).
/// </summary>
public enum CameraFollowType
{
    Type1,
    Type2,
    Type3,
    Type4
}
