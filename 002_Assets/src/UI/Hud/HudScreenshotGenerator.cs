/*
 * A MonoBehaviour whose per-frame Update has an empty body.
 */
using UnityEngine;

public class ScreenshotTaker : MonoBehaviour
{
    private void Update()
    {
    }
}
