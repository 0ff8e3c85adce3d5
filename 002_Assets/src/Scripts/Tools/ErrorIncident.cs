public class ErrorIncident
{
    /// error code as defined by server error code
    public int ErrorCode;

    /// error message to show player
    public string FriendlyMessage;

    /// override for popup button text - null means "OK"
    public string FriendlyButtonText;

    /// debug message
    public string DebugMessage;

    /// can the player continue by pressing OK/restart?
    public bool CanContinue; 

    /// should show up as an error in debug console?
    public bool IsCritical = true;

    /// should traces go to console as error, not warning
    public bool LogAsError = true;

    public ErrorIncident (int errorCode, string friendlyMessage = null, string debugMessage = null)
    {
        ErrorCode = errorCode;
        FriendlyMessage = friendlyMessage;
        DebugMessage = debugMessage;
        // Only code 21001 is non-critical. Every other code is forced critical, whatever the field
        // default.
        IsCritical = ErrorCode == 21001 ? false : true;
    }

    public virtual string GetLogString()
    {
        // Null messages concatenate as empty text, so the string is always well formed.
        return FriendlyMessage + " [errorCode= " + ErrorCode + ", DebugMessage= " + DebugMessage + "]";
    }
}
