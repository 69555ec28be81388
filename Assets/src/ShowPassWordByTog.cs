/*
 * Lets a BtnLikeToggle on this object show or mask an InputField's text, by switching the field's
 * content type on each toggle change; the field is looked up in a parent when it is not set in the
 * inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowPassWordByTog : MonoBehaviour
{
    [SerializeField]
    private InputField mIpt;
    private BtnLikeToggle mBtnTog;


    // Start is called before the first frame update
    void Start()
    {
        if (mIpt==null)
        {
            mIpt = GetComponentInParent<InputField>();
        }
        mBtnTog = GetComponent<BtnLikeToggle>();
        if (mBtnTog!=null)
        {
            mBtnTog.OnValueChange = OnTogValueChange;
        }

    }

    private void OnTogValueChange(bool isOn)
    {
        if (mIpt==null)
        {
            return;
        }
        mIpt.contentType = isOn ? InputField.ContentType.Standard : InputField.ContentType.Password;
        mIpt.ForceLabelUpdate();
    }

    void Update()
    {

    }
}
