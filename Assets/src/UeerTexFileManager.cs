/*
 * Runs a sliding panel that lists the received images in Global.Ins.FileTranMSrc.mImageList and
 * can show one of them large. DOTween moves both the panel and the image viewer between local X 0,
 * on screen, and 1080, off to the side. Opening the panel builds the list buttons. A list button
 * or ShowTheNewImg fills the viewer and shows the Back button, which slides the viewer away again.
 * Close slides the whole panel out and then hides the viewer.
 */
using UnityEngine;
using UnityEngine.UI;
using static FileTransManager;
using DG.Tweening;
public class UeerTexFileManager : MonoBehaviour
{
    private GameObject mTexItem;

    private GameObject mImage;

    private GameObject mBackBtn;
    private void Start()
    {
        InitUI();
    }

    private void InitUI()
    {
        mTexItem = transform.Find("FolderGroup/Mask/FolderList/Item").gameObject;
        mTexItem.SetActive(false);
        mImage = transform.Find("Image").gameObject;
        mBackBtn = transform.Find("UPUI/Back").gameObject;
        transform.Find("UPUI/Back").GetComponent<Button>().onClick.AddListener(() =>
        {
            mImage.transform.DOLocalMoveX(1080, 0.3f);
            mBackBtn.SetActive(false);
        });
        transform.Find("UPUI/Close").GetComponent<Button>().onClick.AddListener(() =>
        {
            SwitchFileList(false);
        });
        mBackBtn.SetActive(false);
    }

    void ShowTextureList()
    {
        // Item i is created only when i equals the parent's child count, so buttons are added only
        // for images beyond those already listed. Example: with just the template present, three
        // images create three items; reopening with four images adds only the fourth.
        int index = 0;
        foreach (var item in Global.Ins.FileTranMSrc.mImageList)
        {
            index++;
            if (index == mTexItem.transform.parent.childCount)
            {
                GameObject tempItem = Instantiate(mTexItem);
                tempItem.transform.SetParent(mTexItem.transform.parent);
                tempItem.transform.localScale = Vector3.one;
                tempItem.SetActive(true);
                tempItem.transform.Find("Name").GetComponent<Text>().text = "图片" + index;
                tempItem.transform.GetComponent<Button>().onClick.AddListener(() =>
                {
                    mBackBtn.SetActive(true);
                    ShowImage(item);
                });
            }
        }
    }


    void ShowImage(ImageInfo info)
    {
        // Scales the image to fit 1080 by 1600 while keeping its aspect ratio. Example: 2160x1600
        // gives factors 2 and 1, so the image is shown at 1080x800.
        float widthScl = info.vec2.x / 1080f;
        float heightScl = info.vec2.y / 1600f;
        float maxScl = Mathf.Max(widthScl, heightScl); 
        Vector2 imgSize = info.vec2 / maxScl;
        GameObject showImgRoot = mImage.transform.Find("Image").gameObject;
        showImgRoot.GetComponent<Image>().sprite = info.spr;
        showImgRoot.GetComponent<RectTransform>().sizeDelta = imgSize;
        mImage.transform.DOLocalMoveX(0, 0.3f);
        mImage.SetActive(true);
    }

    public void SwitchFileList(bool active)
    {
        float moveValue = active?0:1080;
        transform.DOLocalMoveX(moveValue, 0.3f).OnComplete(()=>
        {
            // On close, the viewer is moved off screen and hidden only after the panel's slide has
            // finished.
            if(!active)
            {
                mImage.transform.DOLocalMoveX(1080, 0.1f);
                mImage.SetActive(false);
            }
        });
        if (active)
        {
            ShowTextureList();
        }
    }

    public void ShowTheNewImg()
    {
        // Takes the last and most recently added image, so the list must not be empty.
        ImageInfo info = Global.Ins.FileTranMSrc.mImageList[Global.Ins.FileTranMSrc.mImageList.Count - 1];
        SwitchFileList(true);
        ShowImage(info);
        mBackBtn.SetActive(true);
    }
}
