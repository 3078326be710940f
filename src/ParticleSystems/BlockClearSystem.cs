using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using DPSF;

namespace DPSF.ParticleSystems
{
    // This is the BlockClear DPSF Particle System class
    internal class pressStartClear : DefaultSpriteParticleSystem
    {
        #region Private Member Variables
        /// <summary>
        /// Both limits are cast to int for RandomNumber.Next, so any fraction is dropped.
        /// </summary>
        float mfSizeMin = 32;
	    float mfSizeMax = 48;
        #endregion

        #region Constructor
        // Constructor
        public pressStartClear(Microsoft.Xna.Framework.Game cGame)
            : base(cGame)
        {
        } // pressStartClear
        #endregion

        /// <summary>
        /// Name is shared with SmokeSystem. LoadParticleSystem must come last so it uses the
        /// settings made before it.
        /// </summary>
        public override void AutoInitialize(GraphicsDevice cGraphicsDevice, ContentManager cContentManager)
        {
            // Allocates 1000 particles up front and allows at most 50000. The texture path is
            // relative to the "Content" root set in KollectivGame.
            InitializeSpriteParticleSystem(cGraphicsDevice, cContentManager, 1000, 50000, "particles/test2");
            this.Name = "Block Clear Particle System Template";

            // Load the Particle System
            LoadParticleSystem();
        } // AutoInitialize

        // This function is mainly used to set effect parameters that don't change over time.
        protected override void SetEffectParameters()
        {
        } // SetEffectParameters

        // This function gets called by the Particle System when a particle is created.  This is
        // used to setup the default properties that each particle will have.  Since we are using
        // DefaultSpriteParticles then we will cast the DPSFParticle parameter to a DefaultSpriteParticle.
        // This is then used to set some member variables that the DefaultSpriteParticles updates
        // when this particle system is updated.
        // Parameters:
        //    "cParticle", This the particle that needs to have it's particles initialized
        public void InitializeParticleProperties(DefaultSpriteParticle cParticle)
        {
		    // Set the particles life time
		    cParticle.Lifetime = 0.75f;

		    // Get a particle position
            // Use the position that the particles are emitting from which is usually stored in the particle
            //  system's emitter.  Each particle system can have multiple emitters but this particle system
            //  only uses 1 emitter.
		    cParticle.Position = this.Emitter.PositionData.Position;

		    // Get a random velocity
		    Vector3 minVelocity = new Vector3(-200, -200, 0);
		    // Min and max are used as per-component bounds: x spans -200 to 200 and y lies between
		    // -200 and -400. y is negative either way, so with no rotation particles leave upward
		    // on screen.
		    Vector3 maxVelocity = new Vector3(200, -400, 0);

		    cParticle.Velocity = DPSFHelper.RandomVectorBetweenTwoVectors(minVelocity, maxVelocity);
		    // The random vector is drawn first and then rotated by the emitter, so the spread
		    // turns with the emitter. With an identity orientation it is unchanged.
		    cParticle.Velocity = Vector3.Transform(cParticle.Velocity, this.Emitter.OrientationData.Orientation);

		    // Set the particle's size
		    cParticle.Width = cParticle.StartWidth = cParticle.EndWidth = cParticle.Height = cParticle.StartHeight = cParticle.EndHeight = RandomNumber.Next((int)mfSizeMin, (int)mfSizeMax);

		    // Give the particle a random color
            // If you note in this example we are setting both the default color as well as the StartColor
            //  and EndColor to the same values.  The default color is what it starts out and StartColor and
            //  EndColor are values the color transitions between.  Since we don't want the particle's color
            //  to change f=then we are initializing all 3 colors to the same value
            cParticle.Color = cParticle.StartColor = cParticle.EndColor = DPSFHelper.RandomColor();
        } // InitializeParticleProperties

        // This function would be called if you wanted any particle to move at all.  The way DPSF works is
        // that you set the default speed of the each particle using the InitializeParticleProperties
        // function.  Otherwise if you want to adjust that speed after the particle has been initialized
        // then you can adjust that inside the UpdateParticleFunction
        // Parameters:
        //    "cParticle", This the particle that needs to have it's speed updated
        public void UpdateParticleFunctionExample(DefaultSpriteParticle cParticle, float fElapsedTimeInSeconds)
        {

        } // UpdateParticleFunctionExample

        // This function can be used to update the particle system passively without the user having to add extra code
        // to do it.
        // Parameters:
        //    "fElapsedTimeInSeconds", This contains how much time has passed since the last update of the particle system.
        public void UpdateParticleSystemFunctionExample(float fElapsedTimeInSeconds)
        {
        } // UpdateParticleSystemFunctionExample
        /// <summary>
        /// Each call lowers the rate by 2, whatever the elapsed time. It is floored at 0, capped at
        /// short.MaxValue, and a fractional rate is truncated. Called 60 times a second, a rate of
        /// 60 reaches 0 after 30 calls, half a second.
        /// </summary>
        public void UpdateParticleSystemFadeOutFast(float fElapsedTimeInSeconds)
        {
            int nParticlesPerSecond = (int)this.Emitter.ParticlesPerSecond;
            nParticlesPerSecond = MathHelper.Clamp(nParticlesPerSecond - 2, 0, short.MaxValue);
            this.Emitter.ParticlesPerSecond = nParticlesPerSecond;
        }

        #region Public Functions
        #endregion

        #region Private Functions
        #endregion
    } // pressStartClear

    // The gameplay screens' name for the BlockClear particle system
    internal class BlockClearSystem : pressStartClear
    {
        /// <summary>
        /// Adds nothing to pressStartClear; it only gives the gameplay screens their own type.
        /// </summary>
        public BlockClearSystem(Microsoft.Xna.Framework.Game cGame)
            : base(cGame)
        {
        }
    }
}
