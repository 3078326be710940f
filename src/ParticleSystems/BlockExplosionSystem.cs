using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DPSF.ParticleSystems
{
    /// <summary>
    /// Short bursts: the same upward spread as the block clear, with a 0.45 lifetime and one fixed
    /// size.
    /// </summary>
    class BlockExplosionSystem : DefaultSpriteParticleSystem
    {
        /// <summary>
        /// Min equals max, so the size range collapses to a single value.
        /// </summary>
        float mfSizeMin = 5.0f;
        float mfSizeMax = 5.0f;

        public BlockExplosionSystem(Game cGame)
            : base(cGame)
        {
        }

        /// <summary>
        /// Name is also what BlockTransformSystem reports, since it inherits this method.
        /// </summary>
        public override void AutoInitialize(GraphicsDevice cGraphicsDevice, ContentManager cContentManager) { 
            //Load the particle system with a texture to use for the particles in the system
            base.InitializeSpriteParticleSystem(cGraphicsDevice, cContentManager, 1000, 50000, "particles/test6");

            //Set the Particle System's Name
            Name = "Block Transform Particle System";

            //Initialize the Particle System to use this new data
            LoadParticleSystem();
        }

        /// <summary>
        /// The effect must define xColorBlendAmount. A missing name gives a null parameter and
        /// SetValue throws.
        /// </summary>
        protected override void SetEffectParameters()
        {
            //Configure any other effect parameters that are used in the shader file used by this particle system.

            //Set the ColorBlendAmount effect parameter
            Effect.Parameters["xColorBlendAmount"].SetValue(0.5f);
        }

        /// <summary>
        /// Overriding without calling base means no render state is set here.
        /// </summary>
        protected override void SetRenderState(RenderState cRenderState)
        {
        }

        public void InitializeParticleProperties(DefaultSpriteParticle cParticle)
        {
            //Set the Life Time for the particle
            cParticle.Lifetime = 0.45f;

            //Set the position for the particle based on the emitter's position.
            cParticle.Position = Emitter.PositionData.Position;

            //Build a random velocity vector for this particle using the Min and Max Velocity Vectors.
            Vector3 minVelocity = new Vector3(-200, -200, 0);
            // y lies between -200 and -400 either way, so bursts rise on screen before the
            // emitter's rotation.
            Vector3 maxVelocity = new Vector3(200, -400, 0);
            cParticle.Velocity = DPSFHelper.RandomVectorBetweenTwoVectors(minVelocity, maxVelocity);

            //Rotate the velocity vector by the emitter's orientation
            cParticle.Velocity = Vector3.Transform(cParticle.Velocity, Emitter.OrientationData.Orientation);


            cParticle.Width = cParticle.StartWidth = cParticle.EndWidth = cParticle.Height = cParticle.StartHeight = cParticle.EndHeight = RandomNumber.Next((int)mfSizeMin, (int)mfSizeMax);

            //Set all the colors of the particle to its color.
            cParticle.Color = cParticle.StartColor = cParticle.EndColor = DPSFHelper.RandomColor();
        }

        public void UpdateParticleFunctionExample(DefaultSpriteParticle cParticle, float fElapsedTimeInSeconds)
        {
        }

        public void UpdateParticleSystemFunctionExample(float fElapsedTimeInSeconds)
        {
        }

        /// <summary>
        /// Lowers the emission rate by 2 per call, floored at 0, not scaled by elapsed time.
        /// </summary>
        public void UpdateParticleSystemFadeOutFast(float fElapsedTimeInSeconds)
        {
            int iParticlesPerSecond = (int)Emitter.ParticlesPerSecond;
            iParticlesPerSecond = MathHelper.Clamp(iParticlesPerSecond - 2, 0, short.MaxValue);
            Emitter.ParticlesPerSecond = iParticlesPerSecond;
        }
    }

    // The gameplay screens' second system of the same kind, under the name BlockExplosionSystem gives itself
    class BlockTransformSystem : BlockExplosionSystem
    {
        /// <summary>
        /// Only a second type; every setting comes from BlockExplosionSystem.
        /// </summary>
        public BlockTransformSystem(Game cGame)
            : base(cGame)
        {
        }
    }
}
