/*
 * Translates every Text under this object, including inactive ones, once the language data is
 * loaded. It retries every half second until that data exists, then replaces each text that
 * appears as a key in the dictionary for the current language.
 */
using UnityEngine;
using UnityEngine.UI;

public class InitUI : MonoBehaviour {

	// Use this for initialization
	void Start ()
    {
		InitLanguage();
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    public void InitLanguage()
    {
        // Polls through Invoke instead of failing, so this can run before the language data has
        // loaded.
        if (UserLoad.mLanguage == null)
        {
            Invoke("InitLanguage", 0.5f);
            return;
        }
        Text[] names = transform.GetComponentsInChildren<Text>(true);
        for (int i = 0; i < names.Length; i++)
        {
            // ENGLISH uses LangDic and CHANESE uses LangDic1. Other language types leave the texts
            // as they are, and texts with no matching key also stay unchanged.
            if (UserLoad.mLangType == LanguageManager.Language.ENGLISH)
            {
                if (UserLoad.mLanguage.LangDic.ContainsKey(names[i].text))
                {
                    names[i].text = UserLoad.mLanguage.LangDic[names[i].text];
                }
            }
            else if (UserLoad.mLangType == LanguageManager.Language.CHANESE)
            {
                if (UserLoad.mLanguage.LangDic1.ContainsKey(names[i].text))
                {
                    names[i].text = UserLoad.mLanguage.LangDic1[names[i].text];
                }
            }
        }
    }
}
