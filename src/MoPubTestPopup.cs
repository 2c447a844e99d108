/*
 * Builds a test popup that lists ad units. AdUnitFormat pairs a display name, an ad unit id and an
 * ad type, and three static arrays of them, shared by every popup, hold the interstitial, rewarded
 * video and banner units. The static ...Units methods expose only the ids of one array.
 * ReloadNetworksId, run from Start, destroys any existing cells, then instantiates one cell per
 * unit under popupContent and fills it through SetAdUnitInfos, so each cell can show its own unit
 * on demand.
 */
using System.Collections.Generic;
using UnityEngine;

public class AdUnitFormat
{
    /// <summary>
    /// Values are fixed at construction, because the setters are private.
    /// </summary>
    public AdUnitFormat(string adUnitName, string adUnit, AdType type)
    {
        this.AdUnitName = adUnitName;
        this.AdUnit = adUnit;
        this.Type = type;
        
    }
    public string AdUnitName { get; private set; }
    public string AdUnit { get; private set; }
    public AdType Type { get; private set; }
}

public class MoPubTestPopup : MonoBehaviour
{
    //Cells prefab
    [SerializeField] private GameObject cellObject;

    //content cell
    [SerializeField] private GameObject popupContent;

    //Cells object and script
    private List<GameObject> cells = new List<GameObject>();
    /// <summary>
    /// Kept parallel to cells: the script at an index belongs to the object at the same index.
    /// </summary>
    private List<MoPubPopupCell> cellsScripts = new List<MoPubPopupCell>();

    //Networks infos
    private static AdUnitFormat[] networksInterUnits = new AdUnitFormat[]
    {
        new AdUnitFormat("AdColony_Inter", "YOUR_ADCOLONY_INTER_AD_UNIT_ID", AdType.INTERSTITIAL ),
        new AdUnitFormat("Admob_Inter", "YOUR_ADMOB_INTER_AD_UNIT_ID", AdType.INTERSTITIAL ),
        new AdUnitFormat("Applovin_Inter", "YOUR_APPLOVIN_INTER_AD_UNIT_ID", AdType.INTERSTITIAL ),
        new AdUnitFormat("FBA_Inter", "YOUR_FBA_INTER_AD_UNIT_ID", AdType.INTERSTITIAL ),
        new AdUnitFormat("IronSource_Inter", "YOUR_IRONSOURCE_INTER_AD_UNIT_ID", AdType.INTERSTITIAL ),
        new AdUnitFormat("Tapjoy_Inter", "YOUR_TAPJOY_INTER_AD_UNIT_ID", AdType.INTERSTITIAL ),
        new AdUnitFormat("Unity_Inter", "YOUR_UNITY_INTER_AD_UNIT_ID", AdType.INTERSTITIAL ),
        new AdUnitFormat("Vungle_Inter", "YOUR_VUNGLE_INTER_AD_UNIT_ID", AdType.INTERSTITIAL ),
    };

    private static AdUnitFormat[] networksBannerUnits = new AdUnitFormat[]
    {
        new AdUnitFormat("AdColony_Banner", "YOUR_ADCOLONY_BANNER_AD_UNIT_ID", AdType.BANNER ),
        new AdUnitFormat("Abdmob_Banner", "YOUR_ADMOB_BANNER_AD_UNIT_ID", AdType.BANNER ),
        new AdUnitFormat("Applovin_Banner", "YOUR_APPLOVIN_BANNER_AD_UNIT_ID", AdType.BANNER ),
        new AdUnitFormat("FBA_Banner", "YOUR_FBA_BANNER_AD_UNIT_ID", AdType.BANNER ),
        new AdUnitFormat("Tapjoy_Banner", "YOUR_TAPJOY_BANNER_AD_UNIT_ID", AdType.BANNER ),
        new AdUnitFormat("Unity_Banner", "YOUR_UNITY_BANNER_AD_UNIT_ID", AdType.BANNER ),
        new AdUnitFormat("Vungle_Banner", "YOUR_VUNGLE_BANNER_AD_UNIT_ID", AdType.BANNER ),
    };

    private static AdUnitFormat[] networksRVUnits = new AdUnitFormat[]
    {
        new AdUnitFormat("AdColony_RV", "YOUR_ADCOLONY_RV_AD_UNIT_ID", AdType.REWARDEDVIDEO ),
        new AdUnitFormat("Admob_RV", "YOUR_ADMOB_RV_AD_UNIT_ID", AdType.REWARDEDVIDEO ),
        new AdUnitFormat("Applovin_RV", "YOUR_APPLOVIN_RV_AD_UNIT_ID", AdType.REWARDEDVIDEO ),
        new AdUnitFormat("FBA_RV", "YOUR_FBA_RV_AD_UNIT_ID", AdType.REWARDEDVIDEO ),
        new AdUnitFormat("IronSource_RV", "YOUR_IRONSOURCE_RV_AD_UNIT_ID", AdType.REWARDEDVIDEO ),
        new AdUnitFormat("Tapjoy_RV", "YOUR_TAPJOY_RV_AD_UNIT_ID", AdType.REWARDEDVIDEO ),
        new AdUnitFormat("Unity_RV", "YOUR_UNITY_RV_AD_UNIT_ID", AdType.REWARDEDVIDEO ),
        new AdUnitFormat("Vungle_RV", "YOUR_VUNGLE_RV_AD_UNIT_ID", AdType.REWARDEDVIDEO ),
    };

    //At start
    private void Start()
    {
        ReloadNetworksId();
    }

    /// <summary>
    /// Returns a new array of the rewarded video ids in table order on every call, so callers can
    /// change it without touching the table.
    /// </summary>
    public static string[] RVUnits()
    {
        List<string> tmp = new List<string>();
        for(int i = 0; i < networksRVUnits.Length; i++)
        {
            tmp.Add(networksRVUnits[i].AdUnit);
        }
        return tmp.ToArray();
    }
    /// <summary>
    /// Same as RVUnits, for the interstitial table.
    /// </summary>
    public static string[] InterstitialsUnits()
    {
        List<string> tmp = new List<string>();
        for (int i = 0; i < networksInterUnits.Length; i++)
        {
            tmp.Add(networksInterUnits[i].AdUnit);
        }
        return tmp.ToArray();
    }
    /// <summary>
    /// Same as RVUnits, for the banner table.
    /// </summary>
    public static string[] BannerUnits()
    {
        List<string> tmp = new List<string>();
        for (int i = 0; i < networksBannerUnits.Length; i++)
        {
            tmp.Add(networksBannerUnits[i].AdUnit);
        }
        return tmp.ToArray();
    }
    
    //Reload all buttons
    public void ReloadNetworksId()
    {
        //clear everything
        for (int i = 0; i < cells.Count; i++)
            Destroy(cells[i]);
        // Unity defers Destroy until later in the frame, so both lists are cleared now to drop the
        // old references before the new cells are added.
        cells.Clear();
        cellsScripts.Clear();

        //create local list
        List<AdUnitFormat> tmp = new List<AdUnitFormat>();
        //Make copy cause different types array
        tmp.AddRange(networksInterUnits);
        // Cells appear in this order: all interstitials, then rewarded videos, then banners. With
        // the current tables that is 8 + 8 + 7 = 23 cells.
        tmp.AddRange(networksRVUnits);
        tmp.AddRange(networksBannerUnits);

        // The cell prefab is loaded from a Resources folder path once per reload.
        GameObject tmpPref = Resources.Load("SDKBundle/NETWORKS/AdNetworkCell") as GameObject;

        //Fill cells
        for(int i = 0; i < tmp.Count; i++)
        {
            //create cell
            GameObject tmpCell = Instantiate(tmpPref);
            MoPubPopupCell cellScript = tmpCell.GetComponent<MoPubPopupCell>();

            //set cell info
            cellScript.SetAdUnitInfos(tmp[i].AdUnitName, tmp[i].AdUnit, tmp[i].Type);

            //reparent
            tmpCell.transform.SetParent(popupContent.transform);
            // SetParent keeps the world transform by default, which can change the local scale
            // under a scaled canvas; resetting the scale to 1 keeps each cell at prefab size.
            tmpCell.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);

            //Add reference to list
            cells.Add(tmpCell);
            cellsScripts.Add(cellScript);
        }
    }

    public void ClosePopup()
    {
        Destroy(this.gameObject);
    }
}
