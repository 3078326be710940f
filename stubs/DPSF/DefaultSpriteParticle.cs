// Small stand-in for the DPSF library (Dynamic Particle System Framework), written from the
// game's callers: one sprite particle, drawn centred at Position with the given size and tint.
using Microsoft.Xna.Framework;

namespace DPSF
{
    public class DefaultSpriteParticle
    {
        public float Lifetime;              // seconds the particle lives
        public Vector3 Position;            // screen position (X, Y) of the particle's centre
        public Vector3 Velocity;            // pixels per second
        public float Width, StartWidth, EndWidth;
        public float Height, StartHeight, EndHeight;
        public Color Color, StartColor, EndColor;

        internal float mfElapsedTime;       // seconds lived so far
    }
}
