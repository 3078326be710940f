/*
 * Runs the title screen: ten letter tiles slide in to form the "Press" and "Start" rows, and after
 * 2.5 seconds of active time any of four controllers may press Start. That press stores the
 * controller index in gameSettings, hides the tiles and sets a flag that Update turns into ten
 * coloured particle bursts plus a shatter sound. About 0.8 seconds after the bursts the screen
 * exits and adds a MainMenuScreen. HandleInput only sets flags for Update to act on, and the
 * particle system is advanced in Update and drawn in Draw through the shared
 * ParticleSystemManager.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using DPSF;
using DPSF.ParticleSystems;
using Microsoft.Xna.Framework.Audio;

namespace KollectivXbox360
{
    class StartScreen : GameScreen
    {
        ContentManager content;
        /// <summary>
        /// Indices 0 to 4 hold press1 to press5 and indices 5 to 9 hold start1 to start5; for
        /// example i = 7 loads "textures/menu/start" + (7 - 4), which is start3.
        /// </summary>
        Texture2D[] pressStart = new Texture2D[10];
        /// <summary>
        /// Seconds of active time since the screen appeared; once this passes 2.5, Start presses
        /// are accepted.
        /// </summary>
        float counter = 0.0f;
        /// <summary>
        /// Seconds since the bursts fired; once this passes 0.80, the screen hands over to the main
        /// menu.
        /// </summary>
        float shatterCounter = 0;
        bool readyForInput = false;
        /// <summary>
        /// Set by HandleInput and cleared by Update right after the bursts fire, so they fire only
        /// once.
        /// </summary>
        bool exploding = false;
        bool drawBoxes = true;
        bool startShatterCounter = false;

        List<Letters> letterList = new List<Letters>();

        SoundEffect shatter;
        ParticleSystemManager pSystemManager = new ParticleSystemManager();
        pressStartClear pStartClearSystem;


        public StartScreen()
        {

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            // The fade-in takes half a second and there is no transition off time.
            TransitionOffTime = TimeSpan.FromSeconds(0.0);
        }

        public override void LoadContent()
        {
            if (content == null)
            {
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            }

            for(int i = 0; i < 10; i++)
            {
                if(i < 5)
                {
                    string texture = "textures/menu/press" + (i+1).ToString();
                    pressStart[i] = content.Load<Texture2D>(texture);
                }
                else
                {
                    string texture = "textures/menu/start" + (i - 4).ToString();
                    pressStart[i] = content.Load<Texture2D>(texture);
                }
            }

            //Press
            letterList.Add(new Letters(0, new Vector2(430, -75), new Vector2(430, 275), new Vector2(0, 200), 0.25f));
            // In every entry the fourth vector moves along a single axis from the second vector
            // toward the third; entry 1, for example, starts at x = -75 and moves +200 on x toward
            // x = 494. Targets sit 64 pixels apart on rows y = 275 and y = 403.
            letterList.Add(new Letters(1, new Vector2(-75, 275), new Vector2(494, 275), new Vector2(200, 0), 0.25f));
            letterList.Add(new Letters(2, new Vector2(558, 795), new Vector2(558, 275), new Vector2(0, -200), 0.25f));
            letterList.Add(new Letters(3, new Vector2(1350, 275), new Vector2(622, 275), new Vector2(-200, 0), 0.25f));
            letterList.Add(new Letters(4, new Vector2(686, -75), new Vector2(686, 275), new Vector2(0, 200), 0.25f));

            //Start
            letterList.Add(new Letters(5, new Vector2(-75, 403), new Vector2(494, 403), new Vector2(200, 0), 0.25f));
            letterList.Add(new Letters(6, new Vector2(558, 795), new Vector2(558, 403), new Vector2(0, -200), 0.25f));
            letterList.Add(new Letters(7, new Vector2(1350, 403), new Vector2(622, 403), new Vector2(-200, 0), 0.25f));
            letterList.Add(new Letters(8, new Vector2(686, -75), new Vector2(686, 403), new Vector2(0, 200), 0.25f));
            letterList.Add(new Letters(9, new Vector2(1350, 403), new Vector2(750, 403), new Vector2(-200, 0), 0.25f));

            // Create the particle system
            pStartClearSystem = new pressStartClear(ScreenManager.Game);
            // Registering with the manager lets UpdateAllParticleSystems and
            // DrawAllParticleSystems reach the system; it is then initialized with this screen's
            // content manager.
            pSystemManager.AddParticleSystem(pStartClearSystem);

            // Load and initialize the particle system with a texture to use for the particles in the system
            pStartClearSystem.AutoInitialize(ScreenManager.GraphicsDevice, content);

            #region ParticleSystemProperties
            pStartClearSystem.Emitter.PositionData.Position = new Vector3(0, 0, 0);
            // The system stays disabled and hidden until Update turns both on when the bursts
            // fire.
            pStartClearSystem.Enabled = false;
            pStartClearSystem.Visible = false;

            #endregion


            //Load sound
            shatter = content.Load<SoundEffect>("audio/sfx/blockshatter");
        }

        public override void UnloadContent()
        {
            content.Unload();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            float fDelta = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // The tiles move and the input delay counts only while IsActive is true, so the 2.5 s
            // delay is measured in active time.
            if (IsActive)
            {
                foreach (Letters x in letterList)
                {
                    x.Update(fDelta);
                }
                counter += fDelta;
                if (counter > 2.5f)
                    readyForInput = true;
            }

            if(exploding)
            {
                // Starting the counter here ties the 0.80 s exit delay to the moment the bursts
                // fire.
                startShatterCounter = true;
                pStartClearSystem.Enabled = true;
                pStartClearSystem.Visible = true;

                //Set particle end colors
                pStartClearSystem.InitialProperties.EndColorMin = new Color(181, 63, 0);
                pStartClearSystem.InitialProperties.EndColorMax = new Color(255, 105, 5);
                // Each burst sets its end-colour range and emitter position just before its own
                // AddParticles call, because the next burst overwrites both. Ten bursts of 35 make
                // 350 particles, each placed about 30 pixels right of and below a tile's target;
                // tile 0 rests at (430, 275) and its burst starts at (460, 307).
                pStartClearSystem.Emitter.PositionData.Position = new Vector3(460, 307, 0);
                pStartClearSystem.AddParticles(35);

                pStartClearSystem.InitialProperties.EndColorMin = new Color(92, 28, 28);
                pStartClearSystem.InitialProperties.EndColorMax = new Color(255, 0, 0);
                pStartClearSystem.Emitter.PositionData.Position = new Vector3(524, 307, 0);
                pStartClearSystem.AddParticles(35);

                pStartClearSystem.InitialProperties.EndColorMin = new Color(27, 98, 27);
                pStartClearSystem.InitialProperties.EndColorMax = new Color(0, 192, 0);
                pStartClearSystem.Emitter.PositionData.Position = new Vector3(590, 307, 0);
                pStartClearSystem.AddParticles(35);

                pStartClearSystem.InitialProperties.EndColorMin = new Color(156, 125, 75);
                pStartClearSystem.InitialProperties.EndColorMax = new Color(245, 255, 0);
                pStartClearSystem.Emitter.PositionData.Position = new Vector3(655, 307, 0);
                pStartClearSystem.AddParticles(35);

                pStartClearSystem.InitialProperties.EndColorMin = new Color(2, 54, 114);
                pStartClearSystem.InitialProperties.EndColorMax = new Color(0, 0, 192);
                pStartClearSystem.Emitter.PositionData.Position = new Vector3(717, 307, 0);
                pStartClearSystem.AddParticles(35);

                //SECOND LINE
                pStartClearSystem.InitialProperties.EndColorMin = new Color(159, 88, 140);
                pStartClearSystem.InitialProperties.EndColorMax = new Color(218, 94, 171);
                pStartClearSystem.Emitter.PositionData.Position = new Vector3(525, 436, 0);
                pStartClearSystem.AddParticles(35);

                pStartClearSystem.InitialProperties.EndColorMin = new Color(159, 88, 140);
                pStartClearSystem.InitialProperties.EndColorMax = new Color(218, 94, 171);
                pStartClearSystem.Emitter.PositionData.Position = new Vector3(589, 436, 0);
                pStartClearSystem.AddParticles(35);


                pStartClearSystem.InitialProperties.EndColorMin = new Color(156, 125, 75);
                pStartClearSystem.InitialProperties.EndColorMax = new Color(245, 255, 0);
                pStartClearSystem.Emitter.PositionData.Position = new Vector3(653, 436, 0);
                pStartClearSystem.AddParticles(35);


                pStartClearSystem.InitialProperties.EndColorMin = new Color(27, 98, 27);
                pStartClearSystem.InitialProperties.EndColorMax = new Color(0, 192, 0);
                pStartClearSystem.Emitter.PositionData.Position = new Vector3(717, 436, 0);
                pStartClearSystem.AddParticles(35);


                pStartClearSystem.InitialProperties.EndColorMin = new Color(92, 28, 28);
                pStartClearSystem.InitialProperties.EndColorMax = new Color(255, 0, 0);
                pStartClearSystem.Emitter.PositionData.Position = new Vector3(780, 436, 0);
                pStartClearSystem.AddParticles(35);
                //END OF SECOND LINE
                shatter.Play();

                // Clearing the flag makes the burst a one-time event; later frames only advance
                // the counter below.
                exploding = false;
            }
            if(startShatterCounter)
            {
                shatterCounter += fDelta;
                // Once more than 0.80 s of frame time has passed since the bursts, the screen
                // exits and a MainMenuScreen is added for the same ControllingPlayer.
                if(shatterCounter > 0.80f)
                {
                    ExitScreen();
                    ScreenManager.AddScreen(new MainMenuScreen(), ControllingPlayer);
                }
            }

            // Particles update on every frame, outside the IsActive check, so the bursts keep
            // moving while the screen exits.
            pSystemManager.UpdateAllParticleSystems(fDelta);
        }

        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");
            PlayerIndex player;

            // Start is ignored until the 2.5 s delay has passed, and again after the first
            // accepted press, because readyForInput is cleared below.
            if (readyForInput)
            {
                // All four controller indices are polled, and the loop does not stop at the first
                // press, so the highest index that presses in the same frame wins; pads 1 and 3
                // together store 3.
                for (int i = 0; i < 4; i++)
                {
                    if (input.IsNewButtonPress(Buttons.Start, (PlayerIndex)i, out player))
                    {
                        exploding = true;
                        // Hiding the tiles leaves only the particle bursts on screen.
                        drawBoxes = false;
                        ScreenManager.gameSettings.selPlayerIndex = i;
                        readyForInput = false;
                    }
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();

            if (drawBoxes)
            {
                foreach (Letters x in letterList)
                {
                    // GetTextureId picks one of the ten loaded textures, and GetAlpha, cast to
                    // byte, sets the alpha of a white tint.
                    spriteBatch.Draw(pressStart[x.GetTextureId()], x.GetPosition(), new Color(Color.White, (byte)x.GetAlpha()));
                }
            }
            spriteBatch.End();
            // Particles are drawn after the sprite batch ends, so they appear over the tiles, and
            // the transition fade is applied last over both.
            pSystemManager.DrawAllParticleSystems();

            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }

    }
}
