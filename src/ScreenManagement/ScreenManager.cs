#region File Description
/*
 * Background info:
 *                  Keeps the stack of screens, updates and draws them and gives input to the top
 *                  active one. Also holds what every screen shares: the settings, the block
 *                  textures, the menu sounds, the storage device and the trial check.
 */
#endregion
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace KollectivXbox360
{
    #region ScreenManager
    /// <summary>
    /// The screen manager is a component which manages one or more GameScreen instances.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        #region Fields
        /// <summary>
        /// Static, so every screen reads the same settings without a manager reference. The volume
        /// code below reads fxVolume and voiceVolume from it each time it runs.
        /// </summary>
        public static Gamesettings gameSettings = new Gamesettings();

        /// <summary>
        /// Filled in LoadContent from "block1" to "block7": block[0] holds block1 and block[6]
        /// holds block7. These stay null until LoadContent has run.
        /// </summary>
        public static Texture2D[] block = new Texture2D[7];
        public static Texture2D Torpedo, ColorBomb, ClusterBomb, Randomizer, StickyBomb;
        public static Texture2D pausePage;

        /// <summary>
        /// Loaded in LoadContent and null before it. HelpScreen draws the button_a and button_b
        /// pictures from here.
        /// </summary>
        public SpriteFont mainFont;
        public Texture2D button_a, button_b, button_x, button_y;

        /// <summary>
        /// SetUpStorageDevice and StorageDeviceSetup both work through this object.
        /// </summary>
        public StorageDeviceManager deviceManager = new StorageDeviceManager();

        /// <summary>
        /// The screen stack, bottom first, with the last element drawn on top. screensToUpdate is a
        /// copy made each frame, so screens can be added or removed during Update without breaking
        /// the walk over the stack.
        /// </summary>
        List<GameScreen> screens = new List<GameScreen>();
        List<GameScreen> screensToUpdate = new List<GameScreen>();

        /// <summary>
        /// One snapshot per frame, read at the start of Update and passed only to the screen that
        /// has focus.
        /// </summary>
        internal InputState input = new InputState();

        ContentManager content;
        SpriteBatch spriteBatch;
        Texture2D blankTexture;

        /// <summary>
        /// One instance per sound. Play stops an instance before restarting it, so a sound never
        /// overlaps itself.
        /// </summary>
        SoundEffectInstance menuSelect, menuPing, error, shimmer, explosion, clusterExplosion, voice;

        /// <summary>
        /// Tells AddScreen and RemoveScreen whether to load and unload a screen's content now.
        /// Until then, LoadContent does it for the screens already added.
        /// </summary>
        bool isInitialized;

        /// <summary>
        /// Static, so RandomBetween draws from one shared sequence.
        /// </summary>
        static Random random = new Random();
        #endregion

        #region Properties
        /// <summary>
        /// A SpriteBatch shared by all the screens.
        /// </summary>
        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }

        /// <summary>
        /// True once the storage device has been asked for.
        /// </summary>
        public bool StorageDeviceSetup
        {
            // The selector runs asynchronously, so this stays false right after
            // SetUpStorageDevice. It turns true only once the callback has stored a chosen device.
            get { return deviceManager.Device != null; }
        }
        #endregion

        #region Initialization
        public ScreenManager(Game game)
            : base(game)
        {
        }

        /// <summary>
        /// base.Initialize runs LoadContent, which loads the screens already added. Only after that
        /// is isInitialized set, so later AddScreen calls load their screens themselves.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            isInitialized = true;
        }

        protected override void LoadContent()
        {
            // A separate ContentManager for the shared assets, released as a whole in
            // UnloadContent.
            content = new ContentManager(Game.Services, "Content");

            spriteBatch = new SpriteBatch(GraphicsDevice);

            // A 1x1 white texture. FadeBackBufferToBlack stretches it over the viewport and tints
            // it black.
            blankTexture = new Texture2D(GraphicsDevice, 1, 1);
            blankTexture.SetData(new Color[] { Color.White });

            for (int i = 0; i < block.Length; i++)
                block[i] = content.Load<Texture2D>("textures/game/block" + (i + 1).ToString());
            Torpedo = content.Load<Texture2D>("textures/game/torpedo");
            ColorBomb = content.Load<Texture2D>("textures/game/colorbomb");
            ClusterBomb = content.Load<Texture2D>("textures/game/clusterbomb");
            Randomizer = content.Load<Texture2D>("textures/game/randomizer");
            StickyBomb = content.Load<Texture2D>("textures/game/stickybomb");
            pausePage = content.Load<Texture2D>("textures/backgrounds/pausepage");

            mainFont = content.Load<SpriteFont>("spritefonts/miramonte18");
            button_a = content.Load<Texture2D>("textures/controller/button_a");
            button_b = content.Load<Texture2D>("textures/controller/button_b");
            button_x = content.Load<Texture2D>("textures/controller/button_x");
            button_y = content.Load<Texture2D>("textures/controller/button_y");

            menuSelect = content.Load<SoundEffect>("audio/sfx/menuselect").CreateInstance();
            menuPing = content.Load<SoundEffect>("audio/sfx/menuping").CreateInstance();
            error = content.Load<SoundEffect>("audio/sfx/error").CreateInstance();
            shimmer = content.Load<SoundEffect>("audio/sfx/shimmer").CreateInstance();
            explosion = content.Load<SoundEffect>("audio/sfx/explosion").CreateInstance();
            clusterExplosion = content.Load<SoundEffect>("audio/sfx/clusterexplosion").CreateInstance();
            voice = content.Load<SoundEffect>("audio/sfx/kollectiv").CreateInstance();
            // This must come after the instances are created, because it sets their volumes.
            UpdateAudioVolumes();

            // Picks up the screens added before initialization, such as the two the game adds in
            // its constructor.
            foreach (GameScreen screen in screens)
            {
                screen.LoadContent();
            }
        }

        protected override void UnloadContent()
        {
            content.Unload();

            foreach (GameScreen screen in screens)
            {
                screen.UnloadContent();
            }
        }
        #endregion

        #region Update and Draw
        /// <summary>
        /// Lets each screen run its logic; only the top active screen handles input.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Input is read before any screen updates, so all screens see the same snapshot this
            // frame.
            input.Update();

            screensToUpdate.Clear();

            foreach (GameScreen screen in screens)
                screensToUpdate.Add(screen);

            // While the game window is not active, no screen gets input.
            bool otherScreenHasFocus = !Game.IsActive;
            bool coveredByOtherScreen = false;

            while (screensToUpdate.Count > 0)
            {
                // The walk goes from the top of the stack downward.
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];

                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                // Every screen updates, even covered ones, so their transitions keep running.
                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                if (screen.ScreenState == ScreenState.TransitionOn ||
                    screen.ScreenState == ScreenState.Active)
                {
                    // Only the highest screen that is transitioning on or active gets input. Every
                    // screen below it sees otherScreenHasFocus as true.
                    if (!otherScreenHasFocus)
                    {
                        screen.HandleInput(input);

                        otherScreenHasFocus = true;
                    }

                    // A non-popup covers every screen below it. For example, with Background,
                    // Start and the Help popup on the stack: Help gets the input, Start is not
                    // covered but loses focus, and Background is passed coveredByOtherScreen as
                    // true.
                    if (!screen.IsPopup)
                        coveredByOtherScreen = true;
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // Drawn bottom first so upper screens paint over lower ones. Screens that are
            // transitioning off are still drawn; only Hidden screens are skipped.
            foreach (GameScreen screen in screens)
            {
                if (screen.ScreenState == ScreenState.Hidden)
                    continue;

                screen.Draw(gameTime);
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// The screen goes on top of the stack and first takes part in the next Update.
        /// </summary>
        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer)
        {
            screen.ControllingPlayer = controllingPlayer;
            screen.ScreenManager = this;
            // Clearing this lets a screen that was exiting be added again.
            screen.IsExiting = false;

            if (isInitialized)
            {
                screen.LoadContent();
            }

            screens.Add(screen);
        }

        /// <summary>
        /// Removes a screen at once; ExitScreen lets it transition off first.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            // Content is unloaded only after initialization, mirroring AddScreen.
            if (isInitialized)
            {
                screen.UnloadContent();
            }

            screens.Remove(screen);
            // Also removed from this frame's update list, so a screen that exits during Update is
            // not updated again later in the same frame.
            screensToUpdate.Remove(screen);
        }

        /// <summary>
        /// A copy of the stack, bottom first.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            // A copy, so a caller can loop over it while screens are added or removed.
            return screens.ToArray();
        }

        /// <summary>
        /// Draws a black sprite over the whole screen, used to fade screens in and out and to darken what lies under a popup.
        /// </summary>
        public void FadeBackBufferToBlack(int alpha)
        {
            Viewport viewport = GraphicsDevice.Viewport;

            spriteBatch.Begin();

            // The alpha is cast to byte: 0 leaves the screen unchanged and 255 makes it fully
            // black. Callers pass 255 - TransitionAlpha, which stays in that range.
            spriteBatch.Draw(blankTexture,
                             new Rectangle(0, 0, viewport.Width, viewport.Height),
                             new Color((byte)0, (byte)0, (byte)0, (byte)alpha));

            spriteBatch.End();
        }

        public float RandomBetween(float min, float max)
        {
            // Scales NextDouble's [0, 1) into [min, max). For example, min 2, max 6 and a draw of
            // 0.25 give 2 + 0.25 * 4 = 3.
            return min + (float)random.NextDouble() * (max - min);
        }

        /// <summary>
        /// The game's trial check: true until the game is bought on the marketplace.
        /// </summary>
        public bool IsTrialMode()
        {
            return Guide.IsTrialMode;
        }

        public void SetUpStorageDevice()
        {
            // Returns at once; the device is stored later by the selector's callback.
            deviceManager.PromptForDevice();
        }
        #endregion

        #region Sounds
        /// <summary>
        /// Sets the shared sounds to the volumes in the settings.
        /// </summary>
        public void UpdateAudioVolumes()
        {
            // Effects use fxVolume and the voice uses voiceVolume. Play sets the volume again each
            // time, so a change shows on the next play even without this call.
            menuSelect.Volume = gameSettings.fxVolume;
            menuPing.Volume = gameSettings.fxVolume;
            error.Volume = gameSettings.fxVolume;
            shimmer.Volume = gameSettings.fxVolume;
            explosion.Volume = gameSettings.fxVolume;
            clusterExplosion.Volume = gameSettings.fxVolume;
            voice.Volume = gameSettings.voiceVolume;
        }

        /// <summary>
        /// Stop then Play restarts the sound from the start. A second call while the sound is still
        /// playing cuts off the first.
        /// </summary>
        void Play(SoundEffectInstance sound, float volume)
        {
            sound.Volume = volume;
            sound.Stop();
            sound.Play();
        }

        /// <summary>
        /// Each wrapper passes the current volume from the settings, so a volume changed in the
        /// options applies at once.
        /// </summary>
        public void PlayMenuSelect() { Play(menuSelect, gameSettings.fxVolume); }
        public void PlayMenuPing() { Play(menuPing, gameSettings.fxVolume); }
        public void PlayError() { Play(error, gameSettings.fxVolume); }
        public void PlayShimmer() { Play(shimmer, gameSettings.fxVolume); }
        public void PlayExplosion() { Play(explosion, gameSettings.fxVolume); }
        public void PlayClusterExplosion() { Play(clusterExplosion, gameSettings.fxVolume); }
        public void PlayVoice() { Play(voice, gameSettings.voiceVolume); }
        #endregion
    }
    #endregion
}
