/*
 * Slides the chat panel in and out with DOTween. Start moves it up by one screen height, the Close
 * button tweens it to its own height plus 200 above its origin over 0.3 s, and Show activates it,
 * tweens it back to local y 0 and selects the given tab.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class RoomChatUIManager : MonoBehaviour
{
    ToggleGroupControl mTogCont;

    void Awake()
    {
        InitData();
    }

    void InitData()
    {
        mTogCont = transform.FindInChildren("ChoiceRoot").GetComponent<ToggleGroupControl>();
        transform.Find("UPUI/Close").GetComponent<Button>().onClick.AddListener(()=> 
        {
            RectTransform rect = transform as RectTransform;
            transform.DOLocalMoveY(rect.rect.height + 200, 0.3f);
        });
    }

    private void Start()
    {
        transform.Translate(0, Screen.height, 0);
    }

    public void Show(int index = 0)
    {
        if (!this.gameObject.activeInHierarchy)
        {
            this.gameObject.SetActive(true);
        }

        transform.DOLocalMoveY(0, 0.3f);
        mTogCont.SwitchChoice(index);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
