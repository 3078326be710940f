// Stand-in for Xbox Live's Guide (Microsoft.Xna.Framework.GamerServices), which MonoGame lacks.
// Xbox Live is a sign-in and billing service that cannot be had here: nobody is signed in, the
// marketplace never sells nor shows (the Guide is never visible), and the trial flag answers
// unpaid to every player. Only a test's own call may set it to paid or the Guide to visible.
// The storage device selector hands back the storage stand-in at once.
using System;
using System.Threading;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        static bool isTrialMode = true;

        /// <summary>
        /// True while the game is not bought. The setter is for tests only.
        /// </summary>
        public static bool IsTrialMode
        {
            get { return isTrialMode; }
            internal set { isTrialMode = value; }
        }

        /// <summary>
        /// True while the Guide (the marketplace) is shown over the game. The setter is for tests only.
        /// </summary>
        public static bool IsVisible { get; internal set; }

        /// <summary>
        /// Opening the marketplace buys nothing here: the trial flag stays as it is.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            IAsyncResult result = new SelectorResult(state);
            // The callback runs here, before this method returns, unlike XNA, which calls it later
            // once a device is chosen.
            if (callback != null)
                callback(result);
            return result;
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return new StorageDevice();
        }

        class SelectorResult : IAsyncResult
        {
            readonly object state;
            readonly ManualResetEvent handle = new ManualResetEvent(true);

            public SelectorResult(object state)
            {
                this.state = state;
            }

            public object AsyncState { get { return state; } }
            public WaitHandle AsyncWaitHandle { get { return handle; } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }
    }
}
