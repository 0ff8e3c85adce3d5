/*
 * Drives an obstacle's warning and laser indicators from runner distances: each Tick picks one of
 * five states, and SetState toggles the two roots and plays a sound on entering Warning or
 * Imminent.
 */
using pelvotro.unityui;
using UnityEngine;

public class WarningForeshadowView : ForeshadowView
{
    public enum WarningState
    {
        None, Warning, Lazer, Imminent, Done
    }
    public WarningState State { get; private set; }

    public GameObject WarningRoot;
    public GameObject LazerRoot;

    public float MaxDistance = 900000;

    protected override void Start()
    {
        base.Start();
        // State already defaults to None, so this call returns early; the two SetActive calls
        // below are what hide both roots at start.
        SetState(WarningState.None);
        WarningRoot.SetActive(false);
        LazerRoot.SetActive(false);
    }

    public void SetState(WarningState state)
    {
        // Repeated states return here, so each sound plays once per transition rather than every
        // tick.
        if (State == state) return;
        State = state;

        switch (State)
        {
            case WarningState.Warning:
                WarningRoot.SetActive(true);
                LazerRoot.SetActive(false);
                App.Instance.Sound.Play("alert");
                UpdateSprite();
                break;
            case WarningState.Lazer:
                WarningRoot.SetActive(true);
                LazerRoot.SetActive(true);
                break;
            case WarningState.Imminent:
                WarningRoot.SetActive(false);
                LazerRoot.SetActive(true);
                App.Instance.Sound.Play("Rocket");
                break;
            case WarningState.Done:
                WarningRoot.SetActive(false);
                LazerRoot.SetActive(false);
                break;
        }
    }

    public override void Tick(float deltaTime)
    {
        base.Tick(deltaTime);
        // Branches run from farthest to nearest. With ForeshadowRunner.Distance 100 and lockOffset
        // 50: Runner 160 gives Warning, 120 gives Lazer, 50 gives Imminent, and 0 or below gives
        // Done.
        if (Model.Runner.Distance >= Model.ForeshadowRunner.Distance + Model.Definition.lockOffset)
        {
            // At or past MaxDistance the state stays as it was.
            if (Model.Runner.Distance < MaxDistance)
            {
                SetState(WarningState.Warning);
            }
        }
        else if (Model.Runner.Distance >= Model.ForeshadowRunner.Distance)
        {
            SetState(WarningState.Lazer);
        }
        else if (Model.Runner.Distance > 0)
        {
            SetState(WarningState.Imminent);
        }
        else
        {
            SetState(WarningState.Done);
        }
    }
}
