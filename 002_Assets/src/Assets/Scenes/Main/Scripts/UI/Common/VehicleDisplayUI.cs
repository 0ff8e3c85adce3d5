/*
 * Shows a vehicle in the UI. It loads the vehicle's view prefab through ResourceCache, takes the
 * prefab's sprite, builds a coloured material, and pushes both onto every serialized image, masked
 * image, mesh fragment and the shadow. Every Set overload, synchronous or coroutine, picks its
 * material from a fallback chain: a configured UI material first, then the prefab sprite's shared
 * material, and otherwise Graphic.defaultGraphicMaterial. Each then calls SetMaterial, SetSprite
 * and SetupLights in that order. SetupLights rebuilds the LightSequencer list that LightsOn and
 * LightsOff walk, so those two only reach the lights from the latest Set call that found a prefab.
 */
using System.Collections;
using System.Collections.Generic;
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;
using pelvotro.pangolin.ui.Garage;
using pelvotro.pangolin.ui;
using pelvotro.pangolin.Util;
using pelvotro.pangolin.View;
using Fabric.Core;
using UnityEngine;
using UnityEngine.UI;

namespace pelvotro.pangolin.ui
{
    public class VehicleDisplayUI : MonoBehaviour
    {
        [SerializeField]
        private Image vehicleSprite;
        [SerializeField]
        private Image[] vehicleSprites;
        [SerializeField]
        private VertexMaskedImage[] vehicleImages;
        /// <summary>
        /// The shadow image receives the vehicle sprite from SetSprite but keeps its own material,
        /// because SetMaterial never touches it.
        /// </summary>
        [SerializeField]
        private Image vehicleShadowSprite;
        /// <summary>
        /// Only exposed through VehicleSprayMask; no method here changes its sprite or material.
        /// </summary>
        [SerializeField]
        private Image vehicleSprayMask;
        [SerializeField]
        private VehicleMeshFragments[] vehicleFragments;
        [SerializeField]
        private Image uiLightPrefab;
        [SerializeField]
        private RectTransform uiLightsRoot;
        /// <summary>
        /// Components that SetupLights adds to uiLightsRoot and owns; they are destroyed and the
        /// list is cleared on each rebuild, and the list is empty until the first successful
        /// rebuild.
        /// </summary>
        private List<LightSequencer> lightSequencers = new List<LightSequencer>();

        public Image VehicleImage { get { return vehicleSprite; } }
        public Image VehicleSprayMask { get { return vehicleSprayMask; } }
        public Image VehicleShadowImage { get { return vehicleShadowSprite; } }
        public VehicleMeshFragments[] VehicleFragments { get { return vehicleFragments; } }

        /// <summary>
        /// A null config leaves the display unchanged. Colours are applied only when the config has
        /// colours and a prefab path. The material comes from uiMaterial if that loads, else from
        /// the prefab sprite's shared material, else the plain UI material. If the prefab fails to
        /// load, the sprite is cleared to null.
        /// </summary>
        public void Set(VehicleBodyConfig bodyConfig)
        {
            if(bodyConfig != null) {
                var viewPrefab = ResourceCache.Load<VehicleView>(bodyConfig.prefab);
                var spriteRenderer = viewPrefab != null ? viewPrefab.Sprite : null;

                var material = Graphic.defaultGraphicMaterial;
                if(bodyConfig.colours != null && !string.IsNullOrEmpty(bodyConfig.prefab)) {
                    Material sharedMaterial = null;
                    if(!string.IsNullOrEmpty(bodyConfig.uiMaterial)) {
                        sharedMaterial = ResourceCache.Load<Material>(bodyConfig.uiMaterial);
                    }
                    // fallback to the prefab's sprite material
                    if(sharedMaterial == null) {
                        var view = ResourceCache.Load<VehicleView>(bodyConfig.prefab);
                        if(view != null && view.Sprite) {
                            sharedMaterial = view.Sprite.sharedMaterial;
                        }
                    }

                    // With no material source found, the default UI material is kept and no
                    // colours are applied.
                    if(sharedMaterial != null) {
                        material = VehicleSpriteUtil.SetupColours(sharedMaterial, bodyConfig);
                    }
                }

                SetMaterial(material);
                SetSprite(spriteRenderer != null ? spriteRenderer.sprite : null);
                if (viewPrefab)
                {
                    SetupLights(viewPrefab.gameObject);
                }
            }
        }

        /// <summary>
        /// Looks up the body config for the profile and hands both to the two-argument overload,
        /// which ignores a null profile.
        /// </summary>
        public void Set(VehicleProfileTO vehicleProfileTo)
        {
            Set(vehicleProfileTo, VehicleUtil.GetVehicleBodyConfig(vehicleProfileTo));
        }

        /// <summary>
        /// Loads the prefab as a SpriteRenderer rather than a VehicleView, so the sprite comes from
        /// the renderer on the prefab root. The path is built with no body config, and the material
        /// tries the template's uiMaterial before the renderer's shared material.
        /// </summary>
        public void Set(VehicleTemplate template)
        {
            if(template != null)
            {
                var prefabPath = VehicleUtil.GetVehiclePrefabPath(template, null);
                var vehicleViewPrefab = ResourceCache.Load<SpriteRenderer>(prefabPath);
                var spriteRenderer = vehicleViewPrefab != null ? vehicleViewPrefab.GetComponent<SpriteRenderer>() : null;
                var sprite = spriteRenderer != null ? spriteRenderer.sprite : null;
                

                Material sharedMaterial = null;
                if (!string.IsNullOrEmpty(template.uiMaterial))
                {
                    sharedMaterial = ResourceCache.Load<Material>(template.uiMaterial);
                }                
                if(sharedMaterial == null && spriteRenderer) {
                    sharedMaterial = spriteRenderer.sharedMaterial;
                }
            
                var material = Graphic.defaultGraphicMaterial;
                if(sharedMaterial) {
                    material = VehicleSpriteUtil.SetupColours(sharedMaterial, template);
                }

                SetMaterial(material);
                SetSprite(sprite);
                if (vehicleViewPrefab)
                {
                    SetupLights(vehicleViewPrefab.gameObject);
                }
            }
        }

        /// <summary>
        /// Resolves the template from the profile, takes the profile's current livery and its skin
        /// looked up by id in the game config, and delegates to the four-argument Set.
        /// </summary>
        public void Set(VehicleProfileTO vehicleProfileTo, VehicleBodyConfig bodyConfig)
        {
            if(vehicleProfileTo != null)
            {
                VehicleTemplate template = VehicleUtil.GetVehicleTemplate(vehicleProfileTo);
                LiverySlot liverySlot = (vehicleProfileTo != null) ? vehicleProfileTo.CurrentLivery : template.defaultLivery;
                SkinConfig skin = (vehicleProfileTo != null) ? GameConfigHandler.Instance.Data.GetSkinConfigById(vehicleProfileTo.CurrentSkin) : template.defaultSkin;

                Set(template, bodyConfig, skin, liverySlot);
            }
        }
            
        /// <summary>
        /// Coroutine form of the four-argument Set; it returns with no changes when template is
        /// null. The prefab is loaded with LoadAsync and the coroutine waits a frame per load step.
        /// Colour setup steps SetupColoursAsync: a non-null Current is taken as the material
        /// without waiting, a null Current waits one frame, and the last non-null material wins.
        /// </summary>
        public IEnumerator SetAsync(VehicleTemplate template, VehicleBodyConfig bodyConfig, SkinConfig skin, LiverySlot livery)
        {
            if(template == null)
            {
                yield break;
            }
            string prefabPath = VehicleUtil.GetVehiclePrefabPath(template, bodyConfig);
            var vehicleViewLoad = ResourceCache.LoadAsync<VehicleView>(prefabPath);
            VehicleView vehicleViewPrefab = null;
            // Each step stores the latest Result before waiting, so once loading ends
            // vehicleViewPrefab holds the result of the final step.
            while (vehicleViewLoad.MoveNext())
            {
                vehicleViewPrefab = vehicleViewLoad.Current.Result;
                yield return null;
            }
            var spriteRenderer = vehicleViewPrefab != null ? vehicleViewPrefab.Sprite : null;
            var sprite = spriteRenderer != null ? spriteRenderer.sprite : null;

            Material sharedMaterial = null;
            if(bodyConfig != null && !string.IsNullOrEmpty(bodyConfig.uiMaterial)) {
                sharedMaterial = ResourceCache.Load<Material>(bodyConfig.uiMaterial);
            }
            // The body config material wins; the template's is tried only when the first is
            // missing, and Unity's bool conversion also counts a destroyed material as missing.
            if(!sharedMaterial && !string.IsNullOrEmpty(template.uiMaterial))
            {
                sharedMaterial = ResourceCache.Load<Material>(template.uiMaterial);
            }
            if(sharedMaterial == null && spriteRenderer) {
                sharedMaterial = spriteRenderer.sharedMaterial;
            }
        
            var newMaterial = Graphic.defaultGraphicMaterial;
            if (sharedMaterial)
            {
                IEnumerator<Material> setupColoursTask = null;
                // With a body config, colours are applied only if it has colours; otherwise the
                // default material is used even though a shared material was found. Without a body
                // config, template, skin and livery drive the colours.
                if(bodyConfig != null) {
                    if(bodyConfig.colours != null) {
                        setupColoursTask = VehicleSpriteUtil.SetupColoursAsync(sharedMaterial, bodyConfig);
                    }
                } else {
                    setupColoursTask = VehicleSpriteUtil.SetupColoursAsync(sharedMaterial, template, skin, livery);
                }

                if(setupColoursTask != null) {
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
            
            SetMaterial(newMaterial);
            SetSprite(sprite);
            if (vehicleViewPrefab)
            {
                SetupLights(vehicleViewPrefab.gameObject);
            }
        }

        /// <summary>
        /// Synchronous form of SetAsync with the same material fallback and colour rules. template
        /// is dereferenced for its uiMaterial, so it must not be null.
        /// </summary>
        public void Set(VehicleTemplate template, VehicleBodyConfig bodyConfig, SkinConfig skin, LiverySlot livery)
        {
            string prefabPath = VehicleUtil.GetVehiclePrefabPath(template, bodyConfig);
            var vehicleViewPrefab = ResourceCache.Load<VehicleView>(prefabPath);
            SpriteRenderer spriteRenderer = vehicleViewPrefab != null ? vehicleViewPrefab.Sprite : null;
            Sprite sprite = spriteRenderer != null ? spriteRenderer.sprite : null;

            Material sharedMaterial = null;
            if(bodyConfig != null && !string.IsNullOrEmpty(bodyConfig.uiMaterial)) {
                sharedMaterial = ResourceCache.Load<Material>(bodyConfig.uiMaterial);
            }
            if(!sharedMaterial && !string.IsNullOrEmpty(template.uiMaterial)) {
                sharedMaterial = ResourceCache.Load<Material>(template.uiMaterial);
            }
            if(sharedMaterial == null && spriteRenderer) {
                sharedMaterial = spriteRenderer.sharedMaterial;
            }
        
            Material newMaterial = Graphic.defaultGraphicMaterial;
            if (sharedMaterial)
            {
                if(bodyConfig != null) {
                    if(bodyConfig.colours != null) {
                        newMaterial = VehicleSpriteUtil.SetupColours(sharedMaterial, bodyConfig);    
                    }
                } else {
                    newMaterial = VehicleSpriteUtil.SetupColours(sharedMaterial, template, skin, livery);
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
        /// Affects only the sequencers built by the latest SetupLights; it does nothing before any
        /// Set has found a prefab.
        /// </summary>
        public void LightsOn()
        {
            foreach (var lightSequencer in lightSequencers) {
                lightSequencer.PowerOn();
            }
        }

        public void LightsOff()
        {
            foreach (var lightSequencer in lightSequencers) {
                lightSequencer.PowerOff();
            }
        }

        /// <summary>
        /// Does nothing without uiLightsRoot. Otherwise it first removes the root's children and
        /// the sequencer components it added earlier, so repeated Set calls don't stack lights.
        /// Then, if uiLightPrefab is set, it adds one UI sequencer on the root for each
        /// LightSequencer found in the prefab. Without uiLightPrefab the old lights are removed and
        /// none are added.
        /// </summary>
        private void SetupLights(GameObject prefab)
        {
                if (uiLightsRoot)
                {
                    uiLightsRoot.DestroyChildren();
                    foreach (var lightSequencer in lightSequencers)
                    {
                        Destroy(lightSequencer);
                    }
                    lightSequencers.Clear();
                    
                    if (uiLightPrefab)
                    {
                        // The search covers the prefab root and its children, but the
                        // SpriteRenderer passed to each copy is read from the root only.
                        LightSequencer[] sequencers = prefab.GetComponentsInChildren<LightSequencer>();

                        SpriteRenderer vehicleSpriteRenderer = prefab.GetComponent<SpriteRenderer>();
                        foreach (var sequencer in sequencers)
                        {
                            LightSequencer lightSequencer = uiLightsRoot.gameObject.AddComponent<LightSequencer>();
                            lightSequencer.CopyAsUIFrom(uiLightPrefab, sequencer, vehicleSpriteRenderer);
                            lightSequencers.Add(lightSequencer);
                        }

                    }
                }
        }

        /// <summary>
        /// Assigns the one material to the single image, the image arrays and each non-null
        /// fragment; the shadow and spray mask are not included.
        /// </summary>
        private void SetMaterial(Material newMaterial)
        {
            if(vehicleSprite) {
                this.vehicleSprite.material = newMaterial;
            }
            if(vehicleSprites != null) {
                foreach(var sprite in vehicleSprites) {
                    sprite.material = newMaterial;    
                }
            }
            if(vehicleImages != null) {
                foreach(var image in vehicleImages) {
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
        /// A null sprite clears every target. The shadow is the only target here that gets the
        /// sprite without also getting the material.
        /// </summary>
        private void SetSprite(Sprite sprite)
        {
            if(vehicleSprite) {
                this.vehicleSprite.sprite = sprite;    
            }
            if(vehicleImages != null) {
                foreach(var image in vehicleImages) {
                    image.sprite = sprite;    
                }
            }
            if(vehicleSprites != null) {
                foreach(var spriteImage in vehicleSprites) {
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
            
            if(vehicleShadowSprite) {
                this.vehicleShadowSprite.sprite = sprite;    
            }
        }
    }
}
