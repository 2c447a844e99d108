// Stand-in for the cross-promotion SDK (UnityEngine.CrossPromo: GPCManager, GPCPlacement, GPCLogs):
// no network. It is ready at once, every placement is ready, and the square video placement
// offers one placeholder promotion whose click opens a placeholder store address.
using UnityEngine;

namespace UnityEngine.CrossPromo
{
    public static class GPCLogs
    {
        public enum LogLevel { NONE, ERROR, DEBUG }
        public static LogLevel level;
        public static void SetLevel(LogLevel logLevel) { level = logLevel; }
    }

    public class GPCPlacement
    {
        public class SquareInfos
        {
            public string title, app_name, button, video_url, store_url;
        }

        private readonly string placementName;
        internal GPCPlacement(string name) { placementName = name; }
        public string GetName() { return placementName; }
    }

    public class GPCManager : MonoBehaviour
    {
        public interface GPCDelegate
        {
            void SdkReady();
            void PlacementReady(GPCPlacement readyPlacement);
            void WillShowAd(GPCPlacement placement);
            void DidShowAd(GPCPlacement placement);
            void DidClickOnAd(GPCPlacement placement);
            void DidCloseAd(GPCPlacement placement);
        }

        private GPCDelegate listener;

        public void Init(GPCDelegate gpcDelegate)
        {
            listener = gpcDelegate;
            listener.SdkReady();
        }

        private GPCPlacement Create(string name)
        {
            GPCPlacement p = new GPCPlacement(name);
            listener.PlacementReady(p);
            return p;
        }

        public GPCPlacement CreateFullscreenPlacement(string name) { return Create(name); }
        public GPCPlacement CreateSquareVideoPlacement(string name) { return Create(name); }

        public void ShowInterstitial(GPCPlacement placement)
        {
            listener.WillShowAd(placement);
            listener.DidShowAd(placement);
            listener.DidCloseAd(placement);
        }

        public GPCPlacement.SquareInfos GetSquareVideoInfos(GPCPlacement placement)
        {
            return new GPCPlacement.SquareInfos
            {
                title = "Try this game",
                app_name = "Promoted App",
                button = "PLAY",
                video_url = "file:///promo/" + placement.GetName() + ".mp4",
                store_url = "https://store.example/promoted-app"
            };
        }

        public void HandleVideoClick(GPCPlacement.SquareInfos infos) { Application.OpenURL(infos.store_url); }
    }
}
