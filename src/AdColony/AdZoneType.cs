#if UNITY_EDITOR || UNITY_ANDROID

namespace AdColony
{
	public enum AdZoneType
	{
		AdColonyZoneTypeInterstitial = 0,
		AdColonyZoneTypeBanner = 1,
		AdColonyZoneTypeNative = 2
	}
}
#endif
