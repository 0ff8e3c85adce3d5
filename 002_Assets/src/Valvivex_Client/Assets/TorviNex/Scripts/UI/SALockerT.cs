using System;

/// <summary>
/// A lock whose tokens are of type T, so the holders can be reached through them.
/// </summary>
public class SALocker<T> : SALocker where T : SALocker.LockToken, new()
{
    public new T Retain()
    {
        return Add(new T());
    }

    public void ForEachLockToken(Action<T> action)
    {
        foreach (T token in tokens.ToArray())
        {
            if (!token.IsReleased)
            {
                action(token);
            }
        }
    }

    public void ReleaseAll()
    {
        foreach (var token in tokens.ToArray())
        {
            token.Release();
        }
    }
}
