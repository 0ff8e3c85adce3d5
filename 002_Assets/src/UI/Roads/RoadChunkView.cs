/*
 * A pooled view for one road chunk. MakeView picks the zone's transition chunk or the chunk's own
 * template, loads that prefab through ResourceCache, takes an instance from the pool, initialises
 * it and parents it. For blend chunks, it also layers in textures from the current template and
 * the session's last chunk template. Tick then scales the transform to the template length and
 * moves it to the runner's location.
 */
using pelvotro.pangolin;
using pelvotro.utils;
using UnityEngine;

public class RoadChunkView : MonoBehaviour, ITickable, IPoolableGameObject
{
    public RoadChunkModel Model { get; private set; }
    public GameObjectPool Pool { get; private set; }
    public PooledGameObject PooledObject { get; private set; }
    GameObject IPoolableGameObject.gameObject
    {
        get
        {
            return base.gameObject;
        }
    }

    public SpriteRenderer Sprite { get; private set; }
    public bool BlendChunk = false;

    public static RoadChunkView MakeView(RoadChunkModel model, GameObject parent, GameObjectPool pool)
    {
        var src = model.IsTransition ? model.Zone.transitionChunk : model.Template;
        var prefab = ResourceCache.Load<GameObject>(src.prefab);
        if (prefab == null)
        {
            Debug.LogWarning("FAILED to load " + src.prefab);
            return null;
        }
        // The chunk's prefab must carry a RoadChunkView, because the component fetched here has
        // Init called on it.
        var pooled = pool.TryGet(prefab);
        var view = pooled.gameObject.GetComponent<RoadChunkView>();
        view.Init(model, pool);
        if (parent)
        {
            // Passing false keeps the pooled object's local position, rotation and scale relative
            // to the new parent.
            view.transform.SetParent(parent.transform, false);
        }

        if(view.BlendChunk)
        {
            var firstPrefab = ResourceCache.Load<GameObject>(model.Template.prefab);
            var lastPrefab = ResourceCache.Load<GameObject>(model.GameSession.LastRoadChunkTemplate.prefab);

            var firstRenderer = firstPrefab.GetComponentInChildren<SpriteRenderer>();
            var lastRenderer = lastPrefab.GetComponentInChildren<SpriteRenderer>();
            var currentRenderer = view.GetComponentInChildren<SpriteRenderer>();

            // The sprite comes from the last chunk template and the second texture from the
            // current template, so the shader can draw a blend between the two.
            currentRenderer.sprite = lastRenderer.sprite;
            // Using material rather than sharedMaterial gives this renderer its own material
            // instance, so the texture change does not reach other chunks.
            currentRenderer.material.SetTexture("_MainTex2", firstRenderer.sprite.texture);
        }


        return view;
    }
    
    public void OnPoolAwake()
    {
        if (PooledObject == null)
        {
            PooledObject = GetComponent<PooledGameObject>();
        }
    }

    public void OnPoolSleep()
    {
        Model = null;
    }

    /// <summary>
    /// Sprite is fetched in Start, so any Tick that runs before Start returns early through the
    /// null check.
    /// </summary>
    protected void Start()
    {
        Sprite = GetComponent<SpriteRenderer>();
    }

    public void Init(RoadChunkModel model, GameObjectPool pool)
    {
        Model = model;
        Pool = pool;
    }

    public void Tick(float deltaTime)
    {
        if (!Sprite)
        {
            return;
        }
        // The net scale is length divided by the sprite's unscaled world height. A sprite 2.56
        // units tall gives 256, and a length of 512 then gives a multiplier of 2 and a scale of
        // 200, so the chunk spans 512 units in its parent's space.
        var spriteBounds = Sprite.sprite.bounds;
        var spriteHeight = spriteBounds.size.y * 100;
        var spriteHeightMultiplier = Model.Template.length / spriteHeight;

        var targetScale = 100 * spriteHeightMultiplier;
        transform.localScale = new Vector3(targetScale, targetScale, 1);
        transform.position = Model.Runner.Location;
    }
}
