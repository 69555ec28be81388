/*
 * Full-screen image viewer. Show takes a UIViewerImageInfo, puts its sprite on the button's Image,
 * sizes the image to its parent, and shows the text panel only when a description exists. Every
 * frame, Update applies touch pinch zoom through ScaleControl and then mouse-wheel zoom, each
 * clamped to a uniform scale between 0.5 and 3. During a two-finger pinch the ScrollRect and the
 * image button are disabled, so the gesture neither pans nor closes the viewer.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIViewerImageInfo
{
    public Sprite sprite;
    public string desc;
}
public class UIViewerImage : UIBase
{
    public const string NAME = "UIViewerImage";

    private Text _text1;
    private Text _text2;
    private Transform _transPanelText;

    private Image _img;
    private Button _btn;
    private Button _btnBack;

    private Color _colorPc = new Color(0.286f, 0.286f, 0.286f, 1);
    private Color _colorNoPc = new Color(0, 0, 0, 0.6f);
    private Image _imgBg;

    private void Awake()
    {
        _imgBg = transform.FindInChildren("bg").GetComponent<Image>();
        _btnBack = transform.FindInChildren("BtnBack").GetComponent<Button>();
        _btnBack.onClick.AddListener(ClkBtn);
        // The background starts semi-transparent black and the back button starts hidden; tapping
        // the image also closes the viewer through ClkBtn.
        _imgBg.color = _colorNoPc;
        _btnBack.gameObject.SetActive(false);

        _transPanelText = transform.FindInChildren("PanelText");
        _text1 = _transPanelText.FindInChildren("Text1").GetComponent<Text>();
        _text2 = _transPanelText.FindInChildren("Text2").GetComponent<Text>();
        _btn = transform.FindInChildren("Btn").GetComponent<Button>();
        _btn.onClick.AddListener(ClkBtn);
        _img = _btn.GetComponent<Image>();
        mScrool = GetComponentInChildren<ScrollRect>();
    }

    private void ClkBtn()
    {
        Hide();
    }

    public override void Show(object obj = null)
    {
        base.Show(obj);

        // Clears any zoom left from the previous image before the new sprite is applied.
        _btn.transform.localScale = Vector3.one;

        UIViewerImageInfo info = obj as UIViewerImageInfo;
        _img.sprite = info.sprite;
        _img.AutoSizeByParent();

        if (string.IsNullOrEmpty(info.desc))
        {
            _transPanelText.gameObject.SetActive(false);
        }
        else
        {
            _transPanelText.gameObject.SetActive(true);
            _text1.text = info.desc;  
            _text2.text = info.desc;
        }
    }
    float mMinRatio = 0.5f;
    float mMaxRatio = 3;
    void Update()
    {
        ScaleControl();

        Transform tran = _btn.transform;
        float f = Input.GetAxis("Mouse ScrollWheel");

        // The wheel delta is added equally to every axis: scale 1 with delta 0.1 becomes 1.1.
        // Clamping checks only x, which works because the scale stays uniform.
        Vector3 s = tran.localScale + Vector3.one * f;
        if (s.x < mMinRatio)
        {
            s = Vector3.one * mMinRatio;
        }
        if (s.x > mMaxRatio)
        {
            s = Vector3.one * mMaxRatio;
        }
        tran.localScale = s;
    }

    float mLastTouchCount = 0;
    float mLastTouchDis = 0;
    ScrollRect mScrool;

    private void ScaleControl()
    {
        if (Input.touchCount == 0)
        {
            _btn.enabled = true;
        }

        if (Input.GetMouseButtonDown(0))
        {
            mScrool.enabled = true;
        }

        if (!Input.GetMouseButton(0))
        {
            return;
        }

        // Panning is allowed with zero or one touch and switched off for multi-touch.
        mScrool.enabled = Input.touchCount <= 1;
        if (Input.touchCount != 2)
        {
            mLastTouchCount = Input.touchCount;
            return;
        }

        _btn.enabled = false;

        Vector3 p1 = Input.touches[0].position;
        Vector3 p2 = Input.touches[1].position;
        float dis = Vector3.Distance(p1, p2);

        // Zoom only applies if the previous frame also had two touches, so the first pinch frame
        // just records a baseline distance. For example, fingers moving from 200 to 300 px apart
        // add 100 × 0.005 = 0.5 to the scale.
        if (Input.touchCount == mLastTouchCount)
        {
            float val = dis - mLastTouchDis;
            Transform tran = _btn.transform;
            Vector3 s = tran.localScale + Vector3.one * val * 0.005f;
            if (s.x < mMinRatio)
            {
                s = Vector3.one * mMinRatio;
            }
            if (s.x > mMaxRatio)
            {
                s = Vector3.one * mMaxRatio;
            }
            tran.localScale = s;
        }

        mLastTouchCount = Input.touchCount;
        mLastTouchDis = dis;
    }
}
