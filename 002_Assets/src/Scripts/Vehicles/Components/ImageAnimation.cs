/*
 * Plays a list of sprites on an Image at a fixed frame rate, with an optional fade-in and a loop
 * count. At the end it either disables or destroys itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ImageAnimation : MonoBehaviour {

	[SerializeField]
	private float FPS = 30;

	[SerializeField]
	private List<Sprite> Sprites;

	[SerializeField]
	private int Loops;

	[SerializeField]
	private bool DestroyOnComplete;

	[SerializeField]
	private bool ResetOnEnable;

	[SerializeField]
	private float FadeInDuration;

	private int Frame;
	private int LoopCount;

	private Image Iamge;
	private float Timer;

	private float TimeActive = 0;

	private float Interval { get { return 1f / FPS;} }
	/// <summary>
	/// A value of -1 loops forever; otherwise the sequence plays Loops + 1 times, so 2 gives three
	/// passes.
	/// </summary>
	public bool LoopsInfinitely { get { return Loops == -1;} }

	protected void Awake() {
		Iamge = GetComponent<Image>();
	}

	protected void OnEnable() {
		if (ResetOnEnable) {
			Reset();
		}
	}

	public void Reset() {
		TimeActive = 0;
		Timer = Interval;
		LoopCount = 0;
		Frame = 0;
		Iamge.sprite = Sprites[0];
		enabled = true;
	}

	protected void Update() {
		TimeActive += Time.deltaTime;
		// The fade still runs on the frame that crosses FadeInDuration, so the clamp lands alpha
		// at exactly 1.
		if (FadeInDuration > 0 && TimeActive - Time.deltaTime < FadeInDuration)
		{
			Color c = Iamge.color;
			c.a = Mathf.Clamp01(TimeActive / FadeInDuration);
			Iamge.color = c;
		}

		Timer -= Time.deltaTime;

		// A long frame can advance several sprites in one Update; at FPS 30 the interval is about
		// 0.033 s.
		while (Timer <= 0) {
			Timer += Interval;

			Iamge.sprite = Sprites[Frame];

			Frame+= 1;
			if (Frame >= Sprites.Count) {
				Frame -= Sprites.Count;

				if (LoopsInfinitely || LoopCount < Loops) {
					LoopCount++;
				} else {
					if (DestroyOnComplete) {
						GameObject.DestroyObject(gameObject);
						return;
					} else {
						enabled = false;
						return;
					}
				}
			}
		}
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
