/*
 * Shows one recorded inspection step as a list row with a normal or exception badge, its text, and
 * an image fetched by URL. SetData puts the row back into its placeholder state and starts the
 * load. HandlerImg swaps the placeholder for the sprite only when the load succeeds. OnDisable
 * stops a pending load, and OnEnable starts it again. A click opens the image viewer only once a
 * picture is showing.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class StandardCheckLogListImgItem : UIListItemRenderer
{
    private GameObject _goImgNormal;
    private GameObject _goImgException;

    private Transform _transImgContainer;

    private Text _text;
    private Image _img;
    private GameObject _goImgEmpty;

    private void Awake()
    {
        _goImgNormal = TransformEx.FindInChildren(transform, "ImgNormal").gameObject;
        _goImgException = TransformEx.FindInChildren(transform, "ImgException").gameObject;

        _transImgContainer = TransformEx.FindInChildren(transform, "ImgContainer");
        
        _text = TransformEx.FindInChildren(transform, "Text").GetComponent<Text>();
        _img = TransformEx.FindInChildren(transform, "Img").GetComponent<Image>();

        _goImgEmpty = TransformEx.FindInChildren(transform, "ImgEmpty").gameObject;

    }

    public override void SetData(object data)
    {
        base.SetData(data);

        StandardCheckStepInfo info= data as StandardCheckStepInfo;

      

            // The badges are chosen from the step's status. The row then goes back to the empty
            // placeholder, so a sprite left from earlier data stays hidden until this step's image
            // arrives.
            _goImgException.SetActive(!info.Normal);
            _goImgNormal.SetActive(info.Normal);
            _goImgEmpty.SetActive(true);
            _img.gameObject.SetActive(false);


        _text.text=info.Intro;

        // The result arrives through HandlerImg; the texture resource type is requested so the
        // callback can use the object as a Sprite.
        ResLoadManager.LoadRes(info.ImgUrl, HandlerImg,ResType.Texture);
    }

    private void OnEnable()
    {
        // A load cancelled by OnDisable is started again while the placeholder still shows.
        if (_data != null && _goImgEmpty.activeSelf)
            ResLoadManager.LoadRes((_data as StandardCheckStepInfo).ImgUrl, HandlerImg, ResType.Texture);
    }

    private void OnDisable()
    {
        ResLoadManager.StopLoadRes((data as StandardCheckStepInfo).ImgUrl, HandlerImg);
    }
    /// <summary>
    /// On failure nothing changes, so the placeholder stays visible and a click opens no viewer.
    /// </summary>
    private void HandlerImg(bool succ, object obj)
    {
        if (succ)
        {

            _goImgEmpty.SetActive(false);
            _img.gameObject.SetActive(true);
            _img.sprite = obj as Sprite;


            ImgUtils.AutoSizeByParent(_img);



        }

    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);

        // The active image object is the sign that a load succeeded, so a click on a placeholder
        // does nothing.
        if (_img.gameObject.activeSelf)
        {
            UIViewerImageInfo info = new UIViewerImageInfo();
            info.sprite = _img.sprite;
            info.desc = (_data as StandardCheckStepInfo).Intro;
            UIManager.Show("UIViewerImage", info);
        }
    }
}
