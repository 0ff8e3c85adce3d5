/*
 * Base for HUD panels that show or hide themselves as the game session's state changes. Init must
 * run first: it stores the session and subscribes OnStateChange, and OnDestroy later unsubscribes
 * it. On each state change, the panel's active flag is toggled only if IsRequiredState's answer
 * differs from it. After the toggle, OnActivated or OnDeactivated is called.
 */
using pelvotro.pangolin.events;
using UnityEngine;

public abstract class BaseHUD : BaseDialog
{
    public GameSessionModel GameSession { get; protected set; }

    public virtual void Init(GameSessionModel gameSession)
    {
        GameSession = gameSession;
        GameSession.OnStateChanged.AddListener(OnStateChange);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Init may never have run, so there may be no session to unsubscribe from.
        if (GameSession != null)
        {
            GameSession.OnStateChanged.RemoveListener(OnStateChange);
        }
    }

    protected virtual void OnStateChange(GameSessionModel.GameState newState)
    {
        bool isActive = IsRequiredState(newState);
        // Repeated states that leave visibility unchanged do nothing, so OnActivated runs once per
        // hide-to-show transition.
        if (isActive != gameObject.activeSelf)
        {
            gameObject.SetActive(isActive);
            if (isActive)
            {
                OnActivated();
            }
            else
            {
                OnDeactivated();
            }
        }
    }

    public abstract bool IsRequiredState(GameSessionModel.GameState state);
    public abstract void OnActivated();
    public virtual void OnDeactivated() { }
}
