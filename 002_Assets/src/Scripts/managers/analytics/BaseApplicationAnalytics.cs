using UnityEngine;

/// <summary>
/// Class that encapsulates logic utilized by the analytics loggers
/// </summary>
public class BaseApplicationAnalytics
{
    public BaseApplicationAnalytics()
    {
    }

    /// <summary>
    /// Gets the screen dpi.
    /// </summary>
    /// <returns>The screen dpi.</returns>
    /// <remarks>API is to provide information about the device in which the application is running (e.g. Android)</remarks>
    public virtual float GetScreenDpi()
    {
        // Unity returns 0 when the DPI cannot be determined.
        return Screen.dpi;
    }

    /// <summary>
    /// Gets the app version.
    /// </summary>
    /// <returns>The app version.</returns>
    /// <remarks>We need to provide this because some app version numbers in iTunes are required to be numbers</remarks>
    public virtual string GetAppVersion()
    {
        // Fixed numeric value so stores that require numeric versions accept it.
        return "1";
    }

    /// <summary>
    /// Determines whether analytics events should be sent.
    /// </summary>
    /// <returns><c>true</c> if analytics events should be sent; otherwise, <c>false</c>.</returns>
    public virtual bool ShouldSendAnalytics()
    {
        // Sending is allowed by default.
        return true;
    }

    /// <summary>
    /// Gets the device's language.
    /// </summary>
    public virtual string GetLanguageID()
    {
        // Name of Unity's SystemLanguage enum value, e.g. "English", not an ISO code.
        return Application.systemLanguage.ToString();
    }

    /// <summary>
    /// Gets the device's region.
    /// </summary>
    public virtual string GetRegion()
    {
        // Fixed placeholder; no region lookup happens here.
        return "Unknown";
    }
}
