/*
 * Wires a cross-promotion manager into this scene. Awake registers an ExampleAdsDelegate with the
 * manager, and that delegate's SdkReady calls back into CreatePlacements, which builds one
 * fullscreen placement and one square-video placement by name. ShowFullScreenVideo and
 * OnSquareVideoCall later search those two lists by name, so both do nothing until the SDK has
 * reported ready. The square path fills three labels from the placement's infos, rebinds the
 * button click, and starts a coroutine that waits for the VideoPlayer to prepare before scaling
 * the panel in and starting video and audio. The remaining delegate callbacks only log.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
using System.Collections.Generic;
using UnityEngine.Video;
using OblaRia;
using System;
using UnityEngine.CrossPromo;
using System.Collections;

/// <summary>
/// Receives the manager's lifecycle callbacks and keeps the script that created it, so the ready
/// signal can trigger placement creation there.
/// </summary>
public class ExampleAdsDelegate : GPCManager.GPCDelegate
{
    ExampleAppScript appRef;

    public ExampleAdsDelegate(ExampleAppScript app)
    {
        appRef = app;
    }

    /// <summary>
    /// Placement creation waits for this signal; until it arrives the placement lists stay empty
    /// and the show methods find nothing.
    /// </summary>
    public void SdkReady()
    {
        appRef.CreatePlacements();
    }

    public void PlacementReady(GPCPlacement readyPlacement)
    {
        Debug.Log("Placement " + readyPlacement.GetName() + " is ready");
    }

    public void WillShowAd(GPCPlacement placement)
    {
        Debug.Log("Ad " + placement.GetName() + " will be displayed");
    }

    public void DidShowAd(GPCPlacement placement)
    {
        Debug.Log("Ad " + placement.GetName() + " is displayed");
    }

    public void DidClickOnAd(GPCPlacement placement)
    {
        Debug.Log("User clicked on ad " + placement.GetName());
    }

    public void DidCloseAd(GPCPlacement placement)
    {
        Debug.Log("User cancelled ad " + placement.GetName());
    }

}

public class ExampleAppScript : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the latest instance, so a second copy in a scene overwrites it.
    /// </summary>
    public static ExampleAppScript _Instance;

    public GPCManager crosspromo;

    ExampleAdsDelegate myDelegate;

    private System.Collections.Generic.List<GPCPlacement> myNativePlacements;
    private System.Collections.Generic.List<GPCPlacement> myFullscreenPlacements;
    private System.Collections.Generic.List<GPCPlacement> mySquareVideoPlacements;

    //The button group which holds the banner and display the image
    public Button squareGroup;

    //The title, the application's name and the text on the fake button
    public TextMeshProUGUI squareTitle;
    public TextMeshProUGUI squareAppName;
    public TextMeshProUGUI squareButton;

    //The video to display
    public VideoPlayer squareVideo;

    void Awake()
    {

        _Instance = this;

        // The lists are allocated before Init below, because the delegate's SdkReady leads to
        // CreatePlacements, which adds to them.
        myNativePlacements = new System.Collections.Generic.List<GPCPlacement>();
        myFullscreenPlacements = new System.Collections.Generic.List<GPCPlacement>();
        mySquareVideoPlacements = new System.Collections.Generic.List<GPCPlacement>();

        GPCLogs.SetLevel(GPCLogs.LogLevel.DEBUG);

        ExampleAdsDelegate adsDelegate = new ExampleAdsDelegate(this);
        // crosspromo is an inspector reference; Init receives the delegate that will report
        // readiness and ad events.
        crosspromo.Init(adsDelegate);

    }

    /// <summary>
    /// Called from the delegate's SdkReady. Each name becomes a placement, and a null result is
    /// skipped, so a name the manager rejects leaves its list without that entry.
    /// </summary>
    public void CreatePlacements()
    {
        //Create fullscreen placements
        string[] fullscreenPlacements = { "gamestart" };
        foreach (string p in fullscreenPlacements)
        {
            GPCPlacement fullscreenPlacement = crosspromo.CreateFullscreenPlacement(p);
            if (fullscreenPlacement != null)
            {
                myFullscreenPlacements.Add(fullscreenPlacement);
            }
          
        }

        string[] squareVideoPlacement = { "homescreen_square" };
        foreach (string p in squareVideoPlacement)
        {
            GPCPlacement squarePlacement = crosspromo.CreateSquareVideoPlacement(p);
            if (squarePlacement != null)
            {
                mySquareVideoPlacements.Add(squarePlacement);
            }
            
        }       
    }

    #region FullscreenVideo
    /// <summary>
    /// Shows the first fullscreen placement named gamestart; if creation failed or the SDK is not
    /// ready yet, the loop finds nothing and no ad is shown.
    /// </summary>
    public void ShowFullScreenVideo()
    {
        for (int i = 0; i < myFullscreenPlacements.Count; i++)
        {
            if (myFullscreenPlacements[i].GetName().Equals("gamestart"))
            {
                crosspromo.ShowInterstitial(myFullscreenPlacements[i]);
                break;
            }
        }
    }
    #endregion

    #region Square video

    /// <summary>
    /// Stops at the first placement named homescreen_square, so only one square video starts per
    /// call.
    /// </summary>
    public void OnSquareVideoCall()
    {
        for (int i = 0; i < mySquareVideoPlacements.Count; i++)
        {
            if (mySquareVideoPlacements[i].GetName().Equals("homescreen_square"))
            {
                ShowSquareVideo(mySquareVideoPlacements[i]);
                break;
            }
        }
    }

    /// <summary>
    /// Hides the panel that PlayVideo activated.
    /// </summary>
    public void CloseSquareVideo()
    {
        squareGroup.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns without touching the UI when the manager has no infos for the placement.
    /// </summary>
    private void ShowSquareVideo(GPCPlacement squarePlacement)
    {
        GPCPlacement.SquareInfos sqInfos = crosspromo.GetSquareVideoInfos(squarePlacement);
        if (sqInfos == null)
            return;
        squareTitle.text = sqInfos.title;
        squareAppName.text = sqInfos.app_name;
        squareButton.text = sqInfos.button;

        // Clearing first keeps a single click handler per showing; otherwise each call would stack
        // another HandleVideoClick listener.
        squareGroup.onClick.RemoveAllListeners();

        // The lambda captures this call's sqInfos, so a click reports the video currently shown.
        squareGroup.onClick.AddListener(() =>
        {
            crosspromo.HandleVideoClick(sqInfos);
        });
        StartCoroutine(PlayVideo(sqInfos));
    }

    private IEnumerator PlayVideo(GPCPlacement.SquareInfos sqInfos)
    {
        RawImage image = squareVideo.GetComponent<RawImage>();
        AudioSource audioSource = squareVideo.GetComponent<AudioSource>();

        // Routes audio track 0 to the AudioSource on the same object before preparing, so the
        // track plays through that source.
        squareVideo.EnableAudioTrack(0, true);
        squareVideo.SetTargetAudioSource(0, audioSource);
        squareVideo.url = sqInfos.video_url;
        squareVideo.Prepare();

        // The panel is shown at zero scale while the video prepares, and running tweens on it are
        // killed first so an earlier pop-in cannot resize it.
        squareGroup.gameObject.SetActive(true);
        Go.killAllTweensWithTarget(squareGroup.transform);
        squareGroup.transform.localScale = Vector3.zero;

        // Waits one frame at a time; the null check ends the loop if the VideoPlayer is destroyed
        // meanwhile.
        while (squareVideo != null && !squareVideo.isPrepared)
            yield return null;


        // Pops the panel from scale 0 to 1 over 0.6 seconds with an elastic ease; this runs even
        // when the player was destroyed, since the check comes after it.
        Go.to(squareGroup.transform, 0.6f, new GoTweenConfig()
             .scale(1f, false)
             .setEaseType(GoEaseType.ElasticOut));

        if (squareVideo == null)
            yield break;

        // The player's texture is shown through the RawImage, and a white color leaves it
        // untinted.
        image.texture = squareVideo.texture;
        image.color = Color.white;

        squareVideo.Play();
        audioSource.Play();

    }
    #endregion
}
