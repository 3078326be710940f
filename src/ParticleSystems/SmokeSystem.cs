using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace DPSF.ParticleSystems
{
    /// <summary>
    /// Smoke puffs with a fixed size of 24, a 0.75 lifetime and the same upward spread as the block
    /// clear.
    /// </summary>
    class SmokeSystem : DefaultSpriteParticleSystem
    {
        public SmokeSystem(Game cGame) : base(cGame) { }

        /// <summary>
        /// Equal limits give one size. Both are truncated to int before the draw.
        /// </summary>
        float mfSizeMin = 24;
        float mfSizeMax = 24;

        public override void AutoInitialize(GraphicsDevice cGraphicsDevice, ContentManager cContentManager)
        {                       
            // 1000 particles are allocated up front and 50000 allowed, using the particles/smoke
            // texture.
            InitializeSpriteParticleSystem(cGraphicsDevice, cContentManager, 1000, 50000, "particles/smoke");
            
            // Set the name of this custom Particle System
            Name = "Block Clear Particle System Template";

            // Load the Particle System (This is the last step!)
            LoadParticleSystem();
        }// end auto init

        /// <summary>
        /// Update the shader effect parameters if necessary.
        /// Since we are using the default shader, this function body can be empty.
        /// If using a custom shader, then you'll need to override this function and set any of 
        /// your shader parameters that you need updated.
        /// </summary>
        protected override void SetEffectParameters()
        {
        }// end set effects

        /// <summary>
        /// Initializes the starting properties of all particles that are part of this Particle System.
        /// </summary>
        /// <param name="cParticle">The particle to initialize.</param>
        public void InitializeParticleProperties(DefaultSpriteParticle cParticle)
        {
            //
            // Initialize the Particle Properties:
            //

            cParticle.Lifetime = 0.75f; // fixed lifetime to synchronise it for block clear

            // Particles start at the emitter's current position, so the emitter must be moved
            // before adding particles.
            cParticle.Position = this.Emitter.PositionData.Position;    // Set the position

            // Set the random velocity between the two variable vectors
            Vector3 velMin = new Vector3(-200, -200, 0);
            // x spans -200 to 200, and y between -200 and -400 is always negative, so puffs go up
            // on screen unless the emitter is rotated.
            Vector3 velMax = new Vector3(200, -400, 0);
            cParticle.Velocity = DPSFHelper.RandomVectorBetweenTwoVectors(velMin, velMax);

            // Now, have the Emitter orient the velocity so it goes in the same direction that the Emitter is facing
            cParticle.Velocity = Vector3.Transform(cParticle.Velocity, this.Emitter.OrientationData.Orientation);
            
            // Set the size
            cParticle.Width = cParticle.StartWidth = cParticle.EndWidth = cParticle.Height = cParticle.StartHeight = cParticle.EndHeight = RandomNumber.Next((int)mfSizeMin, (int)mfSizeMax);
            
            // Set the color (Here we set the start, end and beginning color to be the same color
            // to have the particles remain the same color during their entire lifetime).
            cParticle.Color = cParticle.StartColor = cParticle.EndColor = DPSFHelper.RandomColor();
        }// end init particle prop

        /// <summary>
        /// Update a particle.  This is where you define how your particle's properties
        /// change during their lifetimes.
        /// </summary>
        /// <param name="cParticle">The particle to update.</param>
        /// <param name="fElapsedTimeInSeconds">Elapsed time in seconds since the last call.</param>
        public void UpdateParticleFunctionExample(DefaultSpriteParticle cParticle, float fElapsedTimeInSeconds)
        {
        }// end update particle function

        /// <summary>
        /// Update the Particle System.  This is where you can define logic to control how the 
        /// Particle System is updated.
        /// </summary>
        /// <param name="fElapsedTimeInSeconds">Elapsed time in seconds since the last call.</param>
        public void UpdateParticleSystemFunctionExample(float fElapsedTimeInSeconds)
        {
        }// end update particle system function

        /// <summary>
        /// Fade out the particle system over a period of time.
        /// </summary>
        /// <param name="fElapsedTimeInSeconds"></param>
        public void UpdateParticleSystemFadeOutFast(float fElapsedTimeInSeconds)
        {
            // Drops the emission rate by 2 per call, truncating fractions, and clamps it between 0
            // and short.MaxValue.
            int iParticlesPerSec = (int)Emitter.ParticlesPerSecond;
            iParticlesPerSec = MathHelper.Clamp(iParticlesPerSec - 2, 0, short.MaxValue);
            Emitter.ParticlesPerSecond = iParticlesPerSec;
        }
    }// end class
}// end namespace
