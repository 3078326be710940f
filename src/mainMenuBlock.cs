/*
 * Holds the state of one main menu block: its position, ID, texture, scale, alpha, rotation and
 * flags for splitting and scaling, with no behavior of its own beyond the constructor defaults.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace KollectivXbox360
{
    public class mainMenuBlock
    {
        public Vector2 blockPosition { get; set; }
        public int blockID { get; set; }
        public Texture2D blockTexture { get; set; }
        public float blockScale { get; set; }

        public int currentScalingDirection { get; set; }

        public int blockAlpha { get; set; }

        public float blockRotation { get; set; }

        public bool blockSplit { get; set; }

        public bool blockScaling { get; set; }
        
        public int blockScalingDirection { get; set; }

        public mainMenuBlock(Vector2 pos, int id, Texture2D texture, bool selected)
        {
            blockPosition = pos;
            blockID = id;
            blockTexture = texture;
            blockScale = 0.5f;
            currentScalingDirection = 0;
            blockAlpha = 160;
            blockRotation = 3.14f;
            blockScaling = false;
            blockScalingDirection = 0;

            // A selected block starts at rotation 6.28 instead of 3.14, with scale 0.8 and full
            // alpha 255; an unselected block keeps scale 0.5 and alpha 160.
            if (selected)
            {
                blockRotation = 6.28f;
                blockScale = 0.8f;
                blockAlpha = 255;
            }
        }
    }
}
