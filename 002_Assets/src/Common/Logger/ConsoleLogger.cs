/*
 * Writes every log call to the console with a local time prefix. Warnings, errors and fatals go to
 * standard error; the rest go to standard output. The channel variants prefix the upper-cased
 * channel and a tab. Error codes are accepted but ignored.
 */
using System;

public class ConsoleLogger : Loggable
{
    public ConsoleLogger()
    {
    }

    public void Init()
    {
    }

    public void Destroy()
    {
    }

    public void Log(params object[] objects)
    {
        Console.WriteLine(getLog(objects));
    }

    public void Debug(params object[] objects)
    {
        Console.WriteLine(getLog(objects));
    }

    public void Warn(params object[] objects)
    {
        Console.Error.WriteLine(getLog(objects));            
    }

    public void Info(params object[] objects)
    {
        Console.WriteLine(getLog(objects));
    }

    public void Error(int errorCode, params object[] objects)
    {
        Console.Error.WriteLine(getLog(objects));            
    }

    public void LogCh(string channel, params object[] objects)
    {
        Console.WriteLine(channel.ToUpper() + ":\t" + getLog(objects));             
    }

    public void DebugCh(string channel, params object[] objects)
    {
        Console.WriteLine(channel.ToUpper() + ":\t" + getLog(objects));           
    }

    public void InfoCh(string channel, params object[] objects)
    {
        Console.WriteLine(channel.ToUpper() + ":\t" + getLog(objects));
    }

    public void WarnCh(string channel, params object[] objects)
    {
        Console.Error.WriteLine(channel.ToUpper() + ":\t" + getLog(objects));            
    }

    public void ErrorCh(string channel, int errorCode, params object[] objects)
    {
        Console.Error.WriteLine(channel.ToUpper() + ":\t" + getLog(objects));
    }

    public void FatalCh(string channel, int errorCode, params object[] objects)
    {
        Console.Error.WriteLine(channel.ToUpper() + ":\t" + getLog(objects));
    }

    public string getLog(params object[] objects)
    {
        // "H:mm:ss" is a 24-hour clock without a leading zero on the hour, so a call at 09:05:03
        // with ("a", 1) gives "9:05:03 a 1".
        return DateTime.Now.ToString("H:mm:ss") + " " + Logger.GetStringOf(objects);
    }
}
