/*
 * Builds the click behaviour of a drawing toolbar canvas. In Awake it decides landscape or
 * portrait from the screen size and moves the top bar to fit. In Start it walks the top bar and
 * right column under ToolsRoot, wires the slide-in and slide-out tweens of each submenu, and maps
 * button label texts to buttons. That label map then decides which drawing tool, colour, size,
 * file or undo call on the shared Global.Ins scripts each button triggers. Top-bar submenus close
 * through one pending action, mUIDalyEvent, which runs and clears when another top item is chosen.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 远程工具管理器
/// </summary>
public class RemoteToolsManager : MonoBehaviour
{
    /// <summary>
    /// Stays VERTICAL until AdjustScreen sets it in Awake; SwitchGroup reads it in Start to pick
    /// offsets and visibility rules.
    /// </summary>
    private SCREENTYPE mScreenType = SCREENTYPE.VERTICAL;     //屏幕类型
    /// <summary>
    /// Holds the raw screen size until AdjustScreen replaces it in landscape with the size scaled
    /// into reference units.
    /// </summary>
    private Vector2 mScreen = new Vector2(Screen.width, Screen.height);   //屏幕分辨率
    /// <summary>
    /// Reference width divided by screen width, set only in landscape and left at 1 in portrait;
    /// for example 2500 / 1920 gives about 1.302. AdjustDaly divides by it to undo the scaling.
    /// </summary>
    private float mScreenratio = 1;//屏幕比例
    /// <summary>
    /// Keyed by label text across both bars; only the first button with a given label is kept, so a
    /// later duplicate gets no tool action.
    /// </summary>
    [HideInInspector] public Dictionary<string, Button> mToolsBtnDic = new Dictionary<string, Button>();    //工具按钮集合
    /// <summary>
    /// Maps each submenu child button to its 1-based index; entries are added with Add, so
    /// registering the same button twice would throw.
    /// </summary>
    [HideInInspector] public Dictionary<Button, int> mToolSonBtnDic = new Dictionary<Button, int>();    //工具子按钮事件集合
    /// <summary>
    /// Filled in child order and cleared before each refill, so index i matches colour id i.
    /// </summary>
    [HideInInspector] public List<GameObject> mColorBtnList = new List<GameObject>();  //颜色按钮集合
    [HideInInspector] public List<GameObject> mSizeBtnList = new List<GameObject>();  //粗细按钮集合
    /// <summary>
    /// Set only when a button labelled "撤回" exists; otherwise it stays null.
    /// </summary>
    [HideInInspector] public GameObject mRevokeBtn;  //撤回按钮
    [HideInInspector] public GameObject mClearBtn;  //清空按钮

    /// <summary>
    /// At most one pending collapse for the top-bar submenu that is currently open; running it
    /// slides that submenu shut and deactivates it.
    /// </summary>
    private Action mUIDalyEvent=null;     //自动收回ui事件
    /// <summary>
    /// The button whose submenu mUIDalyEvent would close; SwitchGroup compares it so a button does
    /// not first run its own pending collapse.
    /// </summary>
    private GameObject mAutoCoeBtn;       //当前自动收回的按钮

    private enum SCREENTYPE
    {
        HORIZONTAL = 0,
        VERTICAL = 1,
    }

    #region 生命周期
    private void Awake()
    {
        // Runs before Start so mScreenType is final when SwitchGroup computes offsets.
        AdjustScreen();
    }
    private void Start()
    {
        InitToolSBtnEvent();
    }
    #endregion

    #region 按键事件
    /// <summary>
    /// 初始化工具栏按键事件
    /// </summary>
    private void InitToolSBtnEvent()
    {
        //顶部菜单栏
        GameObject topRoot = transform.Find("ToolsRoot/TopRoot/Mask/Tools").gameObject;
        // OpenBtn toggles the whole top strip and is passed as the root button for each child
        // submenu, so clicking it also retracts them.
        GameObject topBtn = transform.Find("ToolsRoot/TopRoot/Mask/OpenBtn").gameObject;
        GameObject rightTools = transform.Find("ToolsRoot/RightRoot").gameObject;

        // Marker moved under the chosen top item; it starts hidden and is hidden again whenever
        // OpenBtn is clicked.
        GameObject mChoiceSign = transform.Find("ToolsRoot/TopRoot/Mask/ChoiceSign").gameObject;
        mChoiceSign.SetActive(false);

        // No root button is passed here, so this toggle never touches mUIDalyEvent.
        SwitchGroup(topBtn, topRoot);
        //隐藏箭头反转
        Transform img = topBtn.transform.Find("Image");
        // Mirroring the arrow on x at each click keeps its direction in step with the open or
        // closed state.
        topBtn.GetComponent<Button>().onClick.AddListener(() => {
            img.localScale = new Vector3(-img.localScale.x, img.localScale.y, img.localScale.z);
        });
       
        topBtn.GetComponent<Button>().onClick.AddListener(() => {
            mChoiceSign.SetActive(false);
        });
        //隐藏顶部菜单子按键
        for (int i = 0; i < topRoot.transform.childCount; i++)
        {
            // A child with both Btn and Tools holds a submenu; a child with only Text is itself a
            // plain button.
            if (topRoot.transform.GetChild(i).Find("Tools") && topRoot.transform.GetChild(i).Find("Btn"))
            {

                GameObject btn = topRoot.transform.GetChild(i).Find("Btn").gameObject;

                GameObject tools = topRoot.transform.GetChild(i).Find("Tools").gameObject;
                 
                SwitchGroup(btn, tools, topBtn);

                //添加快捷事件
                string BtnTex = topRoot.transform.GetChild(i).Find("Btn/Text").GetComponent<Text>().text;
                // A duplicate label skips the marker listener, but SwitchGroup above has already
                // wired its slide.
                if (!mToolsBtnDic.ContainsKey(BtnTex))
                {
                    mToolsBtnDic.Add(BtnTex, btn.GetComponent<Button>());


                    //设置标记颜色切换位置
                    btn.GetComponent<Button>().onClick.AddListener(() => {
                        mChoiceSign.SetActive(true);
                        // Only the marker's x follows the clicked button; y and z stay put.
                        mChoiceSign.transform.position = new Vector3(btn.transform.position.x, mChoiceSign.transform.position.y, mChoiceSign.transform.position.z);
                    });
                }

            }
            else if (topRoot.transform.GetChild(i).Find("Text"))
            {
                string BtnTex = topRoot.transform.GetChild(i).Find("Text").GetComponent<Text>().text;
                if (!mToolsBtnDic.ContainsKey(BtnTex))
                {
                    Button btn = topRoot.transform.GetChild(i).GetComponent<Button>();
                    mToolsBtnDic.Add(BtnTex, btn);
                    //设置标记颜色切换位置
                    btn.onClick.AddListener(() =>
                    {
                        mChoiceSign.SetActive(true);
                        mChoiceSign.transform.position = new Vector3(btn.transform.position.x, mChoiceSign.transform.position.y, mChoiceSign.transform.position.z);

                        // Plain items do not pass through SwitchGroup, so they close any open
                        // submenu here themselves.
                        if (mUIDalyEvent!=null)
                        {
                            mUIDalyEvent();
                            mUIDalyEvent = null;
                        }
                    });
                }
            }

        }
        //右菜单栏子按键
        for (int i = 0; i < rightTools.transform.childCount; i++)
        {
            GameObject child = rightTools.transform.GetChild(i).gameObject;
            
            //添加快捷事件
            if (null != child.transform.Find("Text"))
            {
                string BtnTex = child.transform.Find("Text").GetComponent<Text>().text;
                if (!mToolsBtnDic.ContainsKey(BtnTex))
                {
                    // Right-column labels share the map with the top bar, so a right label equal
                    // to a top label is ignored.
                    mToolsBtnDic.Add(BtnTex, child.GetComponent<Button>());
                }
            }
            //事件
            if ( null != child.transform.Find("GroupMask/Group"))
            {
                GameObject Group = child.transform.Find("GroupMask/Group").gameObject;
            

                // Starts the group shifted by minus its mask's local x, its hidden spot, while
                // local x 0 is the shown spot; for example, a mask at x 150 puts the group at
                // -150.
                Group.transform.localPosition = new Vector3(-Group.transform.parent.localPosition.x, Group.transform.localPosition.y, Group.transform.localPosition.z);
                Debug.Log("AddListener");
                child.GetComponent<Button>().onClick.AddListener(() => {
                    // Toggles between 0 and the hidden offset; any x other than exactly 0, even
                    // mid-tween, slides it to 0.
                    float endPos = Group.transform.localPosition.x == 0 ? -Group.transform.parent.localPosition.x : 0;
                   Group.transform.DOLocalMoveX(endPos, 0.3f);

                    //确认是隐藏不选中子菜单
                    for (int j = 0; j <rightTools.transform.childCount; j++)
                    {
                        GameObject child_1 = rightTools.transform.GetChild(j).gameObject;
                        // Other groups are told apart by name, so two children that share a name
                        // do not retract each other.
                        if (null !=child_1.transform.Find("GroupMask/Group") &&child_1.name!=child.name)
                        {
                            GameObject Group_1 = child_1.transform.Find("GroupMask/Group").gameObject;
                            // Every other group is pulled back faster, in 0.1 s, so only one
                            // right-side group stays out.
                            Group_1.transform.DOLocalMoveX(-Group_1.transform.parent.localPosition.x, 0.1f);
                        }
                    }


                });
            }

        }
        //菜单栏赋值
        foreach (var item in mToolsBtnDic)
        {
            // Only these exact labels get an action; a label missing from the hierarchy leaves its
            // action unwired without error.
            switch (item.Key)
            {
                case "画笔":
                    item.Value.onClick.AddListener(() => {
                        Global.Ins.DrawTouSrc.SetCurrentTool((int)CDrawLineForTouch.CURRENTTOOL.BRUSH);
                    });
                    break;
                case "箭头":
                    item.Value.onClick.AddListener(() => {
                        Global.Ins.DrawTouSrc.SetCurrentTool((int)CDrawLineForTouch.CURRENTTOOL.SIGN);
                    });
                    break;
                case "顺序":
                    item.Value.onClick.AddListener(() => {
                        Global.Ins.DrawTouSrc.SetCurrentTool((int)CDrawLineForTouch.CURRENTTOOL.NUMBER);
                    });
                    // These submenu items must be top-bar holders, because their Tools group is
                    // looked up beside the button under its parent.
                    InitSonBtnEvent(item.Value.transform.parent.Find("Tools"));
                    break;
                case "对错":
                    item.Value.onClick.AddListener(() => {
						Global.Ins.DrawTouSrc.SetCurrentTool((int)CDrawLineForTouch.CURRENTTOOL.RORW);
                    });
                    InitSonBtnEvent(item.Value.transform.parent.Find("Tools"));
                    break;
                case "旋转":
                    item.Value.onClick.AddListener(() => {
                        Global.Ins.DrawTouSrc.SetCurrentTool((int)CDrawLineForTouch.CURRENTTOOL.ROTATE);
                    });
                    InitSonBtnEvent(item.Value.transform.parent.Find("Tools"));
                    break;
                case "文件":
                    AddFileBtnEvent(item.Value.transform.parent.Find("Tools"));
                    break;
                case "模型":
                    item.Value.onClick.AddListener(() => {
                        // The click does nothing while mDrawInScreen is true.
                        if (Global.Ins.DrawTouSrc.mDrawInScreen)
                        {
                            return;
                        }
                        Global.Ins.DrawTouSrc.SetCurrentTool((int)CDrawLineForTouch.CURRENTTOOL.MODEL);
                        Global.Ins.FileTranMSrc.OpenModPanle();
                    });
                    break;
                case "静态标注":
                    item.Value.onClick.AddListener(() => {
                        Global.Ins.ShortMSrc.ShotsBtnOnClick();
                    });
                    break;
                case "颜色":
                    // "颜色" and "粗细" look for GroupMask/Group under the button itself, so they must
                    // be right-column children.
                    AddColorBtnEvent(item.Value.transform.Find("GroupMask/Group"));
                    break;
                case "粗细":
                    AddSizeBtnEvent(item.Value.transform.Find("GroupMask/Group"));
                    break;
                case "撤回":
                    item.Value.onClick.AddListener(() => {
                        // Passes 1 for "撤回" and 0 for "清空"; the button object is kept in a public
                        // field for other scripts.
                        Global.Ins.DrawTouSrc.Revoke(1);
                    });
                    mRevokeBtn = item.Value.gameObject;
                    break;
                case "清空":
                    item.Value.onClick.AddListener(() => {
                        Global.Ins.DrawTouSrc.Revoke(0);
                    });
                    mClearBtn= item.Value.gameObject;
                    break;
            }

            
        }

        //移除特殊事件按会快捷方式
        Global.Ins.RemoteSrc.AddBtnRemoteEvent();
        //根据用户身份分配菜单权限
        CheckMenuByUser(mToolsBtnDic);
    }


    /// <summary>
    /// 根据用户身份分配菜单权限
    /// </summary>
    /// <param name="_butDic"></param>
    private void CheckMenuByUser(Dictionary<string, Button> _butDic)
    {
        Debug.Log("根据用户身份分配菜单权限");

        foreach (var item in _butDic)
        {
            //关闭跟用户身份不匹配的功能按钮
            if (item.Key =="模型" ||item.Key=="静态标注" )
            {
                // Only UserType 0 loses the "模型" and "静态标注" buttons; any other value keeps them.
                if (UserLoad.UserType == 0)
                {
                    item.Value.gameObject.SetActive(false);
                    Debug.Log("关闭按钮：" + item.Value.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// 初始化顺序子按键事件
    /// </summary>
    /// <param name="_group"></param>
    private void InitSonBtnEvent(Transform _group)
    {
        for (int i = 0; i < _group.childCount; i++)
        {
            Button btn= _group.GetChild(i).GetComponent<Button>();
            // A child without a Button gets one, so every child is clickable.
            if (btn == null) btn = _group.GetChild(i).gameObject.AddComponent<Button>();
            // Clearing first leaves this listener as the only one on the child.
            btn.onClick.RemoveAllListeners();
            // Copied into a per-iteration local so each closure keeps its own 1-based number; the
            // first child sends 1.
            int index = i + 1;
            mToolSonBtnDic.Add(btn,index);

            btn.onClick.AddListener(() => {
                Global.Ins.DrawTouSrc.SetSonBtnId(index);
                // Invoking the holder's Btn runs its listeners again: SwitchGroup slides the
                // submenu shut and the tool and marker listeners reapply.
                _group.transform.parent.Find("Btn").GetComponent<Button>().onClick.Invoke();

                // Cleared after that invoke because the submenu is already closing.
                mUIDalyEvent = null;
            });


        
        }
    }
    /// <summary>
    /// 初始化绘图颜色
    /// </summary>
    /// <param name="_colorGroup"></param>
    private void InitToolsColorList(Transform _colorGroup)
    {
        List<Color> colorList = new List<Color>();
        for (int i = 0; i < _colorGroup.childCount; i++)
        {
            // The list index equals the child index, which AddColorBtnEvent uses as the colour id.
            Image img = _colorGroup.GetChild(i).Find("Color").GetComponent<Image>() ?? _colorGroup.GetChild(i).gameObject.AddComponent<Image>();
            colorList.Add(img.color);
            Debug.Log("添加颜色：" + img.color);
        }
        // Both drawing scripts receive the same list in the same order.
        Global.Ins.DrawTouSrc.SetColorList(colorList);
        Global.Ins.DrawMessSrc.SetColorList(colorList);
    }


    /// <summary>
    /// 初始化颜色按键事件
    /// </summary>
    /// <param name="_group"></param>
    private void AddColorBtnEvent(Transform _group)
    {
        // Colours are collected before the buttons are wired.
        InitToolsColorList(_group);

        mColorBtnList.Clear();
        // Three parents up from the group is the right column itself; its world x is sampled once
        // here and reused by every click.
        float endPosX = _group.transform.parent.parent.parent.position.x;
     
        for (int i = 0; i < _group.childCount; i++)
        {
            Button btn = _group.GetChild(i).GetComponent<Button>();
            if (btn == null) btn = _group.GetChild(i).gameObject.AddComponent<Button>();
            btn.onClick.RemoveAllListeners();
            // Colour ids are 0-based, matching the list order, while size ids below start at 1.
            int colorId = i;
            Debug.Log("添加按钮"+btn.name+"点击事件");
            btn.onClick.AddListener(() => {
                Global.Ins.DrawTouSrc.m_CurrentColorId = colorId;
                _group.DOMoveX(endPosX, 0.3f);
                
                Debug.Log("设置当前颜色ID为："+ colorId);
            });
            mColorBtnList.Add(btn.gameObject);
        }
    }

    /// <summary>
    /// 初始化粗细按键事件
    /// </summary>
    /// <param name="_group"></param>
    private void AddSizeBtnEvent(Transform _group)
    {
        mSizeBtnList.Clear();
        float endPosX = _group.transform.parent.parent.parent.position.x;
      
        for (int i = 0; i < _group.childCount; i++)
        {
            Button btn = _group.GetChild(i).GetComponent<Button>();
            if (btn == null) btn = _group.GetChild(i).gameObject.AddComponent<Button>();
            btn.onClick.RemoveAllListeners();
            // 1-based: the first child sets size 1.
            int SizeId = i + 1;
            Debug.Log("添加按钮" + btn.name + "点击事件");
            btn.onClick.AddListener(() => {

                Global.Ins.DrawTouSrc.m_cxSize = SizeId;
                _group.DOMoveX(endPosX, 0.3f);
               
                Debug.Log("设置当前颜色ID为：" + SizeId);
            });
            mSizeBtnList.Add(btn.gameObject);
        }
    }

    /// <summary>
    /// 初始化文件按键事件
    /// </summary>
    /// <param name="_group"></param>
    private void AddFileBtnEvent(Transform _group)
    {
        Debug.Log("添加文件按钮事件");
        for (int i = 0; i < _group.childCount; i++)
        {
            // Children without a Button are skipped here, unlike the colour and size groups, which
            // add one.
            if (null != _group.GetChild(i).GetComponent<Button>())
            {
                Button btn = _group.GetChild(i).GetComponent<Button>();
                if (null != btn.transform.Find("Text"))
                {
                    // Only "本地" and "云端" get listeners, added without removing existing ones.
                    switch (btn.transform.Find("Text").GetComponent<Text>().text)
                    {
                        case "本地":
                            Debug.Log("本地按钮事件");
                            btn.onClick.AddListener(() => {
                                Debug.Log("点击本地按钮");
                                // After the call, invoking the holder's Btn toggles the file
                                // submenu shut through SwitchGroup.
                                Global.Ins.FileTranMSrc.TakeFile();

                                //关闭文件事件
                                _group.transform.parent.Find("Btn").GetComponent<Button>().onClick.Invoke();
                            });
                            break;
                        case "云端":
                            Debug.Log("云端按钮事件");
                            btn.onClick.AddListener(() => {
                                Debug.Log("点击云端按钮");
                                //打开接收图片列表
                                Global.Ins.FileTranMSrc.OpenRecFile();

                                //关闭文件事件
                                _group.transform.parent.Find("Btn").GetComponent<Button>().onClick.Invoke();
                            });
                            break;
                    }

                }
            }
          
        }
    }

    #endregion


    #region UI规则


    //切换组
    private void SwitchGroup(GameObject _btn, GameObject _group, GameObject _rootBtn = null)
    {
        // Nothing is wired unless the button has a Button and the group has a GridLayoutGroup.
        if (null != _btn.GetComponent<Button>() && null != _group.GetComponent<GridLayoutGroup>())
        {
            // The sign of dir decides which way the group is pushed out. Sign times Ceil of the
            // absolute normalized component gives 1 or -1. For example, a cell of 100 and 4 children
            // give a shift of 400.
            Vector3 dir = _btn.transform.position - _group.transform.position;
            GridLayoutGroup gridLayoutGroup = _group.GetComponent<GridLayoutGroup>();
            // The parent's height adds an extra vertical offset in landscape only; in portrait it
            // is zeroed.
            Vector2 btnSize = _group.transform.parent.GetComponent<RectTransform>().sizeDelta;

            if (mScreenType == SCREENTYPE.VERTICAL)
            {
                btnSize = Vector2.zero;
            }

            // endPos1 is the position laid out in the scene; endPos2 is shifted by the cell size
            // times the child count.
            Vector3 endPos1 = _group.transform.localPosition;
            Vector3 endPos2 = Vector3.zero;
            if (gridLayoutGroup.startAxis == GridLayoutGroup.Axis.Vertical)
            {
                // With a vertical start axis the group slides along x and is placed at endPos2 at
                // once.
                endPos2 = _group.transform.localPosition + new Vector3(gridLayoutGroup.cellSize.x * _group.transform.childCount * Mathf.Sign(dir.normalized.x) * Mathf.Ceil(Mathf.Abs(dir.normalized.x)), 0, 0);
                _group.transform.localPosition = endPos2;
            }
            else
            {
                // For example, a cell height of 80, 3 children, an upward direction, a zero button
                // height and top padding 10 give 80*3+0+10 = 250.
                endPos2 = _group.transform.localPosition + new Vector3(0, gridLayoutGroup.cellSize.y * _group.transform.childCount * Mathf.Sign(dir.normalized.y) * Mathf.Ceil(Mathf.Abs(dir.normalized.y)) + btnSize.y + gridLayoutGroup.padding.top, 0);
                // In landscape the group stays at endPos1, which is why visibility is inverted
                // below for child submenus.
                if (mScreenType == SCREENTYPE.VERTICAL)//如果是垂直屏幕临时移动一次
                {
                    _group.transform.localPosition = endPos2;
                }
            }
            _btn.GetComponent<Button>().onClick.AddListener(() =>
            {
                // Any position other than exactly endPos1, including mid-tween, sends the group
                // back to endPos1.
                Vector3 endPos = _group.transform.localPosition == endPos1 ? endPos2 : endPos1;

                bool isVisible = _group.transform.localPosition == endPos1;//是否可视
                
                if (mScreenType == SCREENTYPE.HORIZONTAL && _rootBtn != null)//如果是横屏列表正好相反
                {
                    isVisible = !isVisible;
                }
                // The group is activated before it slides in and deactivated only after a closing
                // tween completes.
                if (!isVisible)
                {
                    _group.SetActive(true);
                }
                _group.transform.DOLocalMove(endPos, 0.3f).OnComplete(() => {
                    if (isVisible)
                    {
                        _group.SetActive(false);
                    }
                });
                if (_rootBtn != null)
                {
                    //自己移动结束时
                    if (endPos == endPos1 == (mScreenType != SCREENTYPE.HORIZONTAL))
                    {
                        // Another submenu's pending collapse runs first, so one top submenu is
                        // open at a time.
                        if (mUIDalyEvent!=null && mAutoCoeBtn!=_btn)
                        {
                            mUIDalyEvent();
                            mUIDalyEvent = null;
                        }
                        mAutoCoeBtn = _btn;

                        // Stores how to close this submenu; it is run by the next top item chosen
                        // or discarded by a root click.
                        mUIDalyEvent = () =>{
                            endPos = mScreenType == SCREENTYPE.HORIZONTAL ? endPos1 : endPos2;
                            _group.transform.DOLocalMove(endPos, 0.1f).OnComplete(() => {
                                _group.SetActive(false);
                            });
                        };
                    }
                    else //自己回退结束
                    {
                        // Closing itself leaves nothing pending.
                        mUIDalyEvent = null;
                    }
                }

            });

            if (_rootBtn != null && null != _rootBtn.GetComponent<Button>())
            {
                Button rootBtn = _rootBtn.GetComponent<Button>();
                // The closed spot, endPos1 in landscape and endPos2 in portrait, is fixed at setup
                // for the root button's collapse.
                Vector3 endPos = mScreenType == SCREENTYPE.HORIZONTAL ? endPos1 : endPos2;
                rootBtn.onClick.AddListener(() => {
                    //父类点击时子类回退
                    _group.transform.DOLocalMove(endPos, 0.1f).OnComplete(() => {
                        _group.SetActive(false);
                    });
                    mUIDalyEvent = null;
                });
            }
        }
    }
    //分辨横竖屏
    private void AdjustScreen()
    {
        //调整显示比例
        float refWidth = (Screen.width > Screen.height) ? 2500f : 1080f;
        // Width equal to height counts as portrait, with reference 1080.
        mScreenType = (Screen.width > Screen.height) ? SCREENTYPE.HORIZONTAL : SCREENTYPE.VERTICAL;
        // Both axes get the same reference value.
        transform.GetComponent<CanvasScaler>().referenceResolution = new Vector2(refWidth, refWidth);
        if (mScreenType == SCREENTYPE.HORIZONTAL)
        {
            mScreenratio = transform.GetComponent<CanvasScaler>().referenceResolution.x / Screen.width;
            mScreen = new Vector2(Screen.width * mScreenratio, Screen.height * mScreenratio);

            //调整顶部菜单栏位置,单位是矢量距离
            RectTransform topRoot = transform.Find("ToolsRoot/TopRoot").gameObject.GetComponent<RectTransform>();
            // Moves the bar down by the scaled screen height minus its own height; for example, a
            // 1920x1080 screen gives mScreen.y about 1406, and a bar height of 120 shifts it by
            // -1286.
            topRoot.localPosition += new Vector3(0, -mScreen.y + topRoot.sizeDelta.y, 0);
            // Delays the right-column placement by 0.01 s; the string must match the method name.
            // This runs only in landscape.
            Invoke("AdjustDaly", 0.01f);
            // With the mask off, submenus are drawn outside the bar's mask area.
            topRoot.Find("Mask").GetComponent<Mask>().enabled = false;
        }
        else
        {
            //调整顶部菜单栏位置,单位是矢量距离
            if (((float)Screen.height / (float)Screen.width) >= 2.0f)
            {
                // Only tall portrait screens, such as 1080x2340 with a ratio of about 2.17, move
                // the bar down by 100.
                RectTransform topRoot = transform.Find("ToolsRoot/TopRoot").gameObject.GetComponent<RectTransform>();
                topRoot.localPosition += new Vector3(0, -100f, 0);
            }
        }
    }

    private void AdjustDaly()
    {

        RectTransform topRoot = transform.Find("ToolsRoot/TopRoot").gameObject.GetComponent<RectTransform>();
        RectTransform rightTools = transform.Find("ToolsRoot/RightRoot").gameObject.GetComponent<RectTransform>();

        GridLayoutGroup gridLayoutGroup = rightTools.GetComponent<GridLayoutGroup>();
        // Height of all rows plus half the column's height plus the height gap to the top bar; for
        // example, cell 100, spacing 10 and 8 children give 880 before the two offsets.
        float Y =((gridLayoutGroup.cellSize.y+gridLayoutGroup.spacing.y)*rightTools.transform.childCount) + rightTools.sizeDelta.y/2 + (topRoot.sizeDelta.y - rightTools.sizeDelta.y);
        // Dividing by mScreenratio converts the reference-unit sum back to the unscaled world y.
        rightTools.position = new Vector3(rightTools.position.x, Y/ mScreenratio,rightTools.position.z);
    }
    #endregion



    // Update is called once per frame
    void Update()
    {

    }
}
