/// <summary>
/// 数据定义: the role codes of UserInfo.F_UserRole (also the suffix of F_UniqueCode).
/// </summary>
public class DataDef
{
    public const string USERROLE_EXPERT = "001";
    public const string USERROLE_USER = "002";
}
