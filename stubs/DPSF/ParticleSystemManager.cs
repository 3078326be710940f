// Small stand-in for the DPSF library (Dynamic Particle System Framework), written from the
// game's callers: updates, draws and destroys the particle systems a screen adds to it.
using System.Collections.Generic;

namespace DPSF
{
    public class ParticleSystemManager
    {
        readonly List<DefaultSpriteParticleSystem> mcParticleSystems = new List<DefaultSpriteParticleSystem>();

        public void AddParticleSystem(DefaultSpriteParticleSystem cParticleSystem)
        {
            if (!mcParticleSystems.Contains(cParticleSystem))
            {
                mcParticleSystems.Add(cParticleSystem);
            }
        }

        // A disabled system is not updated.
        public void UpdateAllParticleSystems(float fElapsedTimeInSeconds)
        {
            foreach (DefaultSpriteParticleSystem cParticleSystem in mcParticleSystems)
            {
                if (cParticleSystem.Enabled)
                {
                    cParticleSystem.Update(fElapsedTimeInSeconds);
                }
            }
        }

        // An invisible system is not drawn.
        public void DrawAllParticleSystems()
        {
            foreach (DefaultSpriteParticleSystem cParticleSystem in mcParticleSystems)
            {
                if (cParticleSystem.Visible)
                {
                    cParticleSystem.Draw();
                }
            }
        }

        // Destroys the systems' particles and drawing resources; the systems stay in the manager.
        public void DestroyAllParticleSystems()
        {
            foreach (DefaultSpriteParticleSystem cParticleSystem in mcParticleSystems)
            {
                cParticleSystem.Destroy();
            }
        }

        public void DestroyAndRemoveAllParticleSystem()
        {
            DestroyAllParticleSystems();
            mcParticleSystems.Clear();
        }
    }
}
