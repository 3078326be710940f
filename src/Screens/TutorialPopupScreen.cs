using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using System.Collections.Generic;
using DPSF;
using DPSF.ParticleSystems;

namespace KollectivXbox360
{
    #region TutorialPopupScreen
    /// <summary>
    /// This is the popup layered screen for the tutorial no more quite forms
    /// A lot more simpler then before, UPDATED
    /// </summary>
    class TutorialPopupScreen : GameScreen
    {
        #region Members

        ContentManager content;
        Texture2D popupTexture;
        SpriteFont pauseFont;

        int id;
        int alpha;
        int pass;
        List<Vector2> pointsList = new List<Vector2>();
        int pointsListSkip = 3;
        int pointsPositionOne;
        int pointsPositionTwo;

        Vector2 playFieldPosition = new Vector2(133f, 72f);
        Vector2 where;

        bool SelectionLineEnabled;

        DPSF.ParticleSystemManager pSystemManager = new ParticleSystemManager();
        LineSelectionSystem pLineSelectionSystem;
        #endregion
        /// <summary>
        /// Constructor taking an int into the screen, which is a 'task' 1,2,3, etc for the gameplay to check when user presses button
        /// </summary>
        public TutorialPopupScreen(int task)
        {
            //set some defaults
            IsPopup = true;
            id = task;
            alpha = 0;
            pass = 0;
        }
        #region Overrides

        public override void LoadContent()
        {
            //load content
            if (content == null)
            {
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            }

            pauseFont = content.Load<SpriteFont>("spritefonts/gamemiramonte26");
            string textureName = "textures/backgrounds/task" + id.ToString();

            popupTexture = content.Load<Texture2D>(textureName);

            pLineSelectionSystem = new LineSelectionSystem(ScreenManager.Game);
            pSystemManager.AddParticleSystem(pLineSelectionSystem);								// Add to Particle System Manager
            pLineSelectionSystem.AutoInitialize(ScreenManager.GraphicsDevice, content);
            pLineSelectionSystem.Visible = true;
            pLineSelectionSystem.Enabled = true;
            pLineSelectionSystem.Emitter.PositionData.Position = Vector3.Zero;

            //setup the line selection, hardcoded into here because the values are hardcoded in gameplayscreen
            if (id == 2)
            {
                SetUpLineSelectionForTaskTwo(4);
            }
            if (id == 3)
            {
                SetUpLineSelectionForTaskThree(4);
            }
            if (id == 5)
            {
                SetUpLineSelectionForTaskFive(12);
            }
                        
        }// end load content

        public override void UnloadContent()
        {
            pSystemManager.DestroyAllParticleSystems();
            content.Unload();
        }// end unload

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            float fElapsedTimeSec = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (IsActive)
            {
                if (id == 2 || id == 3 || id == 5)
                {
                    //update the selection line
                    HandleSelectionLine();
                }
                
                if (pass == 0)
                {
                    alpha += (int)(650f * fElapsedTimeSec);

                    if (alpha >= 255)
                    {
                        alpha = 255;
                        pass = 1;
                    }
                }
                if (pass == 2)
                {
                    alpha -= (int)(650f * fElapsedTimeSec);

                    if (alpha <= 10)
                    {
                        alpha = 0;
                        pass = 3;
                    }
                }
                if (pass == 3)
                {
                    pointsList.Clear(); // clear the points list to fix a bug
                    pSystemManager.DestroyAndRemoveAllParticleSystem(); // destroy the particle manager and system
                    ExitScreen(); // exit screen
                }
                pSystemManager.UpdateAllParticleSystems(fElapsedTimeSec); // update the particle manager
            }
        }// end update

        public override void HandleInput(InputState input)
        {
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }

            if (pass == 1)
            {
                PlayerIndex player;
                PlayerIndex? selPlayerIndex = (PlayerIndex)ScreenManager.gameSettings.selPlayerIndex;

                if (id != 7)
                {
                    if (input.IsMenuCancel(selPlayerIndex, out player))
                    {
                        pass = 2;
                    }
                    if (input.IsMenuSelect(selPlayerIndex, out player))
                    {
                        pass = 2;
                        return;
                    }
                }
                else if (id == 7)
                {
                    //exit the screen to menu
                    if (input.IsMenuCancel(selPlayerIndex, out player))
                    {
                        pass = 2;
                        TutorialGameplayScreen.exitToMenu = true;
                    }
                    if (input.IsMenuSelect(selPlayerIndex, out player))
                    {
                        pass = 2;
                    }
                }
            }
        }// end input

        /// <summary>
        /// Sets the selection line up for task three, taken from GameplayScreen, eh well this is messy, cba to fix it, its in the code
        /// because the values are hardcoded, if i could be bothered i would make the class setta and destoys for the outside world,
        /// but make sure this is setup before i call it.
        /// </summary>
        public void SetUpLineSelectionForTaskThree(int playFieldSize)
        {
            //empty list for difference pieceSize situations
            pointsList.Clear();
            int line = 7;
            int fieldStart = (18 - playFieldSize) / 2;
            int fieldEnd = fieldStart + (playFieldSize - 1);

            int startX = (int)playFieldPosition.X + (32 * line);
            int startY = (int)playFieldPosition.Y + (32 * fieldStart);
            int endX = startX + 32;
            int endY = (int)playFieldPosition.Y + (32 * fieldEnd) + 32;

            // set up the block clear sqaure around the playing field
            int xPos = startX;
            while (xPos < endX)
            {
                pointsList.Add(new Vector2(xPos, startY));
                xPos++;
            }
            int yPos = startY;
            while (yPos < endY)
            {
                pointsList.Add(new Vector2(endX, yPos));
                yPos++;
            }
            xPos = endX;
            while (xPos > startX)
            {
                pointsList.Add(new Vector2(xPos, endY));
                xPos--;
            }
            yPos = endY;
            while (yPos > startY)
            {
                pointsList.Add(new Vector2(startX, yPos));
                yPos--;
            }
            // set up the point checks
            pointsPositionOne = 0;
            pointsPositionTwo = pointsList.Count / 2;
            SelectionLineEnabled = true;
        }// end set up the selection line

        /// <summary>
        /// Sets the selection line up for task two, taken from GameplayScreen, eh well this is messy, cba to fix it, its in the code
        /// because the values are hardcoded, if i could be bothered i would make the class setta and destoys for the outside world,
        /// but make sure this is setup before i call it.
        /// </summary>
        public void SetUpLineSelectionForTaskTwo(int playFieldSize)
        {
            //empty list for difference pieceSize situations
            pointsList.Clear();
            int line = 8;
            int fieldStart = (18 - playFieldSize) / 2;
            int fieldEnd = (fieldStart + playFieldSize) - 1;

            int startX = (int)playFieldPosition.X + (32 * fieldStart);
            int endX = (int)playFieldPosition.X + (32 * fieldEnd) + 32;

            int startY = (int)playFieldPosition.Y + (32 * line);
            int endY = startY + 32;

            // set up the block clear sqaure around the playing field
            // draw line along the top of the playfield
            int xPos = startX;
            while (xPos < endX)
            {
                pointsList.Add(new Vector2(xPos, startY));
                xPos++;
            }
            // draw line down by the right hand side
            int yPos = startY;
            while (yPos < endY)
            {
                pointsList.Add(new Vector2(endX, yPos));
                yPos++;
            }
            // draw line along bottom of playfield
            xPos = endX;
            while (xPos > startX)
            {
                pointsList.Add(new Vector2(xPos, endY));
                xPos--;
            }
            // draw line up by the left hand side of the playfield
            yPos = endY;
            while (yPos > startY)
            {
                pointsList.Add(new Vector2(startX, yPos));
                yPos--;
            }
            // set up the point checks
            pointsPositionOne = 0;
            pointsPositionTwo = pointsList.Count / 2;
            SelectionLineEnabled = true;
        }// end set selection line

        /// <summary>
        /// Sets the selection line up for task five, taken from GameplayScreen, eh well this is messy, cba to fix it, its in the code
        /// because the values are hardcoded, if i could be bothered i would make the class setta and destoys for the outside world,
        /// but make sure this is setup before i call it.
        /// </summary>
        public void SetUpLineSelectionForTaskFive(int playFieldSize)
        {
            //empty list for difference pieceSize situations
            pointsList.Clear();
            int line = 4;
            int fieldStart = (18 - playFieldSize) / 2;
            int fieldEnd = (fieldStart + playFieldSize) - 1;

            int startX = (int)playFieldPosition.X + (32 * fieldStart);
            int endX = (int)playFieldPosition.X + (32 * fieldEnd) + 32;

            int startY = (int)playFieldPosition.Y + (32 * line);
            int endY = startY + 32;

            // set up the block clear sqaure around the playing field
            // draw line along the top of the playfield
            int xPos = startX;
            while (xPos < endX)
            {
                pointsList.Add(new Vector2(xPos, startY));
                xPos++;
            }
            // draw line down by the right hand side
            int yPos = startY;
            while (yPos < endY)
            {
                pointsList.Add(new Vector2(endX, yPos));
                yPos++;
            }
            // draw line along bottom of playfield
            xPos = endX;
            while (xPos > startX)
            {
                pointsList.Add(new Vector2(xPos, endY));
                xPos--;
            }
            // draw line up by the left hand side of the playfield
            yPos = endY;
            while (yPos > startY)
            {
                pointsList.Add(new Vector2(startX, yPos));
                yPos--;
            }
            // set up the point checks
            pointsPositionOne = 0;
            pointsPositionTwo = pointsList.Count / 2;
            SelectionLineEnabled = true;
        }// end set selection line

        /// <summary>
        /// Handles the selection line, This is so so sloppy, I really can't be bothered to write up and document this, it works, horrible and
        /// should of been done in a much more generic way... however i really can't be bothered, its taken from the last project a few days before.
        /// </summary>
        public void HandleSelectionLine()
        {            
            pointsPositionOne += pointsListSkip;
            pointsPositionTwo += pointsListSkip;

            if (pointsPositionOne >= pointsList.Count)
            {
                pointsPositionOne = 0;
            }
            if (pointsPositionTwo >= pointsList.Count)
            {
                pointsPositionTwo = 0;
            }

            // first point
            where.X = pointsList[pointsPositionOne].X;
            where.Y = pointsList[pointsPositionOne].Y;
            // set the new position for particles
            pLineSelectionSystem.Emitter.PositionData.Position = new Vector3(where.X, where.Y, 0f);
            // Finally, add the particles to the particle system
            pLineSelectionSystem.AddParticles(5);
            // second point
            where.X = pointsList[pointsPositionTwo].X;
            where.Y = pointsList[pointsPositionTwo].Y;
            // set the new position for particles
            pLineSelectionSystem.Emitter.PositionData.Position = new Vector3(where.X, where.Y, 0f);
            // Finally, add the particles to the particle system
            pLineSelectionSystem.AddParticles(5);
        }// end selection line

        #endregion

        #region Draw

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();

            spriteBatch.Draw(popupTexture, new Vector2(0f, 0f), new Color(Color.White, (byte)alpha));

            spriteBatch.End();

            if (id == 2 || id == 3 || id == 5)
            {
                pSystemManager.DrawAllParticleSystems();
            }
        }// end draw

        #endregion
    }// end class
    #endregion
}// end namespace
