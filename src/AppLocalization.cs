/*
 * Keeps the common UI atlas matched to the language. Setting currentLanguage passes the value to
 * Localization and swaps commonAtlas.replacement to the Japanese or English atlas. Awake does the
 * same from the saved "Language" preference, falling back to the starting language.
 */
using UnityEngine;

public class AppLocalization : MonoBehaviour {
    public Localization localization;
    
    public string currentLanguage
    {
        get { return localization.currentLanguage; }
        set
        {
            localization.currentLanguage = value;
            LocalizeAtlas();
        }
    }

    public UIAtlas commonAtlas;
    public UIAtlas jpAtlas;
    public UIAtlas engAtlas;


    void Awake()
    {
        LocalizeAtlas(PlayerPrefs.GetString("Language", localization.startingLanguage));
    }

    void LocalizeAtlas()
    {
        LocalizeAtlas(currentLanguage);
    }

    void LocalizeAtlas(string languageStr)
    {
        // Any value other than "English", including "Japanese" and unknown names, selects jpAtlas.
        switch( languageStr )
        {
        case "Japanese":
            commonAtlas.replacement = jpAtlas;
            break;
        case "English":
            commonAtlas.replacement = engAtlas;
            break;
        default:
            commonAtlas.replacement = jpAtlas;
            break;
        }
    }
}
