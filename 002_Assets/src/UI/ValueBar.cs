/*
 * Drives an image's fill amount and colour from two supplied getters, polling them every frame and
 * tweening only when either result changes. Nothing happens until both getters are set, and
 * setting either one while the other exists tweens at once.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A UI control that can show health or temperature value bar
/// </summary>
public class ValueBar : MonoBehaviour
{
	public Image FillImage;
	public Gradient[] ColorGradients;

	public Func<float> ValueGetter { get; private set; }
	public Func<int> GradientGetter { get; private set; }

	private float LastValue = -1;
	private int LastGradient = -1;
	
	public void SetValueGetter(Func<float> valueGetter)
	{
		ValueGetter = valueGetter;
		if (ValueGetter != null && GradientGetter != null)
		{
			Refresh(ValueGetter(), GradientGetter());
		}
	}

	internal void SetGradientSetter(Func<int> gradientGetter)
	{
		GradientGetter = gradientGetter;
		if (ValueGetter != null && GradientGetter != null)
		{
			Refresh(ValueGetter(), GradientGetter());
		}
	}

	// Update is called once per frame
	void Update()
	{
		Refresh();

	}

	public void Refresh(bool checkLast = true)
	{
		if (ValueGetter != null && GradientGetter != null)
		{
			float value = ValueGetter();
			int gradient = GradientGetter();
			// Passing false skips the comparison and forces a fresh tween even when the value and
			// gradient are unchanged.
			if (!checkLast || value != LastValue || gradient != LastGradient)
			{
				Refresh(value, gradient);
				LastValue = value;
				LastGradient = gradient;
			}
		}
	}

	private void Refresh(float value, int gradient)
	{
		// Colour is read at 1 - value, so a full bar of 1 takes the gradient's start colour and an
		// empty bar takes its end colour.
		FillImage.DOColor(ColorGradients[gradient].Evaluate(1 - value), 0.25f);
		FillImage.DOFillAmount(value, 0.45f);
	}
}
