/*
 * Drives the hall screen where a user picks a work order and filters experts before moving to the
 * user-list scene. Start wires the buttons and order toggles, then asks SYServerManager for
 * expertise areas, products and product types, which fill three dropdowns. Toggling the order
 * filters reloads the order list. Each order row can become the current order in mCurrOrder or
 * start a video upload coroutine. FinishChoice reads the dropdowns and the current order, then
 * hands them to SYPubRoomManager after the scene load finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
public class SYHallUIManager : MonoBehaviour {
    /// <summary>
    /// Order picked from the list; its srvNo and processTypeDesc are what the visit and room setup
    /// receive.
    /// </summary>
    OrderDTO mCurrOrder = new OrderDTO();
    List<OrderDTO> mOrderList = new List<OrderDTO>();
    List<AreasDTO> mAreasList = new List<AreasDTO>();
    List<ProductDTO> mProductList = new List<ProductDTO>();
    /// <summary>
    /// Product types keyed by productId, filled either from each product's embedded list or by a
    /// later per-product request.
    /// </summary>
    Dictionary<string, List<ProductTypeDTO>> mProductTypeDic = new Dictionary<string, List<ProductTypeDTO>>();
    string mLocalVideoPath = "";
    /// <summary>
    /// Sent to GetOrder as the first filter and kept in step with the Evi toggle; starts true until
    /// that toggle changes.
    /// </summary>
    bool mOrderIsEvi=true;
    Dictionary<string, OrderVideoInfo> mOrderDic = new Dictionary<string, OrderVideoInfo>();
    Transform mOrderInfoUI;
    Transform mExpertRetrieveUI;
    SYVideoUpload mVideoUpload;
    /// <summary>
    /// Index of the selected OrderState toggle in child order, passed to GetOrder as the order
    /// type.
    /// </summary>
    int mOrderType;
    /// <summary>
    /// Shows or hides the Question panel and adds a Start listener that loads UserListScene and
    /// then calls SwitchToVisit with the typed question and the current order.
    /// </summary>
    public void SwitchRemoteType(bool que)
    {
        var questionUI = transform.Find("MainUIRoot/Question");
        questionUI.gameObject.SetActive(que);
        //点击开始回访
        var ipt = questionUI.Find("InputField").GetComponent<InputField>();
        questionUI.Find("BtnRoot/Start").GetComponent<Button>().onClick.AddListener(() =>
        {
            // The question is read when the button is clicked, not when the listener is added.
            string question = ipt.text;
            SYLoadManager.Ins.LoadScene(MyScene.UserListScene, ()=>{
                SYPubRoomManager.Ins.SwitchToVisit(question,mCurrOrder.srvNo,mCurrOrder.processTypeDesc);
            });
        });
    }



    class OrderVideoInfo
    {
        public bool needUpload = true;
        public string UploadMessage = "-";
    }
    void Start()
    {
        // InitUI runs first because the dropdown fill methods called from the server callbacks
        // look up children of mExpertRetrieveUI, which InitUI assigns.
        InitUI();
        InitExpertData();
        InitOrderChoice();
        mVideoUpload = GetComponent<SYVideoUpload>();
    }

    void InitUI()
    {
        mOrderInfoUI = transform.Find("MainUIRoot/OrderInfo");
        mExpertRetrieveUI = transform.Find("MainUIRoot/ExpertRetrieve");
        //开始浏览...回调
        transform.Find("MainUIRoot/BtnRoot/Start").GetComponent<Button>().onClick.AddListener(() =>
        {
            // Starting the browse reads the three filter dropdowns and leaves for UserListScene.
            FinishChoice();

        });
        //关闭按钮回调
        transform.Find("UpUIRoot/Close").GetComponent<Button>().onClick.AddListener(() =>
        {
            SYLoadManager.Ins.LoadScene(MyScene.MenuScene, () =>
            {
                GameObject.FindObjectOfType<MainMenuManager>().IsShowRoleUI(false);
            });
        });

    }
    void InitOrderChoice()
    {
        //电话工单回调
        transform.Find("OrderRoot/ChoiceRoot/PhoneType/Evi").GetComponent<Toggle>().onValueChanged.AddListener((isOn) =>
        {
            mOrderIsEvi = isOn;
            InitOrderList();
        });
        //点击工单类型回调
        var tgGroup = transform.Find("OrderRoot/OrderState");
        int i = 0;
        foreach (Toggle tg in tgGroup.GetComponentsInChildren<Toggle>())
        {
            // The counter is copied into a local before the closure is made, so each toggle keeps
            // its own index (0, 1, 2 in child order) rather than the final count.
            int type = i++;
            tg.onValueChanged.AddListener((isOn) =>
            {
                // Toggles in a group also fire with false for the one being switched off; only the
                // newly selected toggle triggers a reload.
                if (isOn == true)
                {
                    mOrderType = type;
                    InitOrderList();
                }
            });
        }
    }
    void InitExpertData()
    {
      
        //专家领域数据
        SYServerManager.Ins.AreasOfExpertise((res) =>
        {
            // A failed response, or one with no data, leaves the list as it was and the dropdown
            // untouched.
            if(res.result == 1&&res.data!=null)
            {
                mAreasList = res.data;
                InitAreasUI();
            }
        });
        //产品数据
        SYServerManager.Ins.ProduceOfExpertise((res) =>
        {
            if(res.result == 1 && res.data != null)
            {
                mProductList = res.data;
                InitProduceUI();
                InitProductList();
            }
        });
    }

    /// <summary>
    /// Products that carry their own type list go straight into mProductTypeDic; the others get an
    /// asynchronous request whose reply is added later. Then the type dropdown is reset to "全部" and
    /// the product dropdown starts driving it.
    /// </summary>
    void InitProductList()
    {
        mProductTypeDic.Clear();
        foreach (ProductDTO item in mProductList)
        {
            // Copied into a local so the callback checks the dictionary key for this product, not
            // for whatever item the loop has reached.
            string id = item.productId;
            //判断item返回数据是否有专线类型data（添加arExpertProductTypeList）
            if (item.arExpertProductTypeList.Count > 0)//包含信息，直接添加
            {
                mProductTypeDic.Add(item.productId, item.arExpertProductTypeList);
            }
            else//不包含信息，用SYServerManager.Ins.ProdTypeOfExpertise请求。
            {

                //每个产品的专线类型
                SYServerManager.Ins.ProdTypeOfExpertise(item.productId, (res) =>
               {
                   if (res.result == 1 && res.data != null)
                   {
                       // Replies can arrive after the key was already added, and Dictionary.Add
                       // throws on a duplicate key, so the key is checked first.
                       if (!mProductTypeDic.ContainsKey(id))
                       {
                           mProductTypeDic.Add(item.productId, res.data);
                           // When the first fetched list arrives into an empty dictionary, the
                           // type dropdown is reset to "全部".
                           if (mProductTypeDic.Count == 1)
                           {
                               InitProduceTypeUI(0);
                           }
                       }
                   }
               });
            }
        }

        InitProduceTypeUI(0);
        //改变专业选项回调
        mExpertRetrieveUI.Find("Condition/Product/Dropdown").GetComponent<Dropdown>().onValueChanged.AddListener(value =>
        {
            InitProduceTypeUI(value);
        });
    }
    void InitAreasUI()
    {
        Dropdown dropdown = mExpertRetrieveUI.Find("Condition/Areas/Dropdown").GetComponent<Dropdown>();
        dropdown.options.Clear();
        // Index 0 is always "全部", so area i in mAreasList sits at dropdown index i + 1;
        // GetChoiceBill relies on this offset.
        dropdown.options.Add(new Dropdown.OptionData("全部"));
        foreach (var areaData in mAreasList)
        {
            dropdown.options.Add(new Dropdown.OptionData(areaData.areasName));
        }
        dropdown.RefreshShownValue();
    }
    void InitProduceUI()
    {
        Dropdown dropdown = mExpertRetrieveUI.Find("Condition/Product/Dropdown").GetComponent<Dropdown>();
        dropdown.options.Clear();
        // Same layout as the areas dropdown: product i is at index i + 1.
        dropdown.options.Add(new Dropdown.OptionData("全部"));
        foreach (var produceData in mProductList)
        {
            dropdown.options.Add(new Dropdown.OptionData(produceData.productName));
        }
        dropdown.RefreshShownValue();
    }

    void InitProduceTypeUI(int id)
    {
        // "全部" (index 0), or a product whose types have not been loaded yet, leaves only "全部" in
        // the type dropdown.
        if (id == 0 || !mProductTypeDic.ContainsKey(mProductList[id - 1].productId))
        {
            Dropdown dropdown = mExpertRetrieveUI.Find("Condition/ProductType/Dropdown").GetComponent<Dropdown>();
            dropdown.options.Clear();
            //产品类型
            dropdown.options.Add(new Dropdown.OptionData("全部"));
            dropdown.value = 0;
            dropdown.RefreshShownValue();
            return;
        }
        // Dropdown index 0 is "全部", so the index is shifted down by one; the entry of
        // mProductTypeDic is then matched by the product id at that index in mProductList, so
        // value 1 selects the first product's types.
        id--;
        int i = 0;
        // Scans the dictionary for the entry whose key is the chosen product's id and rebuilds the
        // dropdown from it, again with "全部" at index 0.
        foreach (var item in mProductTypeDic)
        {
            if (item.Key == mProductList[id].productId)
            {
                Dropdown dropdown = mExpertRetrieveUI.Find("Condition/ProductType/Dropdown").GetComponent<Dropdown>();
                dropdown.options.Clear();
                //产品类型
                dropdown.options.Add(new Dropdown.OptionData("全部"));
                foreach (var proData in item.Value)
                {
                    dropdown.options.Add(new Dropdown.OptionData(proData.productTypeName));
                }
                dropdown.value = 0;
                dropdown.RefreshShownValue();
            }
            i++;
        }
    }

    /// <summary>
    /// Fetches orders for the current Evi flag and type, rebuilds the rows, and shows the NoBody
    /// placeholder when the returned list is empty.
    /// </summary>
    public void InitOrderList()
    {
        SYServerManager.Ins.GetOrder(mOrderIsEvi, mOrderType, (res) =>
        {
            mOrderList = res.data;
            InitOrderListUI();
            transform.Find("OrderRoot/NoBody").gameObject.SetActive(mOrderList.Count == 0);
        });
    }
    void InitOrderListUI()
    {
        var group = transform.Find("OrderRoot").GetComponentInChildren<GroupSize>();
        // Rows come from the GroupSize after its children are hidden, so each fill shows only the
        // current mOrderList.
        group.HideAllChild();
        var reBtn = transform.Find("OrderRoot/Return").GetComponent<Button>();
        foreach (var item in mOrderList)
        {
            var obj = group.AddChildByOrder();
            obj.SetActive(true);
            obj.transform.Find("DataRoot/realNameCaller/Text").GetComponent<Text>().text = item.realNameCaller;
            obj.transform.Find("DataRoot/srvNo/Text").GetComponent<Text>().text = item.srvNo;
            obj.transform.Find("DataRoot/processType/Text").GetComponent<Text>().text = item.processType;
            obj.transform.Find("DataRoot/createTime/Text").GetComponent<Text>().text = item.createTime.ToString();
            obj.transform.Find("DataRoot/requestTime/Text").GetComponent<Text>().text = item.requestTime.ToString();
            obj.transform.Find("DataRoot/processTypeDesc/Text").GetComponent<Text>().text = item.processTypeDesc;
            var btn = obj.transform.Find("AddOrder").GetComponent<Button>();
            // Listeners are cleared before adding, in case the row object already carries handlers
            // from an earlier fill.
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(() =>
            {
                mCurrOrder = item;
                InitCurrOrderUI();
                // After choosing an order, the Return button's own click handlers run, as if the
                // user had pressed it.
                reBtn.onClick.Invoke();
            });
            var btn1 = obj.transform.Find("UpLoad").GetComponent<Button>();
            // The upload button is hidden on every row when the list is built.
            btn1.gameObject.SetActive(false);
            btn1.onClick.RemoveAllListeners();
            btn1.onClick.AddListener(() =>
             {
                 mLocalVideoPath = "";
             StartCoroutine(UpLoadVideoByJalvoria(obj, btn1, item));
         });
        }
    }
    /// <summary>
    /// Waits for a local video path, uploads it through SYVideoUpload while showing progress in the
    /// row, then stores the returned address on the order with SetVoidPath. fanPath uses "0" to
    /// mean still pending, and null or "" to mean the upload failed.
    /// </summary>
    IEnumerator UpLoadVideoByJalvoria(GameObject obj, Button btn1, OrderDTO item)
    {
        btn1.gameObject.SetActive(false);

        //选择好本地视频
        string videoPath = "";
        SYServerManager.Ins.GetLocalVideo((path) =>
        {
            videoPath = path;
        });
        // WaitUntil is checked each frame, so the coroutine resumes once the callback has set a
        // non-empty path.
        yield return new WaitUntil(() => { return videoPath != ""; });

        string fanPath = "0";
        var tInfo = obj.transform.Find("DataRoot/Video/Text").GetComponent<Text>();
        tInfo.text = "上传中...";
        mVideoUpload.UploadMp4File(videoPath, (curr,all)=> {
            // For example, curr 512 of all 2048 gives 512 / 2048.0 × 100 = 25, shown as
            // "上传进度：25%".
            int percent = (int)(curr / (float)all * 100);
            tInfo.text = "上传进度："+percent+ "%";
        }, (res,mess) =>
        {   
            if (res == true)//上传视频成功，更新订单信息
            {
        
            tInfo.text = "上传成功,正在更新订单信息...";
                // The success message becomes the video address later written to the order.
                fanPath = mess;
            }
            else//上传视频失败
            {
        
            fanPath = "";
                tInfo.text = "上传失败";
                btn1.gameObject.SetActive(true);
                UIManagerOld.Ins.ShowTips("视频上传失败:"+ mess, 3);
            }
            Debug.Log("长传结果："+res+";"+mess);
        });
        // Blocks until the finish callback has replaced the "0" sentinel with either an address or
        // "".
        yield return new WaitUntil(() => { return fanPath != "0"; });
        if (fanPath == null || fanPath == "")//视频上传地址为空
        {
            yield break;//不走订单更新接口
        }
        else
        {
            //更新订单信息接口
            yield return null;
            SYServerManager.Ins.SetVoidPath(item.srvNo, fanPath, new System.Action<RequestData<bool>>((RequestData<bool> result) =>
            {
                //判断返回视频上传结果
                if (result.result == 1&& result.data)
                {
                    btn1.gameObject.SetActive(false);
                    tInfo.text = fanPath;
                }
                else
                {
                    // A failed order update shows the upload button again so the user can retry.
                    btn1.gameObject.SetActive(true);
                    tInfo.text = "订单更新失败";
                }
            }));
        }
    }
    /// <summary>
    /// Same flow as the upload above, but it first waits for GetCosInfo to finish for the order. It
    /// then uploads under a name built from srvNo and a timestamp, and treats the returned path as
    /// the address.
    /// </summary>
    IEnumerator UpLoadVideoByCos(GameObject obj, Button btn1, OrderDTO item)
    {
        btn1.gameObject.SetActive(false);

        //选择好本地视频
        string videoPath = "";
        SYServerManager.Ins.GetLocalVideo((path) =>
        {
            videoPath = path;
        });
        yield return new WaitUntil(() => { return videoPath != ""; });

        //尝试获取cos平台tempkey
        bool finishCosinfo = false;
        SYServerManager.Ins.GetCosInfo(item.srvNo, () => { finishCosinfo = true; });
        yield return new WaitUntil(()=> {
            return finishCosinfo;
        });

       string fanPath = "0";
        //最终文件名
        string fileName = item.srvNo+"_" + SYServerManager.Ins.GetTimeStamp() + ".mp4"; // 上传到 cos 上的文件名

        SYServerManager.Ins.UpLoadVideoByCos(fileName, videoPath,(fPath)=> { 
            fanPath = fPath;   
        });

        //开始上传
        obj.transform.Find("DataRoot/Video/Text").GetComponent<Text>().text = "上传中...";

        // The UpLoadVideoByCos callback sets fanPath; until it does, the value stays "0".
        yield return new WaitUntil(()=>{
            return fanPath != "0";
        });
        //上传失败
        if (fanPath == null || fanPath == "") {
            obj.transform.Find("DataRoot/Video/Text").GetComponent<Text>().text = "上传失败";
            btn1.gameObject.SetActive(true);
            yield break;
        }
        yield return null;

        obj.transform.Find("DataRoot/Video/Text").GetComponent<Text>().text = "更新订单信息...";
        //更新订单信息接口
        SYServerManager.Ins.SetVoidPath(item.srvNo, fanPath, new System.Action<RequestData<bool>>((RequestData<bool> result) =>
        {
            //判断返回视频上传结果
            if (result.result == 1 && result.data)
            {
                btn1.gameObject.SetActive(false);
                obj.transform.Find("DataRoot/Video/Text").GetComponent<Text>().text = fanPath;
            }
            else
            {
                btn1.gameObject.SetActive(true);
                obj.transform.Find("DataRoot/Video/Text").GetComponent<Text>().text = "订单更新失败";
            }
        }));

    }

    void InitCurrOrderUI()
    {
        var orderUI = transform.Find("MainUIRoot/OrderInfo/Black");
        orderUI.Find("TYPE/Text").GetComponent<Text>().text = mCurrOrder.processTypeDesc;
        orderUI.Find("ID/Text").GetComponent<Text>().text = mCurrOrder.srvNo;
    }

    /// <summary>
    /// The dropdowns are read before LoadScene, so intro and bill reflect the selection at click
    /// time. mCurrOrder starts as a new OrderDTO, so without a chosen order its fields are whatever
    /// a new OrderDTO holds.
    /// </summary>
    void FinishChoice()
    {
         string intro = GetAreasUI();
        string[] bill = GetChoiceBill();
        SYLoadManager.Ins.LoadScene(MyScene.UserListScene,()=> {
            if (mCurrOrder != null)
            {
                SYPubRoomManager.Ins.InitOrderUI(mCurrOrder.srvNo, mCurrOrder.processTypeDesc, intro, bill);
                SYPubRoomManager.Ins.InitExpertAreasInfo(mAreasList,mProductList,mProductTypeDic);
            }
        });
    }

    string GetAreasUI()
    {
        Dropdown areaDropdown = mExpertRetrieveUI.Find("Condition/Areas/Dropdown").GetComponent<Dropdown>();
        Dropdown productDropdown = mExpertRetrieveUI.Find("Condition/Product/Dropdown").GetComponent<Dropdown>();
        Dropdown productTypeDropdown = mExpertRetrieveUI.Find("Condition/ProductType/Dropdown").GetComponent<Dropdown>();
        // Joins the visible texts as "area/product/type", for example "全部/全部/全部" when nothing is
        // filtered.
        return areaDropdown.options[areaDropdown.value].text + "/" + productDropdown.options[productDropdown.value].text + "/" + productTypeDropdown.options[productTypeDropdown.value].text;
    }

    /// <summary>
    /// Turns the three dropdown indexes into ids, using "" for "全部". Each index is shifted down by
    /// one because index 0 is "全部". For example, area value 2 gives mAreasList[1].areasId.
    /// </summary>
    string[] GetChoiceBill()
    {
        string[] ids = new string[3];
        Dropdown areaDropdown = mExpertRetrieveUI.Find("Condition/Areas/Dropdown").GetComponent<Dropdown>();
        Dropdown productDropdown = mExpertRetrieveUI.Find("Condition/Product/Dropdown").GetComponent<Dropdown>();
        Dropdown productTypeDropdown = mExpertRetrieveUI.Find("Condition/ProductType/Dropdown").GetComponent<Dropdown>();
        if (areaDropdown.value == 0)
        {
            ids[0] = "";
        }
        else
        {
            ids[0] = mAreasList[areaDropdown.value - 1].areasId;
        }

        if (productDropdown.value == 0)
        {
            ids[1] = "";
        }
        else
        {
            ids[1] = mProductList[productDropdown.value - 1].productId;
        }

        if (productTypeDropdown.value == 0)
        {
            ids[2] = "";
        }
        else
        {
            // The type dropdown was filled from the chosen product's entry, so its index minus one
            // points into mProductTypeDic[ids[1]].
            ids[2] = mProductTypeDic[ids[1]][productTypeDropdown.value - 1].productTypeId;
        }

        return ids;
    }
   
    /// <summary>
    /// Only logs the selected option index.
    /// </summary>
    public void ShowDropValue(int Value)
    {
        Debug.Log("选项ID:" + Value);
    }
}
