/*
 * Makes a Button behave like a two-state toggle by swapping an Image between two sprites. The
 * sprite shown at Awake becomes the off sprite mSpr2, and mSpr1 is the on sprite. Each click runs
 * ChangeSprite, then OnClickEvent, then OnValueChange with the new IsOn.
 */
using UnityEngine;
using UnityEngine.UI;

public class BtnLikeToggle : MonoBehaviour
{
    [SerializeField] private bool mChangeOnClick = true;
    [SerializeField] private Image mImg;
    [SerializeField] private Sprite mSpr1, mSpr2;
    bool mIsChange;
    public bool IsOn;
    public System.Action OnClickEvent;
    public System.Action<bool> OnValueChange;
    void Awake()
    {
        if (mImg == null) { mImg = GetComponent<Image>(); }
        // This replaces any serialized mSpr2, so the off state is whatever the image shows at
        // startup.
        mSpr2 = mImg.sprite;
        if (mChangeOnClick && GetComponent<Button>() != null) { GetComponent<Button>().onClick.AddListener(() => { ChangeSprite(); OnClickEvent?.Invoke(); OnValueChange?.Invoke(IsOn); }); }
    }
    /// <summary>
    /// Returns whether the image showed the off sprite before the call. With reset it forces off.
    /// Otherwise it flips between the sprites when mChangeOnClick is set, or forces on when it is
    /// not.
    /// </summary>
    public bool ChangeSprite(bool reset = false)
    {
        var IsSpr2 = mImg.sprite == mSpr2;
        if (reset)
        {
            mImg.sprite = mSpr2;
            IsOn = false;
            return IsSpr2;
        }
        else
        {
            if (mChangeOnClick)
            {
                var curSpr = mImg.sprite;
                IsOn = curSpr == mSpr2;
                mImg.sprite = curSpr == mSpr2 ? mSpr1 : mSpr2;
                return IsSpr2;
            }
            else
            {
                mImg.sprite = mSpr1;
                IsOn = true;
                return IsSpr2;
            }
        }
    }
    void Update() { }
}
