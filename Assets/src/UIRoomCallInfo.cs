/*
 * Slide-in panel. Awake shifts Root right by Screen.width. Show slides it to local x 0 over 0.3
 * seconds with DOTween.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIRoomCallInfo : UIBase
{
    public const string NAME = "UIRoomCallInfo";

    private Transform mRoot;

    private void Awake()
    {
        InitData();
        mRoot.Translate(Screen.width, 0, 0);
    }

    private void InitData()
    {
        mRoot = transform.Find("Root");
        TransformEx.FindInChildren(transform, "UpUI/Close").GetComponent<Button>().onClick.AddListener(() =>
        {
            // Only slides Root back out to the right; the panel itself stays shown.
            mRoot.DOLocalMoveX(1920, 0.3f);
        });
    }
    public override void Show(object obj = null)
    {
        base.Show(obj);
        mRoot.DOLocalMoveX(0, 0.3f);
    }
}
