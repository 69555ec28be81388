/*
 * Holds the app's session state in static fields: the logged-in user, the Jalvoria user info,
 * id-keyed lookup tables for areas, divisions and orgs, the current search filters, and the
 * current order with its SupportSearchCondition. The lookup helpers turn ids into display names
 * and fall back to the raw id or a fixed label when a table has no entry. Other helpers join ids
 * with '|' or build JSON arrays item by item with JsonUtility. The lookup tables must be assigned
 * before any lookup helper runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class DataManager
{
   
	/// <summary>
	/// 专家角色
	/// </summary>
	public static bool isExpert { get { return userInfo.F_UserRole == DataDef.USERROLE_EXPERT; } }

	/// <summary>
	/// 第一次启动标志
	/// </summary>
	public static bool isFirstStart = true;

	// <summary>
	//当前selectContentDataManager的Mark
	//</summary>
	public static string CurUserMark = "1";

	// <summary>
	//上次selectContentDataManager的Mark
	//</summary>
	public static string LastUserMark = "1";

	public static string RefreshTokenKey = "RefreshToken";
	//运行的平台
	public static Platform runPlatform;

	public static EvaluationInfo EvaluationInfo = new EvaluationInfo();

	//连接房间的用户列表
	public static List<ExpertRoleInfo> RoomParticipantList = new List<ExpertRoleInfo>() ;

	//当前登录用户信息
	public static UserInfo userInfo = new UserInfo();

	//交易中留下的信息
	public static JalvoriaUserInfo jalvoriaUserInfo;
	public static List<AreasDTO> JalvoriaAreasList;
	public static List<JalvoriaDivisionDTO> JalvoriaDivisionList;

	//配置表
	public static Dictionary<string, List<JalvoriaOrgDefDTO>> DicOrg = new Dictionary<string, List<JalvoriaOrgDefDTO>>();	
	/// <summary>
	/// DicCfgAreas, DicCfgDivision and DicCfgOrg have no initializer, so each lookup helper below
	/// throws until they are assigned. DicCfgOrg is keyed first by division id, then by org id.
	/// </summary>
	public static Dictionary<string, AreasDTO> DicCfgAreas;
	public static Dictionary<string, JalvoriaDivisionDTO> DicCfgDivision;
	public static Dictionary<string , Dictionary<string,JalvoriaOrgDefDTO>> DicCfgOrg;
	
	//用户搜索的配置
	public static string Search_Division;
	public static string Search_Org;
	public static string Search_Area;
	public static string Search_Name;

	public static string Search_queryFlag =  "0";//查询所有 0，查询收藏 1
	public static string Search_onlineFlag =  "";
	public static List<string> Search_onlineFlag_listData = new List<string>() { "在线状态", "离线", "空闲", "忙碌" };

	public static string Search_roleType; // 前台使用 角色需求 搜索条件 员工001 专家002



	//当前订单配置
	public static OrderDTO OrderDto = null;

	/// <summary>
	/// ClearOrderDTO and SetOrderDTO rewrite only the machine and hours fields, so supportType and
	/// supportTypeSon keep these starting values.
	/// </summary>
	public static SearchConditionInfo SupportSearchCondition = new SearchConditionInfo() { supportType = "001", supportTypeSon = "001" };

	/// <summary>
	/// Seeds the division and org filters from the logged-in user and blanks the area and name
	/// filters, so it must run after userInfo holds the real user.
	/// </summary>
	public static void InitDicSearch()
	{
		Search_Division = DataManager.userInfo.F_UserCompany;
		Search_Org = DataManager.userInfo.F_UserDepartment;
		Search_Area = "";
		Search_Name = "";
	}

	/// <summary>
	/// Also blanks the three order-derived search fields, so no stale machine or hours value is
	/// left in the search.
	/// </summary>
	public static void ClearOrderDTO(){
		OrderDto = null;
		DataManager.SupportSearchCondition.machineType = "";
		DataManager.SupportSearchCondition.machineTypeName = "";
		DataManager.SupportSearchCondition.hoursNum = "";
	}
	/// <summary>
	/// A null data throws at the first copy, after OrderDto has already been set to null.
	/// </summary>
	public static void SetOrderDTO(OrderDTO data)
	{
		OrderDto = data;
		DataManager.SupportSearchCondition.machineType    = OrderDto.machineTypeName;
		DataManager.SupportSearchCondition.machineTypeName    = OrderDto.machineTypeName;
		DataManager.SupportSearchCondition.hoursNum    = OrderDto.totaltime;

	}

	/// <summary>
	/// 判断是否为双重角色
	/// </summary>
	/// <returns></returns>
	public static bool IsDoubleRole()
	{
		// True only when the user is flagged as expert and also holds a role whose groupId is 3.
		// Throws if jalvoriaUserInfo is null.
		if(DataManager.jalvoriaUserInfo.isExpert == 1)
		{
			foreach(UserRoleDTO roleInfo in DataManager.jalvoriaUserInfo.roleDetailList)
			{
				if(roleInfo.groupId == 3)
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Falls back to the id itself, so a division missing from the table shows as its raw id.
	/// </summary>
	public static string GetDescOfDivision(string divisionId)
	{
		JalvoriaDivisionDTO divisionDTO = null;
		if(DataManager.DicCfgDivision.TryGetValue(divisionId, out divisionDTO))
		{
			return divisionDTO.divisionName;
		}

		return divisionId;
	}

	/// <summary>
	/// The division picks the org table, then the org id picks the entry. A known division with an
	/// unknown org gives orgId; an unknown division gives divisionId whatever orgId is.
	/// </summary>
	public static string GetDescOfOrg(string divisionId, string orgId)
	{
		Dictionary<string, JalvoriaOrgDefDTO> dicOrg = null;
		if(DataManager.DicCfgOrg.TryGetValue(divisionId, out dicOrg))
		{
			JalvoriaOrgDefDTO orgInfo = null;
			if(dicOrg.TryGetValue(orgId, out orgInfo))
			{
				return orgInfo.orgName;
			}

			return orgId;
		}

		return divisionId;
	}


    public static string GetDescOfArea(string areadId)
    {
        AreasDTO areaDesc;

        if (DicCfgAreas.TryGetValue(areadId, out areaDesc))
        {
            return areaDesc.areasName;
        }
        else
        {
            return "未知领域";
        }
    }

	/// <summary>
	/// Splits a '|' joined id string into display names in the same order, with a fixed label for
	/// unknown ids: "3|9" with only 3 known gives [name of 3, the label]. Null or empty input
	/// returns an empty list.
	/// </summary>
	public static List<string> GetUserAreaArr(string F_UserExpertiseAreas)
	{ 
		List<string> list = new List<string>();
		if(string.IsNullOrEmpty(F_UserExpertiseAreas))
		{
			return list;
		}

		AreasDTO areaDesc;
		foreach(string areaId in F_UserExpertiseAreas.Split('|'))
        {
            if (DicCfgAreas.TryGetValue(areaId, out areaDesc))
            {
				list.Add(areaDesc.areasName);
            }
            else
            {
				list.Add("未知");
            }
        }
		return list;
	}

    /// <summary>
    /// Same split but joined back with '|', keeping the raw id for unknown areas: "3|9" gives "name
    /// of 3|9". The separator goes before every entry but the first. Null input throws here.
    /// </summary>
    public static string GetDescOfAreaArr(string F_UserExpertiseAreas)
    {
        string[] areaArr = F_UserExpertiseAreas.Split('|');
        string strUser_Expertise = "";
        string symbols = "";
        AreasDTO areaDesc;
        foreach (string areaId in areaArr)
        {
            if (DicCfgAreas.TryGetValue(areaId, out areaDesc))
            {

                strUser_Expertise += symbols;
                strUser_Expertise += areaDesc.areasName;

                symbols = "|" ;
            }
            else
            {
                strUser_Expertise += symbols;
                strUser_Expertise += areaId;

                symbols = "|";
            }
        }
        return strUser_Expertise;
    }

	/// <summary>
	/// Gives "division|org". A division with no org table, or an org missing from it, gives the raw
	/// org id.
	/// </summary>
	public static string GetDescOfUserInfo(UserInfo info)
	{
		string divisionId = info.F_UserCompany;
		string orgId = info.F_UserDepartment;

		string strDesc = "";

		JalvoriaDivisionDTO divisionDTO = null;
		if(DataManager.DicCfgDivision.TryGetValue(divisionId, out divisionDTO))
		{
			strDesc += divisionDTO.divisionName;
			strDesc += "|";

			JalvoriaOrgDefDTO orgInfo;
			Dictionary<string, JalvoriaOrgDefDTO> dicOrg;
			if(DataManager.DicCfgOrg.TryGetValue(divisionId, out dicOrg) && dicOrg.TryGetValue(orgId, out orgInfo))
			{
				strDesc += orgInfo.orgName;
			}
			else
			{
				strDesc += orgId;
			}
		}
		else
		{
			strDesc += divisionId;
		}

		return strDesc;
	}

	/// <summary>
	/// Each item is serialized on its own and the array is assembled by hand: two items give
	/// "[{...},{...}]", and an empty list gives "[]".
	/// </summary>
	public static string GetJsonFromObjList<T>(List<T> data)
	{
		string dot = "";
		string jsonStr = "";

		foreach (var item in data)
		{
			jsonStr += dot + JsonUtility.ToJson(item);
			dot = ",";
		}

		jsonStr = "[" + jsonStr + "]";
		return jsonStr;
	}

	public static string GetAreasJsonFromObj(List<AreasDTO> data){
		string dot = "";
		string jsonStr = "";

		foreach (var item in data)
		{
			jsonStr += dot + JsonUtility.ToJson(item);
			dot = ",";
		}

		jsonStr = "[" + jsonStr + "]";
		return jsonStr;
	}

    public static string GetProductJsonFromObj(List<ProductDTO> data)
    {
        string dot = "";
        string jsonStr = "";

        foreach (var item in data)
        {
            jsonStr += dot + JsonUtility.ToJson(item);
            dot = ",";
        }
        jsonStr = "[" + jsonStr + "]";
        return jsonStr;
    }

    /// <summary>
    /// Joins areasId values with '|', for example "a|b", and logs the length followed by the
    /// string.
    /// </summary>
    public static string GetAreasStrFormList(List<AreasDTO> data)
	{
        string symbols = "";
        string ids = "";

        foreach (var item in data)
        {
            ids += symbols + item.areasId;
			symbols = "|";
        }
		UnityEngine.Debug.Log("领域:" + ids.Length + ids);
		return ids;
    }

	public static string GetProductStrFormList(List<ProductDTO> data)
	{
        string symbols = "";
        string ids = "";

        foreach (var item in data)
        {
            ids += symbols + item.productId;
            symbols = "|";
        }
		UnityEngine.Debug.Log("产品:" + ids.Length + ids);
		return ids;
    }

    /// <summary>
    /// Builds productId_productTypeId pairs over each product's type list, with one separator
    /// shared across products: p1 with types a and b plus p2 with c give "p1_a|p1_b|p2_c". A
    /// product with no types adds nothing.
    /// </summary>
    public static string GetProTypeStrFormList(List<ProductDTO> data)
    {
        string symbols = "";
        string ids = "";

        foreach (var item in data)
        {
			string preFix = item.productId +"_" ;
            foreach(ProductTypeDTO proTypeDTO in item.arExpertProductTypeList){
                ids += symbols + preFix + proTypeDTO.productTypeId;
                symbols = "|";	
			}

        }
        UnityEngine.Debug.Log("类型:" + ids.Length + ids);
        return ids;
    }


}
