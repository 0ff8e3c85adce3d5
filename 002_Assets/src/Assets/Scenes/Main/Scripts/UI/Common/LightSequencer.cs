/*
 * Lights a set of vehicle lights one by one or puts them all out at once. It drives the sprite
 * lights and, once CopyAsUIFrom has run, their UI copies, matching them by index. PowerOn and
 * PowerOff each stop any sequence still running, so the last call wins. SetLight skips indices
 * past either array's end and skips null entries, so the two arrays may differ in length.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace pelvotro.pangolin.ui
{
    /// <summary>
    /// A vehicle's lights: lit one after another on PowerOn, put out together on PowerOff. On a vehicle prefab
    /// the lights are sprites; CopyAsUIFrom makes UI images of another sequencer's lights, placed where they
    /// sit on the vehicle's sprite.
    /// </summary>
    public class LightSequencer : MonoBehaviour
    {
        public SpriteRenderer[] Lights = new SpriteRenderer[0];
        public float StepTime = 0.1f;

        private Image[] uiLights = new Image[0];

        public void PowerOn()
        {
            StopAllCoroutines();
            // A coroutine cannot start on an inactive or disabled object, so in that case the
            // lights are switched on at once instead.
            if (isActiveAndEnabled)
            {
                StartCoroutine(PowerOnTask());
            }
            else
            {
                SetAll(true);
            }
        }

        public void PowerOff()
        {
            StopAllCoroutines();
            SetAll(false);
        }

        public void CopyAsUIFrom(Image uiLightPrefab, LightSequencer source, SpriteRenderer vehicleSprite)
        {
            StepTime = source.StepTime;
            // One UI image per source light, index for index, so SetLight drives both.
            uiLights = new Image[source.Lights.Length];
            for (int i = 0; i < source.Lights.Length; i++)
            {
                var light = source.Lights[i];
                var image = Instantiate(uiLightPrefab, transform, false);
                var anchor = new Vector2(0.5f, 0.5f);
                if (light != null)
                {
                    image.sprite = light.sprite;
                    image.color = light.color;
                    if (vehicleSprite != null && vehicleSprite.sprite != null)
                    {
                        Bounds bounds = vehicleSprite.sprite.bounds;
                        Vector3 local = vehicleSprite.transform.InverseTransformPoint(light.transform.position);
                        // The anchor is the light's position as a fraction of the sprite's bounds.
                        // With bounds min.x -1 and size.x 2, a light at local x 0.5 gets anchor x
                        // 0.75. Without a vehicle sprite the anchor stays at the centre.
                        anchor = new Vector2((local.x - bounds.min.x) / bounds.size.x, (local.y - bounds.min.y) / bounds.size.y);
                    }
                }
                image.rectTransform.anchorMin = anchor;
                image.rectTransform.anchorMax = anchor;
                image.rectTransform.anchoredPosition = Vector2.zero;
                // New UI lights start off until PowerOn.
                image.enabled = false;
                uiLights[i] = image;
            }
        }

        private IEnumerator PowerOnTask()
        {
            // The loop runs over the longer array. With StepTime 0.1 and four lights, the lights
            // come on at 0, 0.1, 0.2 and 0.3 seconds.
            for (int i = 0; i < Mathf.Max(Lights.Length, uiLights.Length); i++)
            {
                SetLight(i, true);
                yield return new WaitForSeconds(StepTime);
            }
        }

        private void SetAll(bool on)
        {
            for (int i = 0; i < Mathf.Max(Lights.Length, uiLights.Length); i++)
            {
                SetLight(i, on);
            }
        }

        private void SetLight(int index, bool on)
        {
            if (index < Lights.Length && Lights[index] != null)
            {
                Lights[index].enabled = on;
            }
            if (index < uiLights.Length && uiLights[index] != null)
            {
                uiLights[index].enabled = on;
            }
        }
    }
}
