/*
 * Drives an expert search screen: it loads areas and products from SYServerManager into three
 * filter dropdowns, then sends the chosen filters to ServerMessManager.GetExpertList and fills a
 * scrolling list with the returned experts, each row with a call button that posts an invitation.
 * Start runs once, guarded by mStarted, and has to run before SetViewActive or SetExpertActive,
 * because it stores Root's start position and finds mExpertUIList. The product-type dropdown reads
 * mProductTypeDic, which is filled partly from product data and partly by per-product async
 * requests. Releasing a drag at the bottom of the list asks for page 1 again, with a larger page
 * size instead of a next page.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ExpertRetrieveManager : MonoBehaviour
{
    /// <summary>
    /// Found lazily as the child named "Root", and looked up again for as long as it stays null.
    /// </summary>
    private Transform mRoot;
    private Transform Root
    {
        get
        {
            if (mRoot == null)
            {
                mRoot = transform.Find("Root");
            }
            return mRoot;
        }
    }
    private Vector2 RootSize;
    /// <summary>
    /// Root's world position when Start ran; SetViewActive slides Root back to this X to show it,
    /// and one screen width to the right of it to hide it.
    /// </summary>
    private Vector3 RootStartPos;

    //查猜条件控制页面
    private Transform mExpertRetrieveUI;

    //数据加载界面
    private Transform mExpertUIList;
    /// <summary>
    /// True when the last response held at least ExpertCurrSize experts, so more may exist; the
    /// scroll handler then grows the requested size.
    /// </summary>
    private bool ExpertSizeFull = false;

    //赋值外部专家信息
    UserInfo MainUserInfo
    {
        get
        { return SYLoadManager.Ins.MainUserInfo; }
        set
        { SYLoadManager.Ins.MainUserInfo = value; }
    }

    List<AreasDTO> mAreasList = new List<AreasDTO>();
    List<ProductDTO> mProductList = new List<ProductDTO>();
    /// <summary>
    /// Keyed by productId; each value is that product's list of types, in the order the type
    /// dropdown shows them.
    /// </summary>
    Dictionary<string, List<ProductTypeDTO>> mProductTypeDic = new Dictionary<string, List<ProductTypeDTO>>();

    /// <summary>
    /// Area id, product id and type id from the last GetChoiceBill call; an empty string stands for
    /// the "全部" choice.
    /// </summary>
    string[] ExpertBill = new string[3];
    /// <summary>
    /// ExpertPageSize is the step by which ExpertCurrSize grows, and ExpertCurrSize is sent as
    /// pageSize; e.g. from 10, a full result and a release at the bottom make it 13.
    /// </summary>
    int ExpertPageSize = 3;
    public int ExpertCurrSize = 10;
    int ExpertPageNo = 1;

    bool IsHorizontal = false;
    /// <summary>
    /// Start can be reached both from Unity and from SetViewActive, so this flag keeps the setup
    /// from running twice.
    /// </summary>
    bool mStarted = false;
    // Use this for initialization
    void Start()
    {
        if (mStarted)
        {
            return;
        }
        mStarted = true;
        RootSize = GetComponent<RectTransform>().rect.size;
        RootStartPos = Root.position;

        InitExpertData();
        InitExpertUI();
        InitExpertListSrollEvent();
    }

    public void SetViewActive(bool _active)
    {
        // Unity would only run Start on a later frame after activation, but RootStartPos is needed
        // right now, so Start is called here; mStarted then makes Unity's own call return at once.
        if (_active && !gameObject.activeInHierarchy)
        {
            gameObject.SetActive(true);
            Start();
        }

        if (_active)
        {
            // Root is made active before the slide so it can be seen while moving in; on hide it
            // is only turned off once the slide has finished.
            Root.gameObject.SetActive(true);
        }
        // E.g. with RootStartPos.x 540 and a screen 1080 wide, the panel slides to 540 to show and
        // to 1620 to hide.
        float xPos = _active ? RootStartPos.x : RootStartPos.x + Screen.width;
        Root.DOMoveX(xPos, 0.3f).OnComplete(() =>
        {
            if (!_active)
            {
                Root.gameObject.SetActive(false);
            }
        });
    }

    public void SetExpertActive(bool _active)
    {
        float xPos;
        if (_active)
        {
            xPos = 0;
            // The list is turned on before GetExpertList because that method returns without a
            // request while the list is inactive.
            mExpertUIList.gameObject.SetActive(true);
            GetExpertList();
        }
        else
        {
            xPos = Screen.width;
        }
        // Local X 0 is the shown position; a local X one screen width to the right is the hidden
        // one.
        mExpertUIList.DOLocalMoveX(xPos, 0.3f).OnComplete(() =>
        {
            if (!_active)
            {
                mExpertUIList.gameObject.SetActive(false);
            }
        });
    }

    public void SetUIHorizontal()
    {
        GridLayoutGroup grid = Root.Find("MainRoot/ExpertRetrieve/Condition").GetComponent<GridLayoutGroup>();
        grid.cellSize=new Vector2(800, 160);
        grid.spacing=new Vector2(100,50);
        // Translate moves the button relative to where it is now, so each call shifts it down by
        // another 150 units.
        Root.Find("MainRoot/ExpertRetrieve/Start").Translate(0, -150, 0);
    }

    #region InitExpertUI
    void InitExpertUI()
    {
        mExpertUIList = Root.Find("MainRoot/Mask");     

        // Starts the slide off screen and then hides the list at once, so it is not seen while
        // that first slide runs.
        SetExpertActive(false);
        mExpertUIList.gameObject.SetActive(false);
    }

    void InitExpertListSrollEvent()
    {
        ScrollRect expertScrollRect = Root.Find("MainRoot/Mask").GetComponent<ScrollRect>();
        expertScrollRect.onValueChanged.AddListener(OnExpListSrollValueChange);
    }

    void OnExpListSrollValueChange(Vector2 value)
    {
        // Acts only on the frame the mouse button comes up, i.e. when a drag ends, and not on
        // every scroll change.
        if (Input.GetMouseButtonUp(0))
        {
            Debug.Log("OnExpListSrollValueChange:" + value);
            // A normalized y of 0 is the bottom of the ScrollRect; the size only grows when the
            // last result filled it.
            if (value.y<=0 && ExpertSizeFull)
            {
                ExpertCurrSize += ExpertPageSize;
            }
            // The list is asked for again at the bottom even when it did not grow, so a partial
            // list is refreshed with the same size.
            if (value.y<=0)
            {
                GetExpertList();
            }
        }
    }
    /// <summary>
    /// Dropdown index 0 is the "全部" entry and index n is list item n-1; e.g. areas value 2 gives
    /// mAreasList[1].areasId.
    /// </summary>
    string[] GetChoiceBill()
    {
        string[] result = new string[3];

        Dropdown areas = mExpertRetrieveUI.Find("Condition/Areas/Dropdown").GetComponent<Dropdown>();
        Dropdown product = mExpertRetrieveUI.Find("Condition/Product/Dropdown").GetComponent<Dropdown>();
        Dropdown type = mExpertRetrieveUI.Find("Condition/ProductType/Dropdown").GetComponent<Dropdown>();
        if (areas.value == 0)
        {
            result[0] = "";
        }
        else
        {
            result[0] = mAreasList[areas.value - 1].areasId;
        }
        if (product.value == 0)
        {
            result[1] = "";
        }
        else
        {
            result[1] = mProductList[product.value - 1].productId;
        }
        List<ProductTypeDTO> typeList;
        // The type stays blank when "全部" is chosen for type or product, when that product has no
        // loaded type list yet, or when the index lies past that list.
        if (type.value == 0 || product.value == 0 || !mProductTypeDic.TryGetValue(result[1], out typeList) || type.value > typeList.Count)
        {
            result[2] = "";
        }
        else
        {
            result[2] = typeList[type.value - 1].productTypeId;
        }

        return result;
    }

    void GetExpertList()
    {
        // No request is sent while the list is hidden.
        if (!mExpertUIList.gameObject.activeInHierarchy)
        {
            return;
        }
        Dictionary<string, string> body = new Dictionary<string, string>();
        ExpertBill = GetChoiceBill();

        // Type ids are sent as "productId_typeId": "p1_t2" with both chosen, "p1_" with only a
        // product, and "" when no product is chosen, since the type is then blank too.
        string splitStr=(ExpertBill[1] == "" ? "" : "_");
        body.Add("companyName", MainUserInfo.F_UserCompany);
        body.Add("teamId", "");
        body.Add("expertUniqueCode", MainUserInfo.F_UniqueCode);
        body.Add("expertAreaIds", ExpertBill[0] ?? "");
        body.Add("expertProductIds", ExpertBill[1] ?? "");
        body.Add("expertProductTypeIds", ExpertBill[1] + splitStr + ExpertBill[2]);
        body.Add("pageSize", ExpertCurrSize.ToString());
        // Always page 1; a longer list comes from a larger pageSize instead of a later page.
        body.Add("pageNo", "1");
        ServerMessManager.Ins.GetExpertList(body, (info) =>
        {

            Debug.Log("专家列表：" + info.data);
            // The response data is read as a UserInfo whose otherRoleList holds the experts.
            UserInfo result = JsonUtility.FromJson<UserInfo>(info.data);

            UpdateExpertListUI(result.otherRoleList);
        }
        );
    }

    /// <summary>
    /// Builds the expertise text by joining names with "/": areas in mAreasList order, then
    /// products in mProductList order, then types; the expert's fields are '|'-separated ids, and
    /// type entries use the same "productId_typeId" form as the query, with entries lacking '_'
    /// skipped.
    /// </summary>
    string GetExpertAreasStr(UserInfo info)
    {
        string[] areasList = info.F_UserExpertiseAreas.Split('|');
        string[] productList = info.F_UserExpertiseProducts.Split('|');
        string[] typeList = info.F_UserExpertiseProductTypes.Split('|');

        string result="";
        string split = "";
        foreach (AreasDTO areas in mAreasList)
        {
            foreach (string id in areasList)
            {
                if (areas.areasId == id)
                {
                    result = result + split + areas.areasName;
                    split = "/";
                }
            }
        }

        foreach (ProductDTO product in mProductList)
        {
            foreach (string id in productList)
            {
                if (product.productId == id)
                {
                    result = result + split + product.productName;
                    split = "/";
                }
            }
        }

        foreach (string id in typeList)
        {
            string[] idParts = id.Split('_');
            if (idParts.Length >= 2 && mProductTypeDic.ContainsKey(idParts[0]))
            {
                foreach (ProductTypeDTO productType in mProductTypeDic[idParts[0]])
                {
                    if (productType.productTypeId == idParts[1])
                    {
                        result = result + split + productType.productTypeName;
                    }
                }
            }
        }

        return result ;
    }

    void UpdateExpertListUI(List<UserInfo> _list)
    {


        Transform groupObj = Root.Find("MainRoot/Mask/User1List");
        GroupSize item = groupObj.GetComponent<GroupSize>();
        //更新大小界面
        item.HideAllChild();
        // E.g. asking for 13 and getting 11 leaves the list not full and sets ExpertCurrSize to
        // 11; getting 8 keeps 13, because the size is only cut down to results of 10 or more.
        ExpertSizeFull = _list.Count >= ExpertCurrSize;
        if (!ExpertSizeFull && _list.Count >= 10)
        {
            ExpertCurrSize = _list.Count;
        }

        foreach (UserInfo info in _list)
        {
            // The rows shown before were hidden above, and GroupSize gives one row per expert
            // here.
            GameObject go = item.AddChildByOrder();
            go.SetActive(true);
            go.transform.Find("Name").GetComponent<Text>().text = info.F_UserName;
            go.transform.Find("Account").GetComponent<Text>().text = GetExpertAreasStr(info);
            // The rating is out of 5, so 3 stars fill 0.6 of the image.
            go.transform.Find("StarRoot").GetComponent<Image>().fillAmount = info.F_UserStar / 5f;
            SetUserHeadIco(go.transform.Find("Icon"), info.F_UniqueCode, info.F_UserHeaderUrl);

            Button btn = go.transform.Find("CallBtn").GetComponent<Button>();
            if (btn.gameObject.GetComponent<EventTrigger>() == null)
            {
                btn.gameObject.AddComponent<EventTrigger>();
            }
            // Clears any listener the button already carries, so that a click invites only this
            // row's expert.
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(() =>
            {
                InviteOtherExpert(info.F_UniqueCode);
            });
        }
    }

    /// <summary>
    /// Uses the sprite cached in ServerMessManager.HeadIconList under the user's unique code; if
    /// there is none, it shows the icon's own sprite as a placeholder and passes the url and image
    /// to AddHeadIcon.
    /// </summary>
    void SetUserHeadIco(Transform icon, string id, string url)
    {
        if (!ServerMessManager.Ins.HeadIconList.ContainsKey(id))
        {
            Image img = icon.Find("Image").GetComponent<Image>();
            img.sprite = icon.GetComponent<Image>().sprite;
            ServerMessManager.Ins.AddHeadIcon(id, url, img);
            img.sprite = icon.GetComponent<Image>().sprite;
        }
        else
        {
            icon.Find("Image").GetComponent<Image>().sprite = ServerMessManager.Ins.HeadIconList[id];
        }
    }

    /// <summary>
    /// Asks the expert with this unique code to join a call (callFlag "1") and shows the server's
    /// message for 3 seconds, whatever the result.
    /// </summary>
    void InviteOtherExpert(string expertId)
    {
        Dictionary<string, string> body = new Dictionary<string, string>();
        body.Add("askUniqueCode", MainUserInfo.F_UniqueCode);
        body.Add("ansUniqueCode", expertId);
        body.Add("callFlag", "1");
        ServerMessManager.Ins.InviteOtherExpertNew(body, (res) =>
        {
            UIManagerOld.Ins.ShowTips(res.message, 3);
        });
    }
    #endregion

    #region 专家剂型数据
    /// <summary>
    /// The two requests are independent and may finish in either order; each fills its dropdown
    /// only when result is 1 and data is present.
    /// </summary>
    void InitExpertData()
    {
        mExpertRetrieveUI = Root.Find("MainRoot/ExpertRetrieve");

        SYServerManager.Ins.AreasOfExpertise((res) =>
        {
            if (res.result == 1 && res.data != null)
            {
                mAreasList = res.data;
                InitAreasUI();
            }
        });
        SYServerManager.Ins.ProduceOfExpertise((res) =>
        {
            if (res.result == 1 && res.data != null)
            {
                mProductList = res.data;
                InitProduceUI();
                InitProductList();
            }
        });
    }

    /// <summary>
    /// Products that carry types are added to mProductTypeDic at once; for the others a request per
    /// product fills their entry when it answers.
    /// </summary>
    void InitProductList()
    {
        mProductTypeDic.Clear();
        foreach (var product in mProductList)
        {
            string productid = product.productId;
            if (product.arExpertProductTypeList.Count > 0)
            {
                mProductTypeDic.Add(product.productId, product.arExpertProductTypeList);
            }
            else
            {
                SYServerManager.Ins.ProdTypeOfExpertise(product.productId, (res) =>
                {
                    // The ContainsKey check keeps Add from throwing if the product already has an
                    // entry.
                    if (res.result == 1 && res.data != null && !mProductTypeDic.ContainsKey(productid))
                    {
                        mProductTypeDic.Add(product.productId, res.data);
                        // When the first type list arrives by request, the type dropdown is reset
                        // to its "全部" state.
                        if (mProductTypeDic.Count == 1)
                        {
                            InitProduceTypeUI(0);
                        }
                    }
                });
            }
        }

        Dropdown productDropdown = mExpertRetrieveUI.Find("Condition/Product/Dropdown").GetComponent<Dropdown>();
        // Choosing a product rebuilds the type dropdown for it, since the dropdown index maps to
        // mProductList through InitProduceTypeUI.
        productDropdown.onValueChanged.AddListener((value) =>
        {
            InitProduceTypeUI(value);
        });
        InitProduceTypeUI(0);
    }

    void InitAreasUI()
    {
        Dropdown areasDropdown = mExpertRetrieveUI.Find("Condition/Areas/Dropdown").GetComponent<Dropdown>();
        areasDropdown.options.Clear();
        // "全部" is always inserted at index 0, which is why GetChoiceBill subtracts 1 from the
        // selected index.
        areasDropdown.options.Add(new Dropdown.OptionData("全部"));
        foreach (AreasDTO info in mAreasList)
        {
            areasDropdown.options.Add(new Dropdown.OptionData(info.areasName));
        }
        areasDropdown.RefreshShownValue();
    }

    void InitProduceUI()
    {
        Dropdown productDropdown = mExpertRetrieveUI.Find("Condition/Product/Dropdown").GetComponent<Dropdown>();
        productDropdown.options.Clear();
        productDropdown.options.Add(new Dropdown.OptionData("全部"));
        foreach (ProductDTO info in mProductList)
        {
            productDropdown.options.Add(new Dropdown.OptionData(info.productName));
        }
        productDropdown.RefreshShownValue();
    }

    /// <summary>
    /// id is the product dropdown index: 0 leaves only "全部"; otherwise the types of that product
    /// are listed, or only "全部" while its types have not loaded yet.
    /// </summary>
    void InitProduceTypeUI(int id)
    {
        if (id == 0)
        {
            Dropdown typeDropdown = mExpertRetrieveUI.Find("Condition/ProductType/Dropdown").GetComponent<Dropdown>();
            typeDropdown.options.Clear();
            typeDropdown.options.Add(new Dropdown.OptionData("全部"));
            typeDropdown.value = 0;
            typeDropdown.RefreshShownValue();
            return;
        }
        else
        {
            // Dropdown index 1 matches the first entry of mProductList, index 2 the second, and so
            // on; its types are looked up by product id.
            id--;
        Dropdown typeDropdown = mExpertRetrieveUI.Find("Condition/ProductType/Dropdown").GetComponent<Dropdown>();
        typeDropdown.options.Clear();
        typeDropdown.options.Add(new Dropdown.OptionData("全部"));
        foreach (KeyValuePair<string, List<ProductTypeDTO>> pair in mProductTypeDic)
        {
            if (pair.Key == mProductList[id].productId)
            {
                foreach (ProductTypeDTO info in pair.Value)
                {
                    typeDropdown.options.Add(new Dropdown.OptionData(info.productTypeName));
                }
            }
        }
        // The type choice is reset to 0, so that no type index of the earlier product is sent with
        // the new one.
        typeDropdown.value = 0;
        typeDropdown.RefreshShownValue();
       }
       
    }
    #endregion
    void Update()
    {

    }
}
