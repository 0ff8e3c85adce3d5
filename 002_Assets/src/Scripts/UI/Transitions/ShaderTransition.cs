using pelvotro.unityui;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives the shader's _Cutoff from 0 to 1 over Duration seconds while fading in, and back to 0
/// while fading out. It uses scaled time, so it stalls when timeScale is 0.
/// </summary>
public class ShaderTransition : SAUITransition
{
    /// <summary> the texture to use for the swipe, where the white parts change first, then the black ones.</summary>
    [SerializeField]
    Texture EffectTexture;

    /// <summary> the duration of the tranistion, in seconds </summary>
    public float Duration = 1f;

    /// <summary> Private values for tracking the progress of the transition. </summary>
    private float SwipeValue;
    /// <summary> The material that has the transition shader on it. </summary>
    private Material EffectMaterial;

    /// <summary>
    /// Acquires the material being used and sets the swipe texture before the first frame update..
    /// </summary>
    protected override void Start()
    {
        base.Start();

        // A non-positive duration becomes 1, so the cutoff division never divides by zero.
        if (Duration <= 0)
        {
            Duration = 1;
        }

        EffectMaterial = GetComponent<Image>().material;
        EffectMaterial.SetTexture("_TransitionTex", EffectTexture);
        
    }

    /// <summary> resets teh values to fade in.</summary>
    protected override void DoFadeIn(bool instantly)
    {
        SwipeValue = 0f;
    }

    /// <summary> Set the swipe value to max duration so it swipes out.</summary>
    protected override void DoFadeOut(bool instantly)
    {
        SwipeValue = Duration;
    }

    public override void FastForward()
    {
        base.FastForward();
        // Jumps straight to the end value of whichever fade is running and reports it as finished.
        if (State == SAUITranstionState.FADING_IN)
            {
                SwipeValue = Duration;
                OnFadedIn();

            }
        else if (State == SAUITranstionState.FADING_OUT)
            {
                SwipeValue = 0f;
                OnFadedOut();
            }
    }

    void Update()
    {
        // if you're the one fading
        if (State == SAUITranstionState.FADING_IN)
        {
            // swipe value is less than duratino of swipe 
            if (SwipeValue < Duration)
            {
                // increment value by frame time
                SwipeValue += Time.deltaTime;

                // if its above or equal to duration, set it to max duration and say we're done.
                if (SwipeValue >= Duration)
                {
                    // Clamped so the last frame's overshoot never pushes the cutoff past 1.
                    SwipeValue = Duration;
                    OnFadedIn();
                }
            }

        }
        // if we're fading out, do the same thing but in reverse.
        else if (State == SAUITranstionState.FADING_OUT)
        {
            if (SwipeValue > 0f)
            {
                SwipeValue -= Time.deltaTime;

                // done, set it back to 0 and say we're done.
                if (SwipeValue <= 0f)
                {
                    SwipeValue = 0f;
                    OnFadedOut();
                }
            }
        }

        // when we're all done, set the cutoff blackaopet thing on the material to samplee how far along the swipe is.
        EffectMaterial.SetFloat("_Cutoff", SwipeValue / Duration);

    }
}
