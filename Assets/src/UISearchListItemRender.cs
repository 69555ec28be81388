/*
 * Renders one active search filter, named by a key string, and removes that filter when clicked.
 * SetData maps the key to its description from DataManager. The button clears the matching
 * DataManager field and dispatches "DicSearch_Change", which UIMainUser handles by rebuilding this
 * list.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISearchListItemRender : UIListItemRenderer
{
    Text _textDesc;
    Button _btn;

    void Awake()
    {
        _textDesc = transform.FindInChildren("TextDesc").GetComponent<Text>();
        _btn = transform.FindInChildren("Btn").GetComponent<Button>();
        _btn.onClick.AddListener(ClkBtn);
    }

    void ClkBtn()
    {
        string key = _data as string;
        switch (key)
        {
            case "expertName":
                DataManager.Search_Name = "";
                break;
            case "expertAreaIds":
                DataManager.Search_Area = "";
                break;
            // Removing the division also clears the organisation, because an organisation filter
            // is listed only under a division.
            case "companyName":
                DataManager.Search_Division = "";
                DataManager.Search_Org = "";
                break;
            case "departmentName":
                DataManager.Search_Org = "";
                break;
        }

        // The event is dispatched even for an unknown key, which changes nothing before the list
        // is rebuilt.
        EventCenter.DispatchEvent("DicSearch_Change", null);
    }

    public override void SetData(object data)
    {
        base.SetData(data);

        // Keys outside the four known ones show the fixed fallback text.
        switch (_data as string)
        {
            case "expertName":
                _textDesc.text = DataManager.Search_Name;
                break;
            case "expertAreaIds":
                _textDesc.text = DataManager.GetDescOfArea(DataManager.Search_Area);
                break;
            case "companyName":
                _textDesc.text = DataManager.GetDescOfDivision(DataManager.Search_Division);
                break;
            case "departmentName":
                _textDesc.text = DataManager.GetDescOfOrg(DataManager.Search_Division, DataManager.Search_Org);
                break;
            default:
                _textDesc.text = "未知";
                break;
        }
    }
}
