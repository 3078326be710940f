/*
 * Draws the animated menu background and keeps its looping music and drifting blocks running.
 * LoadContent must run before Update or Draw, since both use the textures and sound instance it
 * creates. Each Update advances the title animation frame, spawns MenuBlock objects at the screen
 * edges after a random delay, moves them and drops those that have left the screen. Draw then uses
 * the blox list and currentFrame to render the background, the blocks and the title art in three
 * sprite batches, in that order so each later layer sits on top.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using DPSF;
using DPSF.ParticleSystems;

namespace KollectivXbox360
{
    #region MenuBlock

    /// <summary>
    /// Holds one drifting menu block: its position in pixels, its velocity in pixels per second, an
    /// index into BackgroundScreen's seven block textures and an alpha value used when drawn.
    /// </summary>
    public class MenuBlock
    {
        public Vector2 position { get; set; }
        public Vector2 velocity { get; set; }
        public int color { get; set; }
        public float alpha { get; set; }

        public MenuBlock(Vector2 pos, Vector2 vel, int col, float alp)
        {
            position = pos;
            velocity = vel;
            color = col;
            alpha = alp;
        }

        /// <summary>
        /// Moves the block by velocity scaled by the frame time, so its speed does not depend on
        /// frame rate. The fade takes 0.3 per call rather than per second and stops once alpha is
        /// 15 or below; for example, a block spawned at alpha 127 drops below 15 after about 374
        /// updates and ends near 14.8.
        /// </summary>
        public void Update(float elapsed)
        {
            position += velocity * elapsed;

            if (alpha > 15f)
            {
                alpha -= 0.3f;
            }
        }
    }

    #endregion

    #region Background Screen

    /// <summary>
    /// A screen that draws the animated menu background.
    /// </summary>
    internal class BackgroundScreen : GameScreen
    {
        #region Fields

        ContentManager content;

        // The main texture
        Texture2D backgroundTexture;

        Texture2D titleAnimation;
        Texture2D titleEnding;
        Texture2D kollectivLogo;
        Texture2D blocksOverlay;

        /// <summary>
        /// Block textures block1 to block7 are loaded into indices 0 to 6; MenuBlock.color indexes
        /// this array.
        /// </summary>
        Texture2D[] blocks = new Texture2D[7];

        
        //Variables for the animaton of the title
        int currentFrame;
        /// <summary>
        /// The title animation has five 96-pixel frames side by side in titleAnimation;
        /// currentFrame picks which one is drawn.
        /// </summary>
        int numFrames = 5;
        float frameCounter;
        float frameDelay = 0.095f;

        /// <summary>
        /// Time since the last block spawn; blockDelay is the wait before the next spawn and is
        /// re-rolled after each one.
        /// </summary>
        float blockCounter;
        float blockDelay = 0.065f;
        List<MenuBlock> blox = new List<MenuBlock>();

        SoundEffect menuTrack;
        SoundEffectInstance menuTrackInstance;
        /// <summary>
        /// Set once the looping track starts, so Play is called only on the first Update.
        /// </summary>
        bool menuTrackPlayed;
        #endregion

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public BackgroundScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }


        /// <summary>
        /// Loads graphics content.
        /// </summary>
        public override void LoadContent()
        {
            // The ContentManager is created only if there is none, so a second LoadContent call
            // reuses it.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            // Load the background texture
            backgroundTexture = content.Load<Texture2D>("textures/backgrounds/main");
            kollectivLogo = content.Load<Texture2D>("textures/backgrounds/kollectivLogowblocks");
            titleAnimation = content.Load<Texture2D>("textures/backgrounds/360animation");
            titleEnding = content.Load<Texture2D>("textures/backgrounds/titleending");
            blocksOverlay = content.Load<Texture2D>("textures/backgrounds/blocksOverlay");

            menuTrack = content.Load<SoundEffect>("audio/music/track2");
            menuTrackInstance = menuTrack.CreateInstance();
            menuTrackInstance.IsLooped = true;
            menuTrackInstance.Volume = ScreenManager.gameSettings.musicVolume;

            for (int i = 1; i < 8; i++)
            {
                blocks[i - 1] = content.Load<Texture2D>("textures/game/block" + i);

            }
        }


        /// <summary>
        /// Unloads graphics content.
        /// </summary>
        public override void UnloadContent()
        {
            menuTrackInstance.Dispose();
            content.Unload();
        }


        #endregion

        #region Update and Draw


        /// <summary>
        /// Updates the background screen. Unlike most screens, this should not
        /// transition off even if it has been covered by another screen: it is
        /// supposed to be covered, after all! This overload forces the
        /// coveredByOtherScreen parameter to false in order to stop the base
        /// Update method wanting to transition off.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // The volume is copied from the settings every frame, so a settings change takes
            // effect while the track plays.
            menuTrackInstance.Volume = ScreenManager.gameSettings.musicVolume;
            if (!menuTrackPlayed)
            {
                menuTrackInstance.Play();
                menuTrackPlayed = true;
            }
            //Animation
            frameCounter += elapsed;
            // After more than 0.095 seconds the frame advances and wraps from 4 back to 0;
            // resetting the counter to zero drops any overshoot, so each frame lasts slightly
            // longer than the delay.
            if (frameCounter > frameDelay)
            {
                currentFrame++;
                if (currentFrame > numFrames - 1)
                {
                    currentFrame = 0;
                }

                frameCounter = 0;
            }

            //Block particles
            blockCounter += elapsed;

            if (blockCounter >= blockDelay)
            {
                // The roll picks a spawn edge by bands: below 23 is left, 23 to 46 right, 47 to 73
                // top and above 73 bottom. For an integer these bands do not overlap and leave no
                // gap, so exactly one branch runs.
                int whichEdge = (int)ScreenManager.RandomBetween(0, 100);
                Vector2 blockPos = Vector2.Zero;
                Vector2 blockVelocity = Vector2.Zero;
                int blockColor = 0;
                float blockAlpha = (int)ScreenManager.RandomBetween(127, 192);

                // Left-edge blocks start just off screen at X -40, at a height between 400 and
                // 675, and move right at 100 to 300 pixels per second; the other edges mirror
                // this.
                if (whichEdge < 23)
                {
                    blockPos.X = -40;
                    blockPos.Y = ScreenManager.RandomBetween(400, 675);

                    blockVelocity.X = ScreenManager.RandomBetween(100, 300);
                    blockVelocity.Y = 0;

                    blockColor = (int)ScreenManager.RandomBetween(0, 6);
                }

                if (whichEdge >= 23 && whichEdge <= 46)
                {
                    blockPos.X = 1320;
                    blockPos.Y = ScreenManager.RandomBetween(400, 675);

                    blockVelocity.X = ScreenManager.RandomBetween(-100, -300);
                    blockVelocity.Y = 0;

                    blockColor = (int)ScreenManager.RandomBetween(0, 6);
                }

                if (whichEdge > 46 && whichEdge <= 73)
                {
                    blockPos.X = ScreenManager.RandomBetween(585, 1270);
                    blockPos.Y = -40;

                    blockVelocity.X = 0;
                    blockVelocity.Y = ScreenManager.RandomBetween(100, 300);

                    blockColor = (int)ScreenManager.RandomBetween(0, 6);
                }

                if (whichEdge > 73)
                {
                    blockPos.X = ScreenManager.RandomBetween(585, 1270);
                    blockPos.Y = 760;

                    blockVelocity.X = 0;
                    blockVelocity.Y = ScreenManager.RandomBetween(-100, -300);

                    blockColor = (int)ScreenManager.RandomBetween(0, 6);
                }

                blox.Add(new MenuBlock(blockPos, blockVelocity, blockColor, blockAlpha));

                blockCounter = 0;
                blockDelay = ScreenManager.RandomBetween(0.055f, 0.6f);
            }

            // Iterates over a copy of the list so blocks can be removed from blox inside the loop
            // without breaking its enumeration.
            blox.ToList().ForEach(m =>
            {

                m.Update(elapsed);

                // A block is removed once it passes a limit beyond the edge it heads toward: X
                // above 1380 or below -100, Y above 820 or below -100. The sign of each velocity
                // component decides which limit is tested.
                if (m.velocity.X > 0)
                {
                    if (m.position.X > 1380)
                    {
                        blox.Remove(m);
                    }
                }

                if (m.velocity.X < 0)
                {
                    if (m.position.X < -100)
                    {
                        blox.Remove(m);
                    }
                }

                if (m.velocity.Y > 0)
                {
                    if (m.position.Y > 820)
                    {
                        blox.Remove(m);
                    }
                }

                if (m.velocity.Y < 0)
                {
                    if (m.position.Y < -100)
                    {
                        blox.Remove(m);
                    }
                }
            });

            base.Update(gameTime, otherScreenHasFocus, false);
        }


        /// <summary>
        /// Draws the background screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Rectangle fullscreen = new Rectangle(0, 0, viewport.Width, viewport.Height);

            // TransitionAlpha serves as a grey level for the background and title art, so they
            // darken toward black while the screen transitions; the blocks use their own alpha and
            // ignore it.
            byte fade = TransitionAlpha;

            //First batch render the background so that no particles are obscured
            spriteBatch.Begin();

            spriteBatch.Draw(backgroundTexture, fullscreen,
                             new Color(fade, fade, fade));

            spriteBatch.End();

            // Blocks get their own alpha-blended batch after the background so they show over it,
            // and before the overlay and logo so those stay on top.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

            foreach (MenuBlock x in blox)
            {
                spriteBatch.Draw(blocks[x.color],
                                x.position,
                                new Color(Color.White, (byte)x.alpha));
            }

            spriteBatch.End();

            spriteBatch.Begin();

            spriteBatch.Draw(blocksOverlay, Vector2.Zero, new Color(fade, fade, fade));
            spriteBatch.Draw(kollectivLogo, new Vector2(96, 96), new Color(fade, fade, fade));
            spriteBatch.Draw(titleEnding, new Vector2(215, 130), new Color(fade, fade, fade));
            // The source rectangle picks one 96 by 96 frame from the strip; for currentFrame 3 it
            // starts at X 288.
            spriteBatch.Draw(titleAnimation, new Rectangle(430,70,96,96),new Rectangle(currentFrame * 96, 0, 96, 96), new Color(fade, fade, fade));
            
            spriteBatch.End();
        }


        #endregion
    }

    #endregion
}
