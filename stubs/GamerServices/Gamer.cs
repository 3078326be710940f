// Stand-in for Xbox Live's signed-in gamers (Microsoft.Xna.Framework.GamerServices): nobody is
// ever signed in, so every player's slot holds null.
namespace Microsoft.Xna.Framework.GamerServices
{
    public class SignedInGamer
    {
        public string Gamertag { get; internal set; }
    }

    public class SignedInGamerCollection
    {
        public SignedInGamer this[PlayerIndex index]
        {
            get { return null; }
        }
    }

    public static class Gamer
    {
        public static readonly SignedInGamerCollection SignedInGamers = new SignedInGamerCollection();
    }
}
