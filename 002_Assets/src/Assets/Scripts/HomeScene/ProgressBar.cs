/*
 * Fill bar whose Value sets the foreground fill amount and recolours the foreground from the
 * gradient at the same point.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressBar : MonoBehaviour
{
    public Image BG;
    public Image FG;
    public Gradient Gradient;

    public float Value
    {
        get
        {
            return FG.fillAmount;
        }
        set
        {
            FG.fillAmount = value;
            FG.color = Gradient.Evaluate(value);
        }
    }
}
