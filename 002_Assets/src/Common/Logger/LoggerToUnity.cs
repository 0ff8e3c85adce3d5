/*
 * Forwards each Loggable call to UnityEngine.Debug, with the arguments formatted by
 * Logger.GetStringOf. Warn goes to LogWarning and Error goes to LogError. Log, Debug and Info all
 * use plain Debug.Log, so Unity's console cannot tell those three apart. The channel variants put
 * "[channel] " in front of the text through WithChannel.
 */
using UnityEngine;

/// <summary>
/// Writes the Logger's lines to Unity's log, the channel in front.
/// </summary>
public class LoggerToUnity : Loggable
{
    /// <summary>
    /// There is nothing to set up or release, so Init and Destroy are empty.
    /// </summary>
    public void Init()
    {
    }

    public void Destroy()
    {
    }

    public void Log(params object[] objects)
    {
        UnityEngine.Debug.Log(Logger.GetStringOf(objects));
    }

    public void Debug(params object[] objects)
    {
        UnityEngine.Debug.Log(Logger.GetStringOf(objects));
    }

    public void Warn(params object[] objects)
    {
        UnityEngine.Debug.LogWarning(Logger.GetStringOf(objects));
    }

    public void Info(params object[] objects)
    {
        UnityEngine.Debug.Log(Logger.GetStringOf(objects));
    }

    public void Error(int errorCode, params object[] objects)
    {
        // The error code comes first here but last, in parentheses, in ErrorCh: code 7 with "boom"
        // gives "7 boom" here and "[net] boom (7)" there.
        UnityEngine.Debug.LogError(errorCode + " " + Logger.GetStringOf(objects));
    }

    public void LogCh(string channel, params object[] objects)
    {
        UnityEngine.Debug.Log(WithChannel(channel, objects));
    }

    public void DebugCh(string channel, params object[] objects)
    {
        UnityEngine.Debug.Log(WithChannel(channel, objects));
    }

    public void InfoCh(string channel, params object[] objects)
    {
        UnityEngine.Debug.Log(WithChannel(channel, objects));
    }

    public void WarnCh(string channel, params object[] objects)
    {
        UnityEngine.Debug.LogWarning(WithChannel(channel, objects));
    }

    public void ErrorCh(string channel, int errorCode, params object[] objects)
    {
        UnityEngine.Debug.LogError(WithChannel(channel, objects) + " (" + errorCode + ")");
    }

    private static string WithChannel(string channel, object[] objects)
    {
        return "[" + channel + "] " + Logger.GetStringOf(objects);
    }
}
