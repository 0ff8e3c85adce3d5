/*
 * Plays a list of sprites on the attached SpriteRenderer at FPS frames per second, and can fade
 * its alpha in from zero over FadeInDuration seconds. Reset rewinds the frame, loop and fade state
 * and re-enables the component; OnEnable calls it when ResetOnEnable is set, and OnPoolAwake calls
 * it when the object is taken from a GameObjectPool. Update advances frames on a countdown timer.
 * When the loops run out, it either releases the object back to the pool or disables itself, which
 * stops Update.
 */
using System.Collections.Generic;
using pelvotro.utils;
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class SpriteAnimation : MonoBehaviour, IPoolableGameObject
{
    [SerializeField] private List<Sprite> Sprites;
    /// <summary>
    /// Counts extra passes after the first one. With Loops = 2, the first two wraps raise LoopCount
    /// to 1 and then 2, and the third wrap ends the animation, so three passes play in all. A value
    /// of -1 loops forever.
    /// </summary>
    [SerializeField] private int Loops;
    [SerializeField] private bool DestroyOnComplete;
    [SerializeField] private bool ResetOnEnable;
    /// <summary>
    /// Zero or less turns the fade off and leaves the renderer's alpha untouched.
    /// </summary>
    [SerializeField] private float FadeInDuration = 0;

    [SerializeField] private float FPS = 30;
    private int Frame;
    private int LoopCount;
    private SpriteRenderer Sprite;
    private float Timer;
    private float TimeActive;
    public PooledGameObject PooledObject { get; private set; }

    /// <summary>
    /// Seconds per frame: 30 FPS gives about 0.0333 s.
    /// </summary>
    private float Interval => 1 / FPS;


    protected void Awake()
    {
        Sprite = GetComponent<SpriteRenderer>();
    }

    protected void OnEnable()
    {
        if (ResetOnEnable)
        {
            Reset();
        }
    }

    public void Reset()
    {
        TimeActive = 0;
        Timer = Interval;
        LoopCount = 0;
        Frame = 0;
        Sprite.sprite = Sprites[0];
        enabled = true;
    }


    protected void Update()
    {
        TimeActive += Time.deltaTime;
        // The check uses the time before this frame, so the frame that crosses the end of the fade
        // still writes the clamped alpha of 1.
        if (FadeInDuration > 0 && TimeActive - Time.deltaTime < FadeInDuration)
        {
            var c = Sprite.color;
            c.a = Mathf.Clamp01(TimeActive / FadeInDuration);
            Sprite.color = c;
        }

        Timer -= Time.deltaTime;
        // Catches up when a frame runs longer than Interval: at 30 FPS a 0.1 s frame steps through
        // three sprites in one Update.
        while (Timer <= 0)
        {
            Timer += Interval;
            
            Sprite.sprite = Sprites[Frame];
            
            // Goto next frame
            if (++Frame >= Sprites.Count)
            {
                Frame -= Sprites.Count;
                
                if (LoopsInfinitely || LoopCount < Loops)
                {
                    ++LoopCount;
                }
                else if (DestroyOnComplete)
                {
                    // Returns straight away because the object has just gone back to the pool.
                    GameObjectPool.Release(this);
                    return;
                }
                else
                {
                    enabled = false;
                    return;
                }
            }
        }
    }

    public bool LoopsInfinitely => Loops == -1;


    GameObject IPoolableGameObject.gameObject => gameObject;

    /// <summary>
    /// Looks up the PooledGameObject only the first time, then restarts the animation.
    /// </summary>
    public void OnPoolAwake()
    {
        if (PooledObject == null)
        {
            PooledObject = GetComponent<PooledGameObject>();
        }

        Reset();
    }

    public void OnPoolSleep()
    {
    }

    public int GetFrameCount()
    {
        return Sprites.Count;
    }

    public void SetFPS(float fps)
    {
        FPS = fps;
    }
}
