/*
 * Thumbnail row for one step on the capture screen. It shows the step number, and once a photo
 * exists it also shows the photo and a normal or exception badge. Selecting it turns the
 * background green and raises "UIStandardCheck_Check_SelectItem" with its data. On
 * "UIStandardCheck_Check_RefreshItem" only the selected row redraws and raises the select event
 * again, so the main window's panel picks up a new photo or status.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class UIStandardCheck_Check_ImgItem : UIListItemRenderer
{
    private GameObject _goImgNormal;
    private GameObject _goImgException;
    private Text _text;
    private Image _img;

    private Image _imgBg;
    void Awake()
    {
        _imgBg=transform.GetComponent<UnityEngine.UI.Image>();
        
        _goImgNormal=TransformEx.FindInChildren(transform,"ImgNormal").gameObject;
        _goImgException=TransformEx.FindInChildren(transform,"ImgException").gameObject;
        _text=TransformEx.FindInChildren(transform,"TextStep").GetComponent<Text>();
        _img=TransformEx.FindInChildren(transform,"Img").GetComponent<Image>();
    }

    public override void SetData(object data)
    {
        base.SetData(data);

        StandardCheckStep_UI info=_data as StandardCheckStep_UI;
       
            // Both badges are cleared first, so a step without a photo shows neither.
            _goImgException.SetActive(false);
            _goImgNormal.SetActive(false);
        _text.text = "Step" + info.index;
        if (info.tex == null)
        {

            
            _img.gameObject.SetActive(false);

        }
        else
        {
             
            _goImgException.SetActive(!info.isNormal);
            _goImgNormal.SetActive(info.isNormal);
            _img.gameObject.SetActive(true);
            // A new sprite covering the whole photo, with its pivot at the center, is made from
            // the step's texture every time the data is set.
            _img.sprite = Sprite.Create(info.tex, new Rect(0, 0, info.tex.width, info.tex.height), new Vector2(0.5f, 0.5f));
        }
        
        
    }

    /// <summary>
    /// Every row receives the refresh event, but the caller has changed only the selected step, so
    /// the other rows ignore it.
    /// </summary>
    private void RefreshImg(object obj)
    {

        if (isSelect)
        {
            StandardCheckStep_UI info = _data as StandardCheckStep_UI;
            _goImgException.SetActive(false);
            _goImgNormal.SetActive(false);
            if (info.tex == null)
            {
                _img.gameObject.SetActive(false);
            }
            else
            {
                _goImgException.SetActive(!info.isNormal);
                _goImgNormal.SetActive(info.isNormal);
                _img.gameObject.SetActive(true);
                _img.sprite = Sprite.Create(info.tex, new Rect(0, 0, info.tex.width, info.tex.height), new Vector2(0.5f, 0.5f));
               
                ImgUtils.AutoSizeByParent(_img);

            }
            // This sets the badges again after the branch, and a selected step with no photo
            // shows no status badge.
            _goImgException.SetActive(info.tex != null && !info.isNormal);
            _goImgNormal.SetActive(info.tex != null && info.isNormal);
            
            // Raised again so UIStandardCheck_Check.ItemChange shows the updated status controls
            // for this step.
            EventCenter.DispatchEvent("UIStandardCheck_Check_SelectItem",_data);
        }
        
    }
    private void OnEnable()
    {
        EventCenter.AddEventListener("UIStandardCheck_Check_RefreshItem", RefreshImg);
    }
    private void OnDisable()
    {
        EventCenter.RemoveEventListener("UIStandardCheck_Check_RefreshItem", RefreshImg);
    }
    public override void OnPointerClick(PointerEventData eventData)
    {
		base.OnPointerClick(eventData);
        
        // Only a row that already has a photo opens the viewer, with an empty description.
        if (_img.gameObject.activeSelf)
        {

            UIViewerImageInfo viewerInfo = new UIViewerImageInfo();
            viewerInfo.desc = "";
            viewerInfo.sprite = _img.sprite;
            UIManager.Show("UIViewerImage", viewerInfo);
        }
    }

    public override void Select()
    {
        base.Select();

        _imgBg.color = Color.green;
        // This event is how the main window learns which step is now current.
        EventCenter.DispatchEvent("UIStandardCheck_Check_SelectItem", _data);

    }

    public override void UnSelect()
    {
        base.UnSelect();
        _imgBg.color = Color.white;
    }
}
