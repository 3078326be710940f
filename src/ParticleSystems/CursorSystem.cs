using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DPSF.ParticleSystems
{
    // A trail behind the cursor: the gameplay screens add one particle at the cursor every other frame.
    class CursorSystem : DefaultSpriteParticleSystem
    {
        float mfSizeMin = 16.0f;
        float mfSizeMax = 20.0f;

        public CursorSystem(Game cGame)
            : base(cGame)
        {
        }

        /// <summary>
        /// Smaller pool than the other systems: 100 allocated, at most 1000.
        /// </summary>
        public override void AutoInitialize(GraphicsDevice cGraphicsDevice, ContentManager cContentManager)
        {
            //Load the particle system with a texture to use for the particles in the system
            base.InitializeSpriteParticleSystem(cGraphicsDevice, cContentManager, 100, 1000, "particles/cursor");

            //Set the Particle System's Name
            Name = "Cursor Particle System";

            //Start white and fade out to nothing
            InitialProperties.StartColorMin = InitialProperties.StartColorMax = Color.White;
            // Every particle goes from white to transparent over its life.
            InitialProperties.EndColorMin = InitialProperties.EndColorMax = Color.Transparent;

            //Initialize the Particle System to use this new data
            LoadParticleSystem();
        }

        /// <summary>
        /// The base call runs first so the lifetime, velocity and size set after it take effect
        /// over whatever it sets.
        /// </summary>
        protected override void InitializeParticleUsingInitialProperties(DefaultSpriteParticle cParticle)
        {
            //Start at the emitter with the colours of the initial properties
            base.InitializeParticleUsingInitialProperties(cParticle);

            //Set the Life Time for the particle
            cParticle.Lifetime = 0.5f;

            //The trail stays where the cursor was
            cParticle.Velocity = Vector3.Zero;

            //Shrink over the particle's life
            cParticle.Width = cParticle.StartWidth = cParticle.Height = cParticle.StartHeight = RandomNumber.Next((int)mfSizeMin, (int)mfSizeMax);
            // Shrinks from 16 to 20 down to 4 over 0.5, so each trail dot fades and narrows
            // together.
            cParticle.EndWidth = cParticle.EndHeight = 4.0f;
        }
    }
}
