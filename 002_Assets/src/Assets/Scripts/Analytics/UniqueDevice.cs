/*
 * Provides static, lazily cached device values. Id and GetAdvertisingId both return
 * SystemInfo.deviceUniqueIdentifier. The cinta value is cached in memory, stored in PlayerPrefs
 * under a key that includes environment, and mirrored into an Android Java object created from the
 * current Unity activity.
 */
using UnityEngine;

public class UniqueDevice {
    static private string _uniqueDeviceId;
    static private string _cinta;
    static private string _token;
    /// <summary>
    /// Forms part of the PlayerPrefs key. Changing it after the first GetCinta has no effect on
    /// reads, because the value is already cached.
    /// </summary>
    public static string environment = "DEFAULT"; 
    public static string Id {
        get {
            if (_uniqueDeviceId == null) {
                _uniqueDeviceId = SystemInfo.deviceUniqueIdentifier;
            }
            return _uniqueDeviceId;
        }
    }

    static AndroidJavaObject javaCinta;

    public static AndroidJavaObject getJavaCinta() {
        if (javaCinta == null) {
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

            // Created once and reused by both GetCinta and SetCinta.
            javaCinta = new AndroidJavaObject("com.drarara.android.cinta.Cinta", currentActivity);
        }
        return javaCinta;    
    }
    
    
    public static string GetCinta() {
        if (_cinta == null) {
            _cinta = PlayerPrefs.GetString("prefs.CINTA." + environment, string.Empty);
            // An empty stored value falls back to the Java object, and the result is not written
            // back to PlayerPrefs.
            if (string.IsNullOrEmpty(_cinta)) {
                
                _cinta = getJavaCinta().Call<string>("getCinta");
                
            }
        }
        return _cinta;
    }

    public static void SetCinta(string cinta) {
        if (cinta == null) {
            // Null is stored as an empty string, which makes an uncached GetCinta ask the Java
            // object again.
            cinta = string.Empty;
        }
        _cinta = cinta;
        PlayerPrefs.SetString("prefs.CINTA." + environment, _cinta);
        getJavaCinta().Call("setCinta", _cinta);
    }

    public static string GetAdvertisingId() {
        return SystemInfo.deviceUniqueIdentifier;        
    }

    public static bool GetAdvertisingTrackingEnabled() {
        return true;
    }
}
