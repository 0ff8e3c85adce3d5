/*
 * Shows the sprite at index stars on the image, and hides the image when that index holds no
 * sprite.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class UnlockedStarSprite : MonoBehaviour
    {
        [SerializeField] private Image unlockLevelImage;
        [SerializeField] private Sprite[] unlockStarsSprites;

        public void Setup(int stars)
        {
            if (unlockLevelImage && unlockStarsSprites != null)
            {
                // ElementAtOrDefault yields null outside the array, so with four sprites, stars of
                // 4 hides the image.
                var spriteUnlockLevel = unlockStarsSprites.ElementAtOrDefault(stars);
                unlockLevelImage.gameObject.SetActive(spriteUnlockLevel != null);
                
                if (spriteUnlockLevel)
                {
                    unlockLevelImage.sprite = spriteUnlockLevel;
                }
            }
        }
    }
}
