/*
 * Argument for a call window's Show: the callee, the assistance type and the source record.
 */
using UnityEngine;


public class UICall_Obj  
{
    public UserInfo userInfo;
    public string assistanceType;
    public UsageInfoEntity usageInfoEntity;
}
