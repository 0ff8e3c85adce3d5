/*
 * Drives a results panel through show, complete and an optional outro. Activate stores whether to
 * play the outro, shows the object and triggers the intro. Complete clears IsActive and starts
 * CompleteSequence. When PlayOutro is set, that sequence waits up to PostCompleteWait seconds, or
 * until a fresh tap. It then sets IsComplete and either triggers the outro or, if none is
 * assigned, hides the object.
 */
using System.Collections;
using pelvotro.pangolin;
using UnityEngine;

public class BaseResults : MonoBehaviour
{
	public UIAnimSequence IntroSequence;
	public UIAnimSequence OutroSequence;

	public bool IsActive { get; private set; }
	public bool IsComplete { get; private set; }
	public bool PlayOutro { get; private set; }
	public float PostCompleteWait = 1.5f;

	protected GameSessionModel GameSession;

	public virtual void Init(GameSessionModel gameSessionModel)
	{
		this.GameSession = gameSessionModel;
		this.IsComplete = false;
	}

	public virtual void Activate(bool playOutro = true)
	{
		this.PlayOutro = playOutro;
		this.gameObject.SetActive(true);
		this.IsActive = true;
		this.IsComplete = false;
		if (this.IntroSequence != null)
		{
			this.IntroSequence.OnTriggerSequence();
		}
	}

	public virtual void Complete()
	{
		this.IsActive = false;
		this.StartProfiledCoroutine("CompleteSequence", CompleteSequence());
	}

	protected IEnumerator CompleteSequence()
	{
		float duration = 0;
		bool canSkip = false;

		if (this.PlayOutro)
		{
			while (duration < this.PostCompleteWait)
			{
				duration += Time.deltaTime;

				// Initial Time goes down which causes it to skip no touch.
				if (!canSkip && !Input.GetMouseButton(0))
				{
					canSkip = true;
				}

				if (canSkip && Input.GetMouseButton(0))
				{
					break;
				}

				yield return null;
			}
		}

		// IsComplete is set even when PlayOutro is false, and then no wait happens and the object
		// stays visible.
		this.IsComplete = true;

		if (this.PlayOutro)
		{
			if (this.OutroSequence != null)
			{
				this.OutroSequence.OnTriggerSequence();
			}
			else
			{
				this.gameObject.SetActive(false);
			}
		}
	}
}
