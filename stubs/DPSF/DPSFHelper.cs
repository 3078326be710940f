// Small stand-in for the DPSF library (Dynamic Particle System Framework), written from the
// game's callers: the two random helpers its particle systems use.
using System;
using Microsoft.Xna.Framework;

namespace DPSF
{
    public static class DPSFHelper
    {
        static readonly Random mcRandom = new Random();

        // A vector whose every component lies between those of the two given vectors.
        public static Vector3 RandomVectorBetweenTwoVectors(Vector3 sVector1, Vector3 sVector2)
        {
            return new Vector3(MathHelper.Lerp(sVector1.X, sVector2.X, (float)mcRandom.NextDouble()),
                               MathHelper.Lerp(sVector1.Y, sVector2.Y, (float)mcRandom.NextDouble()),
                               MathHelper.Lerp(sVector1.Z, sVector2.Z, (float)mcRandom.NextDouble()));
        }

        // An opaque colour of random red, green and blue.
        public static Color RandomColor()
        {
            return new Color(mcRandom.Next(256), mcRandom.Next(256), mcRandom.Next(256));
        }
    }
}
