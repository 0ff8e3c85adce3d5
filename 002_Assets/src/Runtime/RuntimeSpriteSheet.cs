/*
 * A runtime sprite sheet type; neither its constructor nor Add does any work.
 */
using UnityEngine;

namespace pelvotro.pangolin.View
{
    public class RuntimeSpriteSheet
    {
        public RuntimeSpriteSheet()
        {
        }

        public void Add(Texture2D texture, Material material)
        {

        }
    }
}
