using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DPSF.ParticleSystems
{
    // The selection outline along a row or column: the screens add five particles a frame at
    // each of two points running round the outline, leaving a short glowing trail.
    class LineSelectionSystem : DefaultSpriteParticleSystem
    {
        /// <summary>
        /// Sizes are cast to int before the random draw.
        /// </summary>
        float mfSizeMin = 8.0f;
        float mfSizeMax = 12.0f;

        public LineSelectionSystem(Game cGame)
            : base(cGame)
        {
        }

        public override void AutoInitialize(GraphicsDevice cGraphicsDevice, ContentManager cContentManager)
        {
            //Load the particle system with a texture to use for the particles in the system
            base.InitializeSpriteParticleSystem(cGraphicsDevice, cContentManager, 1000, 50000, "particles/lineselection");

            //Set the Particle System's Name
            Name = "Line Selection Particle System";

            //Start white and fade out to nothing
            InitialProperties.StartColorMin = new Color(200, 220, 255);
            // Start colours are drawn between a pale blue and white, and all end transparent.
            InitialProperties.StartColorMax = Color.White;
            InitialProperties.EndColorMin = InitialProperties.EndColorMax = Color.Transparent;

            //Initialize the Particle System to use this new data
            LoadParticleSystem();
        }

        /// <summary>
        /// The base call comes first so the values below override it.
        /// </summary>
        protected override void InitializeParticleUsingInitialProperties(DefaultSpriteParticle cParticle)
        {
            //Start at the emitter with the colours of the initial properties
            base.InitializeParticleUsingInitialProperties(cParticle);

            //Set the Life Time for the particle
            cParticle.Lifetime = 0.4f;

            //Drift slowly away from the outline
            Vector3 minVelocity = new Vector3(-15, -15, 0);
            Vector3 maxVelocity = new Vector3(15, 15, 0);
            // Drift of at most 15 either way on each axis keeps the trail close to the outline.
            cParticle.Velocity = DPSFHelper.RandomVectorBetweenTwoVectors(minVelocity, maxVelocity);

            //Shrink to a point over the particle's life
            cParticle.Width = cParticle.StartWidth = cParticle.Height = cParticle.StartHeight = RandomNumber.Next((int)mfSizeMin, (int)mfSizeMax);
            // With a 0.4 lifetime and ten particles a frame, about 240 are alive at 60 updates a
            // second, within the 1000 allocated.
            cParticle.EndWidth = cParticle.EndHeight = 2.0f;
        }
    }
}
