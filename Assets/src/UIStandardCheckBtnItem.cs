/*
 * Renders one StandardCheck entry as a button with its name and an icon downloaded from the
 * server. Both a click on the inner button and a pointer click on the item open
 * UIStandardCheck_Search with this item's data.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Networking;

public class UIStandardCheckBtnItem : UIListItemRenderer
{
    Image _imgIcon;
    Text _textName;
    Button _btn;
    void Awake()
    {
        _imgIcon = transform.FindInChildren("ImgIcon").GetComponent<Image>();
        _textName = transform.FindInChildren("TextName").GetComponent<Text>();
        _btn = transform.FindInChildren("Btn").GetComponent<Button>();
        _btn.onClick.AddListener(ClkBtn);
    }
    public override void SetData(object data)
    {
        base.SetData(data);
        // The icon stays hidden unless its download succeeds, so an entry without an image path
        // shows no icon.
        _imgIcon.gameObject.SetActive(false);
        StandardCheck item = data as StandardCheck;
        _textName.text = item.F_CheckName;
        if (!string.IsNullOrEmpty(item.F_CheckImagePath))
        {
            // Backslashes become forward slashes and the result is appended to
            // ServerManager.HttpDN. For example, "img\a.png" becomes HttpDN + "img/a.png".
            ResLoadManager.LoadRes(ServerManager.HttpDN + item.F_CheckImagePath.Replace("\\", "/"), ImgDownOk, ResType.Texture);
        }
    }
    void ImgDownOk(bool succ, object obj)
    {
        if (succ)
        {
            _imgIcon.gameObject.SetActive(true);
            _imgIcon.sprite = obj as Sprite;
            // Resizes the icon to fit its parent once the sprite is set.
            ImgUtils.AutoSizeByParent(_imgIcon);
        }
    }
    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);
        // Passes the stored item data (_data) on, so the search panel receives the same
        // StandardCheck that this row shows.
        UIManager.Show("UIStandardCheck_Search", _data);
    }
    void ClkBtn()
    {
        UIManager.Show("UIStandardCheck_Search", _data);
    }
}
