// Stand-in for the PreciseLocale plugin: language and region read from the OS locale
// (CultureInfo.CurrentCulture) instead of the phone's settings.
using System.Globalization;

public static class PreciseLocale
{
    public static string GetLanguage() { return CultureInfo.CurrentCulture.TwoLetterISOLanguageName; }

    public static string GetRegion()
    {
        try { return new RegionInfo(CultureInfo.CurrentCulture.Name).TwoLetterISORegionName; }
        catch (System.ArgumentException) { return ""; }
    }
}
