/*
 * Gates the first scene behind a privacy-consent panel. On enable it checks whether consent is
 * needed: a stored agreement skips the panel, otherwise the device region is matched against a
 * fixed list of codes. When needed, the panel is filled with text in one of five languages, and
 * closing it records the agreement and then starts loading. Loading waits 3 seconds, then 2 more,
 * then loads build index 1 asynchronously.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using TMPro;
using System.Collections.Generic;
using System;

public class GDPR : MonoBehaviour
{

    public GameObject GDPRPanel;
    public TextMeshProUGUI GDPRTitle;
    public TextMeshProUGUI GDPRBody;
    public TextMeshProUGUI GDPRLink;

    /// <summary>
    /// Runs each time the object is enabled, so re-enabling evaluates consent again.
    /// </summary>
    void OnEnable()
    {
        if (ShouldAskConsent())
        {
            ShowGDPR();
        }
        else
        {
            StartLoadingGame();
        }
    }

    public void StartLoadingGame()
    {
        StartCoroutine(LoadGame());
    }

    /// <summary>
    /// The two delays add up to 5 seconds before scene 1 starts loading; LoadingRoutine is started
    /// by its name as a string, so renaming it breaks this call without a compile error.
    /// </summary>
    IEnumerator LoadGame()
    {
        yield return new WaitForSeconds(3f);
        StartCoroutine("LoadingRoutine");
    }

    IEnumerator LoadingRoutine()
    {
        yield return new WaitForSeconds(2f);

        AsyncOperation _async = SceneManager.LoadSceneAsync(1);

        // Polls once per frame until the load finishes; nothing runs after it.
        while (!_async.isDone)
        {
            yield return null;
        }
    }

    #region GDPR

    void ShowGDPR()
    {
        GDPRPanel.SetActive(true);
        // The language code picks the text, and any code other than fr, de, it or es falls back to
        // English.
        if (PreciseLocale.GetLanguage() == "fr")
        {
            GDPRTitle.text = "Importante mise à jour de la politique de confidentialité";
            GDPRBody.text = "Nous avons mis à jour notre politique de confidentialité et nos conditions de service pour être en conformité avec le règlement général sur la protection des données de l'UE (GDPR).\nVous trouverez plus d'informations ici:";
            GDPRLink.text = "Politique de confidentialité et conditions";
        }
        else if (PreciseLocale.GetLanguage() == "de")
        {
            GDPRTitle.text = "Wichtige Aktualisierungen der Richtlinien";
            GDPRBody.text = "Wir haben unsere Datenschutzrichtlinien und Nutzungsbedingungen aktualisiert, damit sie der EU-Datenschutz-Grundverordnung (DSGVO) entsprechen.\nMehr Informationen dazu hier:";
            GDPRLink.text = "Datenschutzrichtlinien und Geschäftsbedingungen";
        }
        else if (PreciseLocale.GetLanguage() == "it")
        {
            GDPRTitle.text = "Aggiornamenti importanti della Policy";
            GDPRBody.text = "Abbiamo aggiornato la nostra policy sulla privacy e le nostre condizioni, in conformità con il Regolamento generale sulla protezione dei dati (GDPR)." +
            "Per maggiori informazioni, consulta questa pagina:";
            GDPRLink.text = "Informativa sulla privacy e termini";
        }
        else if (PreciseLocale.GetLanguage() == "es")
        {
            GDPRTitle.text = "Importantes actualizaciones de nuestra política";
            GDPRBody.text = "Hemos actualizado nuestra política y nuestras condiciones de servicio, para asegurar el cumplimiento de " +
            "las leyes de protección de datos (RGPD).\nMás información en:";
            GDPRLink.text = "Política de privacidad y condiciones de servicio";
        }
        else
        {
            GDPRTitle.text = "Important Policy Updates";
            GDPRBody.text = "We have updated our privacy policy and terms of service to be in compliance with EU’s General Data Protection Regulation (GDPR).\nMore information may be found here:";
            GDPRLink.text = "Privacy Policy and terms";
        }
    }

    /// <summary>
    /// Records the agreement both in the static GameMaster flag and in PlayerPrefs; the PlayerPrefs
    /// key is what ShouldAskConsent reads on later launches, then loading starts as in the
    /// no-consent path.
    /// </summary>
    public void CloseGDPR()
    {
        GDPRPanel.SetActive(false);
        GameMaster.GDPRAnswer = true;
        PlayerPrefs.SetInt("agreed_gdpr", 1);
        SDKBundleManager.Instance.GDPRConsent();
        StartLoadingGame();
    }

    public void OpenURL()
    {
        Application.OpenURL("https://privacy.example/");
    }

    /// <summary>
    /// Region codes for which the panel is shown; both UK and GB are listed.
    /// </summary>
    private static readonly string[] gdpr_zones = new string[] { "AT", "BE", "BG", "CH", "CY", "CZ", "DE", "DK", "EE", "ES", "FI", "FR", "GR", "HR", "HU", "IE", "IT", "LT", "LU", "LV", "MT", "NL", "PL", "PT", "RO", "SE", "SI", "SK", "UK", "GB" };

    public static bool ShouldAskConsent()
    {
        if (PlayerPrefs.GetInt("agreed_gdpr", 0) == 1)
        {
            return false;
        }

        // Array.IndexOf uses exact string equality, so a lowercase code such as fr would not match
        // and no panel would appear.
        string region = PreciseLocale.GetRegion();

        return Array.IndexOf(gdpr_zones, region) >= 0;
    }

    #endregion
}
