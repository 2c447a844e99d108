/*
 * Shows a localized privacy-consent popup to players in listed regions and stores their agreement
 * in PlayerPrefs. The static ShouldAskConsent reads the stored flag and then the device region.
 * Awake picks one of five languages and fills the popup texts from a JSON resource. HandleClick
 * stores the flag, runs any registered callback, asks SplashManager to load the game and hides the
 * popup. ShowGDPR only reveals the body, so Awake must already have filled the texts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GDPRController : MonoBehaviour
{
    /// <summary>
    /// JsonUtility maps by field name, so these names must match the keys in each GDPR JSON
    /// resource; a missing key leaves its field null.
    /// </summary>
    [Serializable]
    public struct Locales
    {
        public string importantPolicyUpdates;
        public string gdprUpdate;
        public string policyAndTerms;
    }

    public GameObject GDPRBody;
    public RectTransform background;
    public Text title;
    public Text description;
    public Text link;

    /// <summary>
    /// Region codes for which ShouldAskConsent returns true; Array.IndexOf compares them exactly,
    /// so case matters.
    /// </summary>
    private readonly static string[] gdpr_zones = new string[] {
        "AT","BE","BG","CH","CY","CZ","DE","DK","EE","ES","FI",
        "FR","GR","HR","HU","IE","IT","LT","LU","LV","MT","NL",
        "PL","PT","RO","SE","SI","SK","UK","GB"
    };

    /// <summary>
    /// Languages missing from this table fall back to "en" in Awake, the same as Unknown.
    /// </summary>
    readonly static Dictionary<SystemLanguage, string> langCodes = new Dictionary<SystemLanguage, string>()
    {
        { SystemLanguage.English, "en" },
        { SystemLanguage.French, "fr" },
        { SystemLanguage.German, "de" },
        { SystemLanguage.Italian, "it" },
        { SystemLanguage.Spanish, "es" },
        { SystemLanguage.Unknown, "en" }
    };

    private UnityAction callback;

    public static bool ShouldAskConsent()
    {
        // Once HandleClick has stored 1, consent is never asked again on this device, whatever the
        // region.
        if (PlayerPrefs.GetInt("agreed_gdpr", 0) == 1)
            return false;

        var region = PreciseLocale.GetRegion();
        return Array.IndexOf(gdpr_zones, region) >= 0;
    }

    public void Awake()
    {
        string isoCode = "en";
        if (langCodes.ContainsKey(Application.systemLanguage))
            isoCode = langCodes[Application.systemLanguage];
        // Only these four codes load their own file; every other code loads GDPR/en.
        if (isoCode.Equals("de") || isoCode.Equals("es") || isoCode.Equals("fr") || isoCode.Equals("it"))
            LocalizePopup(isoCode);
        else
            LocalizePopup("en");
    }

    private void LocalizePopup(string isoCode)
    {
        string id = "GDPR/" + isoCode;
        // Loads Resources/GDPR/<code>; if the asset is missing, the as-cast gives null and the
        // next line throws.
        TextAsset targetFile = Resources.Load(id) as TextAsset;
        Locales locales = JsonUtility.FromJson<Locales>(targetFile.text);

        title.text = locales.importantPolicyUpdates;
        description.text = locales.gdprUpdate;
        link.text = locales.policyAndTerms;

        // English keeps the background size set in the scene; the other languages get taller
        // panels, with German the tallest at 1440.
        switch (isoCode)
        {
            case "fr":
            case "es":
            case "it":
                background.sizeDelta = new Vector2(960, 1380);
                break;
            case "de":
                background.sizeDelta = new Vector2(960, 1440);
                break;
        }

        // The title's parent is activated only here, so the texts are already filled when they
        // appear.
        title.transform.parent.gameObject.SetActive(true);
    }

    public void OpenPrivacyLink()
    {
        Application.OpenURL("https://privacy.example/");
    }

    public void SetClickCallback(UnityAction behaviour)
    {
        callback = behaviour;
    }

    public void HandleClick()
    {
        // PlayerPrefs.Save writes the flag to disk before the game loads, so the next
        // ShouldAskConsent returns false even if the app closes right after.
        PlayerPrefs.SetInt("agreed_gdpr", 1);
        PlayerPrefs.Save();
        if (callback != null)
            callback();
        SplashManager._Instance.LoadGame();
        GDPRBody.SetActive(false);
    }

    public void ShowGDPR()
    {
        GDPRBody.SetActive(true);
    }
}
