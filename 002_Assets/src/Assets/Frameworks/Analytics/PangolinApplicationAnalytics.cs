using System;

/// <summary>
/// Implements the few application-specific methods required by BaseApplicationAnalytics
/// for event and parameter recording.
/// </summary>
public class PangolinApplicationAnalytics : BaseApplicationAnalytics
{
    private String regionCached;
    private String languageCached;

    public override float GetScreenDpi()
    {
        return App.DPI;
    }

    public override string GetAppVersion()
    {
        return "1.39.1.5667";
    }    

    public override Boolean ShouldSendAnalytics()
    {
        NetworkManager network = App.Instance != null ? App.Instance.Network : null;
        return (network == null || network.State == NetworkManager.NetworkState.Connected || !App.Instance.IsGameActive);
    }

    public override String GetLanguageID()
    {
        if (String.IsNullOrEmpty(languageCached))
        {
            #if UNITY_IPHONE
            try
            {
                languageCached = PreciseLocale.GetLanguageID();
            }
            catch (Exception e)
            {
                Logger.ErrorCh("PreciseLocale", (object) "Precise locale failed to GetLanguageID: ", e);
            }

            if (String.IsNullOrEmpty(languageCached))
            {
                try
                {
                    languageCached = LocaleKeyMap.GetSystemIso6391Key();
                }
                catch (Exception e)
                {
                    Logger.ErrorCh("PreciseLocale", (object) "LocaleKeyMap.GetSystemIso6391Key failed:", e);
                }

                if (String.IsNullOrEmpty(languageCached))
                {
                    languageCached = "Unknown";
                }
            }
            #else
            languageCached = LocaleKeyMap.GetSystemIso6391Key();
            #endif
        }
        
        return languageCached;
    }

    public override string GetRegion()
    {
        if (String.IsNullOrEmpty(regionCached))
        {
            #if UNITY_IPHONE
            try
            {
                regionCached = PreciseLocale.GetRegion();
            }
            catch (Exception e)
            {
                Logger.ErrorCh("PreciseLocale", (object) "Precise locale failed to GetRegion: ", e);
            }
            #elif !UNITY_STANDALONE && !UNITY_WEBGL
			UnityEngine.AndroidJavaClass localeCls = new UnityEngine.AndroidJavaClass("java.util.Locale");
            UnityEngine.AndroidJavaObject deviceLocale = localeCls.CallStatic<UnityEngine.AndroidJavaObject>("getDefault");
 
			if(deviceLocale != null){
				string country = deviceLocale.Call<string>("getCountry");

				int begin = country.LastIndexOf('_');

                if (begin >= 0)
                {
                    int end = country.Length;
                    if (country.Length > begin + 1)
                    {
                        regionCached = country.Substring(begin + 1, end - begin - 1);
                    }
                }
                else
                {
                    regionCached = country;
                }
			}
			else
			{
				Logger.WarningCh("PreciseLocale", "Unable to determine the device locale.");
			}
            #endif
        }

        if (String.IsNullOrEmpty(regionCached))
        {
            regionCached = "Unknown";
        }
        
        return regionCached;
    }
}
