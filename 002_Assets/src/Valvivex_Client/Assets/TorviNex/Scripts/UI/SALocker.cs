using System;
using System.Collections.Generic;

/// <summary>
/// Counts who holds a lock: Retain() hands out a token, and the lock stays on until every token is released.
/// StartedLock fires when the first token is taken, FullyReleased when the last one is given back.
/// </summary>
public class SALocker
{
    public class LockToken
    {
        internal SALocker Owner;

        public bool IsReleased { get; private set; }

        public void Release()
        {
            if (IsReleased)
            {
                return;
            }

            IsReleased = true;
            var owner = Owner;
            Owner = null;
            if (owner != null)
            {
                owner.Remove(this);
            }
        }
    }

    protected readonly List<LockToken> tokens = new List<LockToken>();

    public event Action StartedLock;
    public event Action FullyReleased;

    public SALocker()
    {
    }

    public SALocker(Action onRetained, Action onFullyReleased)
    {
        StartedLock += onRetained;
        FullyReleased += onFullyReleased;
    }

    public bool Unlocked
    {
        get { return tokens.Count == 0; }
    }

    public LockToken Retain()
    {
        return Add(new LockToken());
    }

    protected T Add<T>(T token) where T : LockToken
    {
        token.Owner = this;
        tokens.Add(token);
        if (tokens.Count == 1 && StartedLock != null)
        {
            StartedLock();
        }
        return token;
    }

    private void Remove(LockToken token)
    {
        if (tokens.Remove(token) && tokens.Count == 0 && FullyReleased != null)
        {
            FullyReleased();
        }
    }
}
