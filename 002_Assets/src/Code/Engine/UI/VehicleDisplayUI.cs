/*
 * Shows a vehicle as UI graphics: each Set path resolves a vehicle prefab and a UI material from
 * its inputs, then applies one material and one sprite to every assigned image, mesh fragment and
 * shadow, and rebuilds UI copies of the prefab's light sequencers. The material comes first from a
 * configured UI material, then from the prefab sprite renderer's shared material, and otherwise
 * from the default UI graphic material. SetAsync does the same work as a coroutine, spreading the
 * prefab load and colour setup across frames. LightsOn and LightsOff act on whatever sequencers
 * the last Set created.
 */
using System.Collections;
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;
using pelvotro.pangolin.Util;
using pelvotro.pangolin.View;
using System.Collections.Generic;
using pelvotro.pangolin.ui.Garage;
using UnityEngine;
using UnityEngine.UI;

namespace pelvotro.pangolin.ui
{
    public class VehicleDisplayUI : MonoBehaviour
    {
        [SerializeField]
        UnityEngine.UI.Image vehicleSprite;

        /// <summary>
        /// Receives the same material and sprite as vehicleSprite; a null array is skipped.
        /// </summary>
        [SerializeField]
        UnityEngine.UI.Image[] vehicleSprites;
        
        [SerializeField]
        VertexMaskedImage[] vehicleImages;

        [SerializeField]
        UnityEngine.UI.Image vehicleShadowSprite;

        [SerializeField]
        UnityEngine.UI.Image vehicleSprayMask;

        /// <summary>
        /// SetMaterial and SetSprite iterate this array without a null check, so it must be
        /// assigned, even if empty; null entries are skipped.
        /// </summary>
        [SerializeField]
        VehicleMeshFragments[] vehicleFragments;
        
        /// <summary>
        /// Template handed to each UI light sequencer; when unassigned, SetupLights clears old
        /// lights but creates none.
        /// </summary>
        [SerializeField]
        UnityEngine.UI.Image uiLightPrefab;

        /// <summary>
        /// Each light rebuild destroys its children and adds the new sequencer components to its
        /// GameObject; when unassigned, lights are never touched.
        /// </summary>
        [SerializeField]
        RectTransform uiLightsRoot;

        /// <summary>
        /// Holds only the sequencers added by the latest SetupLights, so LightsOn and LightsOff
        /// reach nothing before the first successful Set.
        /// </summary>
        List<LightSequencer> lightSequencers = new List<LightSequencer>();

        public UnityEngine.UI.Image VehicleImage { get { return vehicleSprite; } }
        public UnityEngine.UI.Image VehicleSprayMask { get { return vehicleSprayMask; } }
        public UnityEngine.UI.Image VehicleShadowImage { get { return vehicleShadowSprite; } }
        public VehicleMeshFragments[] VehicleFragments { get { return vehicleFragments; } }


        /// <summary>
        /// A null config leaves the display unchanged. Colours are applied only when the config has
        /// colours and a prefab path. The material is the config's uiMaterial, else the prefab
        /// sprite's shared material. If neither is found, the default UI material is used. The
        /// prefab's sprite is shown even when colour setup is skipped.
        /// </summary>
        public void Set(VehicleBodyConfig bodyConfig)
        {
            if (bodyConfig != null)
            {
                var prefab = ResourceCache.Load<VehicleView>(bodyConfig.prefab);
                var sr = prefab != null ? prefab.Sprite : null;
                var newMaterial = UnityEngine.UI.Graphic.defaultGraphicMaterial;
                if (bodyConfig.colours != null && !string.IsNullOrEmpty(bodyConfig.prefab))
                {
                    Material uiMaterial = null;
                    if(!string.IsNullOrEmpty(bodyConfig.uiMaterial))
                    {
                        uiMaterial = ResourceCache.Load<Material>(bodyConfig.uiMaterial);
                    }

                    if (uiMaterial == null)
                    {
                        // Same path as the prefab loaded above; only its sprite renderer's shared
                        // material is taken here.
                        var p = ResourceCache.Load<VehicleView>(bodyConfig.prefab);
                        if (p != null && p.Sprite)
                        {
                            uiMaterial = p.Sprite.sharedMaterial;
                        }
                    }

                    if (uiMaterial != null)
                    {
                        newMaterial = VehicleSpriteUtil.SetupColours(uiMaterial, bodyConfig, null);
                    }
                }

                SetMaterial(newMaterial);
                SetSprite(sr != null ? sr.sprite : null);

                if (prefab)
                {
                    SetupLights(prefab.gameObject);
                }
            }
        }

        /// <summary>
        /// The body config is derived from the profile itself, then the two-argument overload does
        /// the work.
        /// </summary>
        public void Set(VehicleProfileTO vehicleProfileTo)
        {
            Set(vehicleProfileTo, VehicleUtil.GetVehicleBodyConfig(vehicleProfileTo));
        }

        /// <summary>
        /// The prefab path is built without a body config and loaded as a SpriteRenderer. Whenever
        /// any material is found, colour setup runs from the template with no skin or livery.
        /// </summary>
        public void Set(VehicleTemplate template)
        {
            if (template != null)
            {
                string prefabPath = VehicleUtil.GetVehiclePrefabPath(template, null);
                var vehicleViewPrefab = ResourceCache.Load<SpriteRenderer>(prefabPath);
                var spriteRenderer = vehicleViewPrefab != null ? vehicleViewPrefab.GetComponent<SpriteRenderer>() : null;
                var sprite = spriteRenderer != null ? spriteRenderer.sprite : null;
                var uiMaterial = (Material)null;
                if (!string.IsNullOrEmpty(template.uiMaterial))
                {
                    uiMaterial = ResourceCache.Load<Material>(template.uiMaterial);
                }

                if (uiMaterial == null)
                {
                    if (spriteRenderer)
                    {
                        uiMaterial = spriteRenderer.sharedMaterial;
                    }
                }

                var newMaterial = UnityEngine.UI.Graphic.defaultGraphicMaterial;
                if(uiMaterial)
                {
                    newMaterial = VehicleSpriteUtil.SetupColours(uiMaterial, template, null, null);
                }

                SetMaterial(newMaterial);
                SetSprite(sprite);

                if (vehicleViewPrefab)
                {
                    SetupLights(vehicleViewPrefab.gameObject);
                }
            }
        }

        /// <summary>
        /// A null profile leaves the display unchanged; otherwise template, current livery and the
        /// skin found in global config by the profile's skin id are resolved and passed on.
        /// </summary>
        public void Set(VehicleProfileTO vehicleProfileTo, VehicleBodyConfig bodyConfig)
        {
            if (vehicleProfileTo != null)
            {
                VehicleTemplate template = VehicleUtil.GetVehicleTemplate(vehicleProfileTo);
                LiverySlot livery = vehicleProfileTo.CurrentLivery;
                SkinConfig skin = GameConfigHandler.Instance.Data.GetSkinConfigById(vehicleProfileTo.CurrentSkin);
                Set(template, bodyConfig, skin, livery);
            }
        }
        
        /// <summary>
        /// Coroutine version of the four-argument Set; it must be driven by the caller, e.g. with
        /// StartCoroutine. A null template ends it at once with the display unchanged.
        /// </summary>
        public IEnumerator SetAsync(VehicleTemplate template, VehicleBodyConfig bodyConfig, SkinConfig skin, LiverySlot livery)
        {
            if (template == null)
            {
                yield break;
            }
            
            string prefabPath = VehicleUtil.GetVehiclePrefabPath(template, bodyConfig);
            var vehicleViewLoad = ResourceCache.LoadAsync<VehicleView>(prefabPath);
            
            VehicleView vehicleViewPrefab = null;
            // Each step of the load waits a frame, and the prefab kept is the Result of the final
            // step.
            while (vehicleViewLoad.MoveNext())
            {
                vehicleViewPrefab = vehicleViewLoad.Current.Result;
                yield return null;
            }
            
            var spriteRenderer = vehicleViewPrefab != null ? vehicleViewPrefab.Sprite : null;
            var sprite = spriteRenderer != null ? spriteRenderer.sprite : null;
            Material sharedMaterial = null;

            if (bodyConfig != null && !string.IsNullOrEmpty(bodyConfig.uiMaterial))
            {
                sharedMaterial = ResourceCache.Load<Material>(bodyConfig.uiMaterial);
            }
            // Body config material wins; e.g. a body config with an empty uiMaterial and a
            // template naming one gives the template's material.
            if (!sharedMaterial && !string.IsNullOrEmpty(template.uiMaterial))
            {
                sharedMaterial = ResourceCache.Load<Material>(template.uiMaterial);
            }

            if (sharedMaterial == null)
            {
                if (spriteRenderer)
                {
                    sharedMaterial = spriteRenderer.sharedMaterial;
                }
            }
            
            var newMaterial = UnityEngine.UI.Graphic.defaultGraphicMaterial;
            if (sharedMaterial)
            {
                IEnumerator<Material> setupColoursTask = null;
                // A present body config takes over colour setup entirely; if its colours are null
                // no task is created and the default material stays even though a shared material
                // was found.
                if (bodyConfig != null)
                {
                    if (bodyConfig.colours != null)
                    {
                        setupColoursTask = VehicleSpriteUtil.SetupColoursAsync(sharedMaterial, bodyConfig, null);
                    }
                }
                else
                {
                    setupColoursTask = VehicleSpriteUtil.SetupColoursAsync(sharedMaterial, template, skin, livery, null);
                }                

                if (setupColoursTask != null)
                {
                    // Steps that yield a material record it without waiting, and steps yielding
                    // null wait one frame, so the last material produced is the one applied.
                    while (setupColoursTask.MoveNext())
                    {
                        if (setupColoursTask.Current)
                        {
                            newMaterial = setupColoursTask.Current;
                        }
                        else
                        {
                            yield return null;
                        }
                    }
                }
            }

            // Applied only after all loading, so the display changes in one step rather than
            // showing a half-set state.
            SetMaterial(newMaterial);
            SetSprite(sprite);

            if (vehicleViewPrefab)
            {
                SetupLights(vehicleViewPrefab.gameObject);
            }
        }

        /// <summary>
        /// Synchronous counterpart of SetAsync with the same material precedence: body config
        /// uiMaterial, template uiMaterial, prefab sprite's shared material, default UI material.
        /// </summary>
        public void Set(VehicleTemplate template, VehicleBodyConfig bodyConfig, SkinConfig skin, LiverySlot livery)
        {
            string prefabPath = VehicleUtil.GetVehiclePrefabPath(template, bodyConfig);
            var vehicleViewPrefab = ResourceCache.Load<VehicleView>(prefabPath);
            var spriteRenderer = vehicleViewPrefab != null ? vehicleViewPrefab.Sprite : null;
            var sprite = spriteRenderer != null ? spriteRenderer.sprite : null;
            Material sharedMaterial = null;

            if(bodyConfig != null && !string.IsNullOrEmpty(bodyConfig.uiMaterial))
            {
                sharedMaterial = ResourceCache.Load<Material>(bodyConfig.uiMaterial);
            }
            if(!sharedMaterial && !string.IsNullOrEmpty(template.uiMaterial))
            {
                sharedMaterial = ResourceCache.Load<Material>(template.uiMaterial);
            }

            if (sharedMaterial == null)
            {
                if (spriteRenderer)
                {
                    sharedMaterial = spriteRenderer.sharedMaterial;
                }
            }

            var newMaterial = UnityEngine.UI.Graphic.defaultGraphicMaterial;
            if (sharedMaterial)
            {
                // E.g. a body config whose colours are null leaves newMaterial as the default,
                // while a null body config always colours from template, skin and livery.
                if (bodyConfig != null)
                {
                    if (bodyConfig.colours != null)
                    {
                        newMaterial = VehicleSpriteUtil.SetupColours(sharedMaterial, bodyConfig, null);
                    }
                }
                else
                {
                    newMaterial = VehicleSpriteUtil.SetupColours(sharedMaterial, template, skin, livery, null);
                }
            }

            SetMaterial(newMaterial);
            SetSprite(sprite);

            if (vehicleViewPrefab)
            {
                SetupLights(vehicleViewPrefab.gameObject);
            }
        }

        /// <summary>
        /// Only sequencers created by the latest SetupLights are powered; calling this before any
        /// Set does nothing.
        /// </summary>
        public void LightsOn()
        {
            foreach(var seq in lightSequencers)
            {
                seq.PowerOn();
            }
        }


        public void LightsOff()
        {
            foreach (var seq in lightSequencers)
            {
                seq.PowerOff();
            }
        }

        /// <summary>
        /// Replaces the UI lights with fresh copies of the prefab's sequencers. It runs only when
        /// uiLightsRoot is assigned.
        /// </summary>
        void SetupLights(GameObject prefab)
        {
            if(uiLightsRoot)
            {
                // Clears whatever the previous setup placed under the root before new lights are
                // built.
                GameObjectUtils.DestroyChildren(uiLightsRoot);

                foreach(var seq in lightSequencers)
                {
                    // Unity destroys components at the end of the frame, so the list is cleared as
                    // well to stop later LightsOn and LightsOff calls from reaching them.
                    Destroy(seq);
                }
                lightSequencers.Clear();

                if(uiLightPrefab)
                {
                    // One UI sequencer is created per LightSequencer anywhere in the prefab
                    // hierarchy, including its root. The root's SpriteRenderer may be null and is
                    // passed as is.
                    var seqPrefabs = prefab.GetComponentsInChildren<LightSequencer>();
                    var spclip = prefab.GetComponent<SpriteRenderer>();
                    foreach (var prefabseq in seqPrefabs)
                    {
                        var seq = uiLightsRoot.gameObject.AddComponent<LightSequencer>();
                        seq.CopyAsUIFrom(uiLightPrefab, prefabseq, spclip);
                        lightSequencers.Add(seq);
                    }
                }
            }
        }

        /// <summary>
        /// The same material instance goes to the single image, both arrays and each fragment, so
        /// they all share one colour setup.
        /// </summary>
        void SetMaterial(Material newMaterial)
        {
            if (vehicleSprite)
            {
                vehicleSprite.material = newMaterial;
            }

            if (vehicleSprites != null)
            {
                foreach (var sprite in vehicleSprites)
                {
                    sprite.material = newMaterial;
                }
            }

            if (vehicleImages != null)
            {
                foreach (var image in vehicleImages)
                {
                    image.material = newMaterial;
                }
            }

            foreach (var fragment in vehicleFragments)
            {
                if (fragment)
                {
                    fragment.material = newMaterial;
                }
            }            
        }

        /// <summary>
        /// The shadow gets the body sprite but is never given a material, so it keeps its own.
        /// </summary>
        void SetSprite(Sprite sprite)
        {
            if (vehicleSprite)
            {
                vehicleSprite.sprite = sprite;
            }

            if (vehicleImages != null)
            {
                foreach (var image in vehicleImages)
                {
                    image.sprite = sprite;
                }
            }

            if (vehicleSprites != null)
            {
                foreach (var spriteImage in vehicleSprites)
                {
                    spriteImage.sprite = sprite;
                }
            }

            foreach (var fragment in vehicleFragments)
            {
                if (fragment)
                {
                    fragment.sprite = sprite;
                }
            }

            if (vehicleShadowSprite)
            {
                vehicleShadowSprite.sprite = sprite;
            }
        }
    }
}
