// Small stand-in for the DPSF library (Dynamic Particle System Framework), written from the
// game's callers: a system of sprite particles drawn with one texture through a SpriteBatch in
// screen coordinates. Added particles start at the emitter with the system's initial
// properties, change from their start to their end colour and size over their lifetime, then die.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DPSF
{
    public abstract class DefaultSpriteParticleSystem
    {
        readonly List<DefaultSpriteParticle> mcParticles = new List<DefaultSpriteParticle>();
        readonly RenderState mcRenderState = new RenderState();
        Texture2D mcTexture;
        SpriteBatch mcSpriteBatch;
        int miMaxNumberOfParticles;
        float mfParticlesToEmit;

        public string Name;
        public bool Enabled = true;
        public bool Visible = true;
        public readonly ParticleEmitter Emitter = new ParticleEmitter();
        public readonly ParticleInitialProperties InitialProperties = new ParticleInitialProperties();
        protected readonly Random RandomNumber = new Random();
        protected readonly ParticleEffect Effect = new ParticleEffect();

        protected DefaultSpriteParticleSystem(Game cGame)
        {
        }

        // Each system loads its texture here, through InitializeSpriteParticleSystem.
        public abstract void AutoInitialize(GraphicsDevice cGraphicsDevice, ContentManager cContentManager);

        protected void InitializeSpriteParticleSystem(GraphicsDevice cGraphicsDevice, ContentManager cContentManager,
            int iNumberOfParticlesToAllocateMemoryFor, int iMaxNumberOfParticlesToAllow, string sTexturePath)
        {
            mcTexture = cContentManager.Load<Texture2D>(sTexturePath);
            mcSpriteBatch = new SpriteBatch(cGraphicsDevice);
            mcParticles.Capacity = iNumberOfParticlesToAllocateMemoryFor;
            miMaxNumberOfParticles = iMaxNumberOfParticlesToAllow;
        }

        protected void LoadParticleSystem()
        {
            mcParticles.Clear();
            SetEffectParameters();
        }

        // Called before every draw.
        protected virtual void SetEffectParameters()
        {
        }

        // Called before every draw.
        protected virtual void SetRenderState(RenderState cRenderState)
        {
        }

        public void AddParticles(int iNumberOfParticlesToAdd)
        {
            if (mcTexture == null)
            {
                return; // not initialised, or destroyed
            }

            for (int i = 0; i < iNumberOfParticlesToAdd && mcParticles.Count < miMaxNumberOfParticles; i++)
            {
                DefaultSpriteParticle cParticle = new DefaultSpriteParticle();
                InitializeParticleUsingInitialProperties(cParticle);
                mcParticles.Add(cParticle);
            }
        }

        // A new particle starts at the emitter, with its colours picked from the initial properties.
        // Lifetime and velocity are those the game's particle systems give their particles; the
        // particle has the size of the texture.
        protected virtual void InitializeParticleUsingInitialProperties(DefaultSpriteParticle cParticle)
        {
            cParticle.Lifetime = 0.75f;
            cParticle.Position = Emitter.PositionData.Position;
            cParticle.Velocity = DPSFHelper.RandomVectorBetweenTwoVectors(new Vector3(-200, -200, 0), new Vector3(200, -400, 0));
            cParticle.Velocity = Vector3.Transform(cParticle.Velocity, Emitter.OrientationData.Orientation);
            cParticle.Width = cParticle.StartWidth = cParticle.EndWidth = mcTexture.Width;
            cParticle.Height = cParticle.StartHeight = cParticle.EndHeight = mcTexture.Height;
            cParticle.StartColor = Color.Lerp(InitialProperties.StartColorMin, InitialProperties.StartColorMax, (float)RandomNumber.NextDouble());
            cParticle.EndColor = Color.Lerp(InitialProperties.EndColorMin, InitialProperties.EndColorMax, (float)RandomNumber.NextDouble());
            cParticle.Color = cParticle.StartColor;
        }

        internal void Update(float fElapsedTimeInSeconds)
        {
            mfParticlesToEmit += Emitter.ParticlesPerSecond * fElapsedTimeInSeconds;
            AddParticles((int)mfParticlesToEmit);
            mfParticlesToEmit -= (int)mfParticlesToEmit;

            for (int i = mcParticles.Count - 1; i >= 0; i--)
            {
                DefaultSpriteParticle cParticle = mcParticles[i];
                cParticle.mfElapsedTime += fElapsedTimeInSeconds;
                if (cParticle.mfElapsedTime >= cParticle.Lifetime)
                {
                    mcParticles.RemoveAt(i);
                    continue;
                }

                // Here every particle moves and lerps its size and colour from start to end; in
                // DPSF a particle changes only through the events its system registers.
                float fLerp = cParticle.mfElapsedTime / cParticle.Lifetime;
                cParticle.Position += cParticle.Velocity * fElapsedTimeInSeconds;
                cParticle.Width = MathHelper.Lerp(cParticle.StartWidth, cParticle.EndWidth, fLerp);
                cParticle.Height = MathHelper.Lerp(cParticle.StartHeight, cParticle.EndHeight, fLerp);
                cParticle.Color = Color.Lerp(cParticle.StartColor, cParticle.EndColor, fLerp);
            }
        }

        internal void Draw()
        {
            if (mcTexture == null)
            {
                return;
            }

            SetEffectParameters();
            SetRenderState(mcRenderState);

            // xColorBlendAmount blends from the texture's own colours (0) to the particle's colour (1).
            float fColorBlendAmount = Effect.Parameters["xColorBlendAmount"].GetValueSingle();
            Vector2 sOrigin = new Vector2(mcTexture.Width / 2f, mcTexture.Height / 2f);

            mcSpriteBatch.Begin();
            foreach (DefaultSpriteParticle cParticle in mcParticles)
            {
                Color sUntinted = new Color(cParticle.Color.A, cParticle.Color.A, cParticle.Color.A, cParticle.Color.A);
                Vector2 sScale = new Vector2(cParticle.Width / mcTexture.Width, cParticle.Height / mcTexture.Height);
                mcSpriteBatch.Draw(mcTexture, new Vector2(cParticle.Position.X, cParticle.Position.Y), null,
                    Color.Lerp(sUntinted, cParticle.Color, fColorBlendAmount), 0f, sOrigin, sScale, SpriteEffects.None, 0f);
            }
            mcSpriteBatch.End();
        }

        // Drops the particles and the sprite batch; the texture belongs to the ContentManager.
        internal void Destroy()
        {
            mcParticles.Clear();
            if (mcSpriteBatch != null)
            {
                mcSpriteBatch.Dispose();
                mcSpriteBatch = null;
            }
            mcTexture = null;
        }
    }

    public class ParticleEmitter
    {
        public readonly PositionData PositionData = new PositionData();
        public readonly OrientationData OrientationData = new OrientationData();
        public float ParticlesPerSecond;    // particles the system adds by itself each second
    }

    public class PositionData
    {
        public Vector3 Position;
    }

    public class OrientationData
    {
        public Quaternion Orientation = Quaternion.Identity;
    }

    // Ranges a new particle's start and end colours are picked from.
    public class ParticleInitialProperties
    {
        public Color StartColorMin = Color.White;
        public Color StartColorMax = Color.White;
        public Color EndColorMin = Color.White;
        public Color EndColorMax = Color.White;
    }

    // Stands for the particle shader; its one parameter is read when drawing.
    public class ParticleEffect
    {
        public readonly Dictionary<string, ParticleEffectParameter> Parameters = new Dictionary<string, ParticleEffectParameter>
        {
            { "xColorBlendAmount", new ParticleEffectParameter(1f) }
        };
    }

    public class ParticleEffectParameter
    {
        float mfValue;

        public ParticleEffectParameter(float fValue)
        {
            mfValue = fValue;
        }

        public void SetValue(float fValue)
        {
            mfValue = fValue;
        }

        public float GetValueSingle()
        {
            return mfValue;
        }
    }

    // XNA 3.1's device render state, handed to SetRenderState before drawing. The game's
    // overrides set nothing on it, so it carries nothing: particles are drawn alpha blended.
    public class RenderState
    {
    }
}
