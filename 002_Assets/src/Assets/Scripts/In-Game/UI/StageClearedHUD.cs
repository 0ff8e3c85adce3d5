/*
 * A HUD for the StageComplete state that fills the boss portraits, defeat text and boss name from
 * the league room, swaps the car loop sound for the death sound and plays its animation. Once the
 * animation stops, it moves the session to Finished after Duration seconds or on a click.
 */
using UnityEngine;
using UnityEngine.UI;

public class StageClearedHUD : BaseHUD
{
    public UIAnimSequence Sequence;
    public Image Character;
    public Image CharacterGrey;
    public Text DefeatText;
    public Text BossName;

    float Timer;
    public float Duration = 2.5f;

    public override bool IsRequiredState(GameSessionModel.GameState state)
    {
        return state == GameSessionModel.GameState.StageComplete;
    }

    public override void OnActivated()
    {
        var leagueRoomTemplate = GameSession.LeagueRoom;
        ResourceCache.LoadSpriteIntoImage(leagueRoomTemplate.BossPortrait, Character);
        ResourceCache.LoadSpriteIntoImage(leagueRoomTemplate.BossPortrait, CharacterGrey);
        DefeatText.text = Lang.Tran(leagueRoomTemplate.Complete);
        BossName.text = Lang.Tran(leagueRoomTemplate.BossName);

        App.Instance.Sound.Stop("car_loop_01");
        App.Instance.Sound.Play("player_death");

        Sequence.OnTriggerSequence();
    }

    protected override void Update()
    {
        base.Update();

        // The timer runs only while the animation is not playing. With the default Duration, the
        // state advances 2.5 seconds after the animation stops.
        if (!Sequence.IsPlaying() && Timer < Duration)
        {
            Timer += Time.deltaTime;
        }
        else if (Timer >= Duration)
        {
            NextState();
        }

        if (!Sequence.IsPlaying())
        {
            if (Input.GetMouseButtonDown(0))
            {
                NextState();
            }
        }
    }

    void NextState()
    {
        // The state check makes repeated calls harmless once the session has left StageComplete.
        if (GameSession.State == GameSessionModel.GameState.StageComplete)
        {
            GameSession.SetState(GameSessionModel.GameState.Finished);
        }
    }
}
