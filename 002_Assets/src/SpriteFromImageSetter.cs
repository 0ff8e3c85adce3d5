/*
 * Cuts one cell out of a texture that is treated as a grid of spriteSheetCount cells, and shows it
 * on a SpriteRenderer in edit mode as well as in play mode. Awake finds the renderer if none is
 * assigned. Awake, OnEnable, OnValidate and the Setup context menu all run SetupSprite.
 */
using UnityEngine;

namespace pelvotro.pangolin.View
{
    [ExecuteInEditMode]
    public class SpriteFromImageSetter : MonoBehaviour
    {
        [SerializeField] private Texture2D texture;
        [SerializeField] private Vector2Int spriteCoordinate;
        [SerializeField] private Vector2Int spriteSheetCount = new Vector2Int(8, 8);

        [SerializeField] private SpriteRenderer spriteRenderer;

        void Awake()
        {
            if (!spriteRenderer)
            {
                spriteRenderer = GetComponent<SpriteRenderer>();
            }

            SetupSprite();
        }

        void OnValidate()
        {
            SetupSprite();
        }

        void OnEnable()
        {
            SetupSprite();
        }

        [ContextMenu("Setup")]
        public void SetupSprite()
        {
            // A sprite already on the renderer is never replaced, so showing a different cell
            // needs the current sprite cleared first.
            if (spriteRenderer && !spriteRenderer.sprite && texture)
            {
                // Cell corners in texture pixels: for a 512x512 texture on an 8x8 grid, coordinate
                // (2, 3) gives x from 128 to 192 and y from 192 to 256.
                var rect = Rect.MinMaxRect(
                    spriteCoordinate.x * texture.width / (float) spriteSheetCount.x,
                    spriteCoordinate.y * texture.height / (float) spriteSheetCount.y,
                    (spriteCoordinate.x + 1) * texture.width / (float) spriteSheetCount.x,
                    (spriteCoordinate.y + 1) * texture.height / (float) spriteSheetCount.y);

                Debug.Log($"Setup sprite at rect {rect}");

                var sprite = Sprite.Create(
                    texture,
                    rect,
                    new Vector2(0.5f, 0.5f));

                sprite.name = $"{texture.name} {spriteCoordinate}";
                spriteRenderer.sprite = sprite;
            }
        }
    }
}
