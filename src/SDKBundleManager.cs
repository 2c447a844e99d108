using UnityEngine;

/// <summary>
/// Lives across scene loads as a single instance and owns the ads, Facebook and Tenjin managers.
/// </summary>
public class SDKBundleManager : MonoBehaviour
{
    //instance
    private static SDKBundleManager _instance;
    public static SDKBundleManager Instance { get { return _instance; } }

    //adsmanager
    public AdsManager adsManager = new AdsManager();
    //facebook
    public FBAManager fbManager = new FBAManager();
    //tenjin
    public TenjinManager tenjinManager = new TenjinManager();

    //GDPR
    public GDPRController gdprInstance;


    void Awake()
    {
        //singleton start
        if (_instance == null)
        {
            DontDestroyOnLoad(this.gameObject);
            _instance = this;
        }
        else if (_instance != this)
        {
            // A second copy destroys its own object.
            Destroy(this.gameObject);
        }
        //singleton end

        //init fba activation
        fbManager.CheckActivation();
        tenjinManager.SetApiKey("YOUR_TENJIN_API_KEY");
    }

    private void Start()
    {
        // When no consent prompt is needed, consent is treated as given right away. Otherwise
        // nothing starts until the GDPR screen calls GDPRConsent.
        if (!GDPRController.ShouldAskConsent())
        {
            GDPRConsent();
        }
        else
        {
            // The consent click grants the networks; GDPRController itself loads the game.
            gdprInstance.SetClickCallback(() => { adsManager.GrantGDPR(); tenjinManager.GrantGDPR(); });
            gdprInstance.ShowGDPR();
        }
    }

    public void GDPRConsent()
    {
        //apply gdpr to all network
        adsManager.GrantGDPR();
        tenjinManager.GrantGDPR();

        // The game scene loads only from here, so it never loads before consent.
        if (SplashManager._Instance != null)
        {
            //Launch the game only if the player accept
            SplashManager._Instance.LoadGame();
        }
    }

    //unity on resume
    private void OnApplicationPause(bool pause)
    {
        // A pause value of false means the app has resumed, and Tenjin reconnects on every resume.
        if (pause)
        {  }
        else
        {
            //Reconnect to Tenjin
            tenjinManager.ConnectTenjin();
        }
    }
}
