/*
 * Shows one skin as a selectable spray-can entry. Setup stores the skin, sets its translated name,
 * picks a can sprite from the skin's livery bit flags and tints this item's own copy of the image
 * material with up to three skin colours. SetState chooses the visible root and the new marker,
 * and clicks raise SkinSelected with the stored skin.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using pelvotro.pangolin.config;
using pelvotro.utils;
using Object = UnityEngine.Object;

public class SprayCanItem : MonoBehaviour, IPoolableGameObject
{
    public SkinConfig Skin { get; private set; }

    [SerializeField]
    private Text name;
    [SerializeField]
    private GameObject selectedRoot;
    [SerializeField]
    private GameObject availableRoot;
    [SerializeField]
    private GameObject lockedRoot;
    public ButtonSymbol Button;
    [SerializeField]
    private Image sprayCanImage;
    [SerializeField]
    private Texture2D specular;
    [SerializeField]
    private Texture2D mask;
    [SerializeField]
    private LiverySprite[] paintCanSprites;
    [SerializeField]
    private RoosterSymbol isNewRooster;
    
    public enum State
    {
        Locked,
        Available,
        Selected,
        NewlyAvailable,
        NewAndSelected
    }
    
    [Serializable]
    internal class LiverySprite
    {
        [SerializeField] internal LiverySlot slot;
        [SerializeField] internal Sprite sprite;
    }

    public event Action<SkinConfig> SkinSelected;
    
    public PooledGameObject PooledObject { get; private set; }

    private void Awake()
    {
        // Ensure all spray cans use a unique material - as we make changes to it
        PooledObject = gameObject.AddMissingComponent<PooledGameObject>();
        sprayCanImage.material = Instantiate(sprayCanImage.material);
        Button.SetOnClick(HandleClick);
    }

    /// <summary>
    /// Passes the skin from the last Setup call, or null if Setup has not run.
    /// </summary>
    private void HandleClick()
    {
        if (SkinSelected != null)
        {
            SkinSelected(Skin);
        }
    }
    
    public void OnPoolAwake()
    {
    }
    
    public void OnPoolSleep()
    {
    }

    public void Setup(SkinConfig skin)
    {
        Skin = skin;

        if (name && skin.name != null)
        {
            name.text = Lang.Tran(skin.name);
        }

        if (paintCanSprites != null)
        {
            // Carbon skins can be on any livery slot (they don't work in practice of course 
            // as the hood/boot/bonnet etc are hard coded to particular parts and thus wont shipAdd up as a Carbon), therefore
            // check livery slots to correctly setup the correct sprite icon.
            
            int liveryFlags = skin.liveries;

            foreach (var liverySprite in paintCanSprites)
            {
                // Each slot is a bit index into the flags, so slot 2 tests 0x04. With liveries 5
                // (bits 0 and 2), whichever of those slots comes first in paintCanSprites wins. If
                // none match, the sprite is left unchanged.
                if ((liveryFlags & (0x01 << (int) liverySprite.slot)) != 0)
                {
                    sprayCanImage.sprite = liverySprite.sprite;
                    break;
                }
            }
        }

        // Missing colours fall back to the first. For colours [A, B], first is A, second is B and
        // third is A.
        var first = skin.colours.ElementAtOrDefault(0);
        var second = first;
        var third = first;
        if (skin.colours.Length >= 2)
        {
            second = skin.colours[1];
        }
        if (skin.colours.Length >= 3)
        {
            third = skin.colours[2];
        }
        
        // Third is passed before second. The copied material from Awake is both source and target,
        // so only this can is tinted.
        VehicleSpriteUtil.SetupColours(sprayCanImage.material, mask, specular, 
            first, third, second, skin.brightness, sprayCanImage.material);
    }

    public void SetState(State state)
    {
        // Each new state shares a root with its plain counterpart, so only the new marker tells
        // NewlyAvailable from Available.
        selectedRoot.SetActiveIfExists(state == State.Selected || state == State.NewAndSelected);
        availableRoot.SetActiveIfExists(state == State.Available || state == State.NewlyAvailable);
        lockedRoot.SetActiveIfExists(state == State.Locked);

        if (isNewRooster)
        {
            isNewRooster.Setup(state == State.NewlyAvailable || state == State.NewAndSelected, 0);
        }
    }

    // Required to get around mismatching object types
    GameObject IPoolableGameObject.gameObject { get { return gameObject; } }
}
