/*
 * Runs the main menu as a five-slot carousel of icon blocks centred on x = 538, where the middle
 * block is the current choice. HandleInput starts a shift with MoveRight or MoveLeft. Each of
 * these copies the block at one edge into a new block beyond the opposite edge and marks the
 * centre block to shrink and its neighbour to grow. Update then slides every block 100 pixels,
 * animates scale, alpha and rotation, and removes the block that leaves the strip. Draw paints the
 * blocks, edge faders and two caption lines, and records the enlarged block's ID in
 * currentlySelectedID, which HandleInput reads to open the matching screen.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using System.Linq;
#endregion

namespace KollectivXbox360
{
    /// <summary>
    /// The main menu screen is the first thing displayed when the game starts up.
    /// </summary>
    internal class MainMenuScreen : MenuScreen
    {


        /// <summary>
        /// Created on the first LoadContent and owned by this screen; every texture and the font
        /// come through it, and UnloadContent releases them all at once.
        /// </summary>
        ContentManager content;

        Texture2D selector;
        /// <summary>
        /// faderBlock is drawn at half scale just outside each end of the strip (x 238 and 838),
        /// and faderblock2 over the two outermost visible slots (x 338 and 738); the right-hand
        /// copies are flipped horizontally.
        /// </summary>
        Texture2D faderBlock, faderblock2;

        Texture2D experimentalMenuHeader;

        SpriteFont menuFont;

        /// <summary>
        /// Latest GameTime handed to Update, stored by UpdateGameTime on each active frame.
        /// </summary>
        Microsoft.Xna.Framework.GameTime gameTime;

        /// <summary>
        /// Blocks in the strip, in no fixed order: list index does not match screen slot, so code
        /// finds blocks by X position and names them by blockID. It holds five blocks at rest and
        /// six during a shift.
        /// </summary>
        List<mainMenuBlock> menuBlockList = new List<mainMenuBlock>();

        /// <summary>
        /// True from MoveRight or MoveLeft until Update removes the block that passes an end of the
        /// strip; left, right and select input is ignored while it is set.
        /// </summary>
        bool menuMoving;
        /// <summary>
        /// Multiplies each per-frame X step in Update: MoveRight stores -1 so blocks travel toward
        /// smaller X, and MoveLeft stores 1.
        /// </summary>
        int menuMovingDirection; //1 left (grow the right + 1), -1 right (grow the left+1)
        /// <summary>
        /// Pixels travelled in the current shift, counted up to half a block width (100) and reset
        /// to 0 when the shift ends.
        /// </summary>
        int menuDistanceMoved; //How many units have been changed

        /// <summary>
        /// Written by Draw from the enlarged or growing block and read by HandleInput on select: 0
        /// buy, 1 help, 2 play, 3 options, 4 exit, 5 high scores.
        /// </summary>
        int currentlySelectedID;

        /// <summary>
        /// Indexed by block ID; LoadContent fills entries 0 to 5 with short names matching the
        /// texture names, leaving the last entry null.
        /// </summary>
        string[] blockIdTextureNames = new string[7];

        /// <summary>
        /// Static, so a rebuild can be requested without a reference to this screen; Update checks
        /// it only while this screen is active, and RefreshMenu clears it.
        /// </summary>
        public static bool RefreshNeeded;

        /// <summary>
        /// Side of one block's source square in pixels; half of it, 100, is both the spacing
        /// between slots and the distance of one shift.
        /// </summary>
        int blockWidth = 200;
        /// <summary>
        /// Slots sit at basePos + 100 * k for k = 0 to 4, giving X 338, 438, 538, 638 and 738, with
        /// 538 as the centre.
        /// </summary>
        int basePos = 338;

        public MainMenuScreen()
            : base("Main Menu")
        {
            // Set the transition-in time of this screen to one half of a second.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);

            // Set the transition-off time of this screen to zero so it transitions instantly.
            TransitionOffTime = TimeSpan.FromSeconds(0.0);
        }

        /// <summary>
        /// Load graphics content for the menu.
        /// </summary>
        public override void LoadContent()
        {
            //Setup the content manager
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            // Font for the two caption lines drawn under the strip.
            menuFont = content.Load<SpriteFont>("spritefonts/miramonte18");

            // Asks ScreenManager to set up storage unless its StorageDeviceSetup flag reports this
            // as already done.
            if (!ScreenManager.StorageDeviceSetup)
                ScreenManager.SetUpStorageDevice();

            // Slot 0 (x 338) gets the buy block, ID 0, in trial mode and the high scores block, ID
            // 5, in the full game. The last constructor argument is true only for the play block
            // in the centre slot.
            if (ScreenManager.IsTrialMode() == true) //Check to see if the game is still a trial, otherwise, don't bother
                menuBlockList.Add(new mainMenuBlock(new Vector2(basePos, 338), 0, content.Load<Texture2D>("textures/menu/lgbuy"), false));
            else
                menuBlockList.Add(new mainMenuBlock(new Vector2(basePos, 338), 5, content.Load<Texture2D>("textures/menu/lghigh"), false));

            // The remaining slots step by blockWidth / 2 = 100: help at 438, play at 538 (centre),
            // options at 638 and exit at 738.
            menuBlockList.Add(new mainMenuBlock(new Vector2(basePos + blockWidth / 2, 338), 1, content.Load<Texture2D>("textures/menu/lghelp"), false));
            menuBlockList.Add(new mainMenuBlock(new Vector2(basePos + (blockWidth / 2) * 2, 338), 2, content.Load<Texture2D>("textures/menu/lgplay"), true));
            menuBlockList.Add(new mainMenuBlock(new Vector2(basePos + (blockWidth / 2) * 3, 338), 3, content.Load<Texture2D>("textures/menu/lgoptions"), false));
            menuBlockList.Add(new mainMenuBlock(new Vector2(basePos + (blockWidth / 2) * 4, 338), 4, content.Load<Texture2D>("textures/menu/lgexit"), false));

            blockIdTextureNames[0] = "buy";
            blockIdTextureNames[1] = "help";
            blockIdTextureNames[2] = "play";
            blockIdTextureNames[3] = "options";
            blockIdTextureNames[4] = "exit";
            blockIdTextureNames[5] = "high";

            selector = content.Load<Texture2D>("textures/menu/lgselector");
            faderBlock = content.Load<Texture2D>("textures/menu/lgfaderblock");
            faderblock2 = content.Load<Texture2D>("textures/menu/lgfaderblock2");
        }

        /// <summary>
        /// Unloads graphics content for this screen.
        /// </summary>
        public override void UnloadContent()
        {
            // Releases every asset loaded through this screen's ContentManager, including the
            // textures RefreshMenu requested again.
            content.Unload();
        }

        /// <summary>
        /// Called from Update on each active frame.
        /// </summary>
        void UpdateGameTime(Microsoft.Xna.Framework.GameTime gt)
        {
            gameTime = gt;
        }

        /// <summary>
        /// Refreshes the menu
        /// </summary>
        public void RefreshMenu() //Allows us to refresh the menu incase we need to change the options
        {
            // Cleared first so that each request causes one rebuild.
            RefreshNeeded = false;

            // Drops every block, including any extra edge block and scaling state from a shift,
            // then rebuilds the LoadContent layout so slot 0 follows the current trial state.
            // ContentManager returns the already loaded asset when a name is requested again.
            this.menuBlockList.Clear();

            if (ScreenManager.IsTrialMode() == true) //Check to see if the game is still a trial, otherwise, don't bother
                menuBlockList.Add(new mainMenuBlock(new Vector2(basePos, 338), 0, content.Load<Texture2D>("textures/menu/lgbuy"), false));
            else
                menuBlockList.Add(new mainMenuBlock(new Vector2(basePos, 338), 5, content.Load<Texture2D>("textures/menu/lghigh"), false));

            menuBlockList.Add(new mainMenuBlock(new Vector2(basePos + blockWidth / 2, 338), 1, content.Load<Texture2D>("textures/menu/lghelp"), false));
            menuBlockList.Add(new mainMenuBlock(new Vector2(basePos + (blockWidth / 2) * 2, 338), 2, content.Load<Texture2D>("textures/menu/lgplay"), true));
            menuBlockList.Add(new mainMenuBlock(new Vector2(basePos + (blockWidth / 2) * 3, 338), 3, content.Load<Texture2D>("textures/menu/lgoptions"), false));
            menuBlockList.Add(new mainMenuBlock(new Vector2(basePos + (blockWidth / 2) * 4, 338), 4, content.Load<Texture2D>("textures/menu/lgexit"), false));
        }

        /// <summary>
        /// When the user cancels the main menu, ask if they want to exit the game.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {

            // Accepting this box calls ConfirmExitMessageBoxAccepted, which exits the game.
            MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen("Are you sure you want to exit Kollectiv?");

            confirmExitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmExitMessageBox, playerIndex);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // The base update runs first so that the screen's transition state is advanced before
            // IsActive is read.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            //Simple update - set a few things and move around the items if the menu is moving
            if (IsActive)
            {
                // Seconds since the last frame; this drives every rate below: 400 px/s slide, 1.2
                // scale/s, 127 alpha/s and 12.54 rad/s.
                float deltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

                UpdateGameTime(gameTime);

                // A pending rebuild happens before any movement, so the slide below works on the
                // new blocks.
                if(RefreshNeeded)
                    RefreshMenu();

                if (menuMoving == true)
                {
                    // Truncated to whole pixels: at 60 frames per second, 400 * 0.0167 = 6.67
                    // becomes 6, so a 100-pixel shift takes 17 frames (16 of 6, then the 4 left).
                    int distanceToMove = (int)(400 * deltaTime); //Move 400 units per second

                    // Caps the step at what remains of the 100-pixel shift, so every block lands
                    // exactly on a slot X and menuDistanceMoved reaches exactly 100.
                    if (distanceToMove > blockWidth / 2 - menuDistanceMoved)
                        distanceToMove = blockWidth / 2 - menuDistanceMoved;

                    //Move all of the latest blocks
                    foreach (mainMenuBlock b in menuBlockList)
                    {
                        // Every block, the new edge block included, slides by the same signed
                        // step.
                        b.blockPosition = new Vector2(b.blockPosition.X + distanceToMove * menuMovingDirection, b.blockPosition.Y);

                        // Only the two blocks marked by MoveRight or MoveLeft animate; direction 1
                        // grows a block toward selection and -1 shrinks it back.
                        if (b.blockScaling == true)
                        {
                            float newScale = b.blockScale;
                            // Scale runs between 0.5 and 0.8 at 1.2 per second, so the full 0.3
                            // change takes 0.25 s, the same time as a 100-pixel slide at 400 px/s.
                            newScale = MathHelper.Clamp((newScale + b.blockScalingDirection * 1.20f * deltaTime), 0.5f, 0.8f);
                            b.blockScale = newScale;

                            float newAlpha = b.blockAlpha;
                            // Alpha is clamped to 160 through 255 and truncated to int each frame;
                            // at 127 per second, one 0.25 s shift moves it by about 32, not across
                            // the whole range.
                            newAlpha = MathHelper.Clamp((newAlpha + b.blockScalingDirection * 127 * deltaTime), 160, 255);
                            b.blockAlpha = (int)newAlpha;

                            // Growing blocks spin forward and shrinking ones spin back at 12.54
                            // rad/s, about half a turn in 0.25 s, inside the range 0 to 6.275.
                            if (b.blockScalingDirection == 1)
                            {
                                float newRotation = b.blockRotation;
                                newRotation = MathHelper.Clamp((newRotation + 12.54f * deltaTime), 0f, 6.275f);

                                b.blockRotation = newRotation;
                            }

                            if (b.blockScalingDirection == -1)
                            {
                                float newRotation = b.blockRotation;
                                newRotation = MathHelper.Clamp((newRotation - 12.54f * deltaTime), 0f, 6.275f);

                                b.blockRotation = newRotation;
                            }

                            // Ends a shrink once scale is within 0.01 of 0.5, snapping the scale
                            // and leaving rotation at 3.14, half a turn.
                            if (b.blockScalingDirection == -1 && b.blockScale < 0.51f && b.blockScale > 0.49f)
                            {

                                b.blockScale = 0.5f; //Fix up any decimal errors

                                //End the scaling on this block, it's done
                                b.blockScaling = false;
                                b.blockScalingDirection = 0;
                                b.blockRotation = 3.14f;
                            }

                            // Same snap for a grow at 0.8, leaving rotation at 6.28, a full turn;
                            // with direction back to 0 and scale of at least 0.75, Draw treats
                            // this block as the selection.
                            if (b.blockScalingDirection == 1 && b.blockScale < 0.81f && b.blockScale > 0.79f)
                            {

                                b.blockScale = 0.8f; //Fix up any decimal errors

                                //End the scaling on this block, it's done
                                b.blockScaling = false;
                                b.blockScalingDirection = 0;
                                b.blockRotation = 6.28f;
                            }

                        }



                    }



                    // Progress is counted once per frame, not once per block.
                    menuDistanceMoved += distanceToMove;

                    // After 100 pixels every block sits one slot over, and one block lies just
                    // outside the strip: at 238 after a right move or at 838 after a left move.
                    if (menuDistanceMoved >= blockWidth / 2) //Wrap it up!
                    {
                        // Iterates a copy made by ToList, so removing from menuBlockList inside
                        // the loop does not break enumeration.
                        menuBlockList.ToList().ForEach(b =>
                        {
                            if (menuMovingDirection == -1) //Wrapping left
                            {
                                // basePos - blockWidth / 2 = 238 is where the block from the
                                // leftmost slot ends up; the shift state resets only in this
                                // branch, when such a block is found.
                                if (b.blockPosition.X <= basePos - blockWidth / 2)
                                {
                                    menuBlockList.Remove(b);

                                    menuMoving = false;
                                    menuMovingDirection = 0;
                                    menuDistanceMoved = 0;
                                }
                            }
                            else if (menuMovingDirection == 1)
                            {
                                // basePos + 500 = 838 is where the block from the rightmost slot
                                // (738) ends up.
                                if (b.blockPosition.X >= basePos + (blockWidth / 2) * 5)
                                {
                                    menuBlockList.Remove(b);

                                    menuMoving = false;
                                    menuMovingDirection = 0;
                                    menuDistanceMoved = 0;
                                }
                            }
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Left and right start a shift only while none is running, and select also waits for the
        /// shift to end; cancel is always checked. Every check uses the controller stored in
        /// gameSettings.selPlayerIndex.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            if (menuMoving == false)
            {
                // MoveRight slides blocks toward smaller X and brings the block to the right of
                // centre into the middle.
                if (input.IsMenuRight((PlayerIndex)ScreenManager.gameSettings.selPlayerIndex)) //Moving Right
                {
                    ScreenManager.PlayMenuPing();

                    MoveRight();
                }

                // MoveLeft slides blocks toward larger X and brings the block to the left of
                // centre into the middle.
                if (input.IsMenuLeft((PlayerIndex)ScreenManager.gameSettings.selPlayerIndex)) //Moving Left
                {
                    ScreenManager.PlayMenuPing();

                    MoveLeft();
                }
            }


            PlayerIndex playerIndex;

            // Cancel asks for confirmation, and accepting the box closes the game through
            // ConfirmExitMessageBoxAccepted.
            if (input.IsMenuCancel((PlayerIndex)ScreenManager.gameSettings.selPlayerIndex, out playerIndex))
            {
                this.ScreenManager.PlayMenuSelect();

                MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen("Are you sure you want to quit playing?");

                confirmExitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;

                ScreenManager.AddScreen(confirmExitMessageBox, playerIndex);
            }

            // playerIndex now holds the controller that pressed select, and each new screen is
            // added for that controller.
            if (input.IsMenuSelect((PlayerIndex)ScreenManager.gameSettings.selPlayerIndex, out playerIndex) && menuMoving == false)
            {
                this.ScreenManager.PlayMenuSelect();

                switch (currentlySelectedID)
                {
                    // The trial check is repeated here, so the buy block opens nothing once the
                    // game is no longer a trial.
                    case 0:

                        if(ScreenManager.IsTrialMode() == true)
                            ScreenManager.AddScreen(new PurchasePopUpScreen(playerIndex), playerIndex);

                        break;

                    case 1:

                        ScreenManager.AddScreen(new HelpScreen(), playerIndex);

                        break;

                    case 2:

                        ScreenManager.AddScreen(new GameStartScreen(), playerIndex);

                        break;

                    case 3:

                        ScreenManager.AddScreen(new KollectivOptions(), playerIndex);

                        break;

                    // The exit block asks for the same confirmation as cancel.
                    case 4:

                        MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen("Are you sure you want to quit playing?");

                        confirmExitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;

                        ScreenManager.AddScreen(confirmExitMessageBox, playerIndex);

                        break;

                    case 5:

                        ScreenManager.AddScreen(new HighScoresScreen(), playerIndex);

                        break;

                    // Any other ID does nothing.
                    default:
                        break;

                }
            }
        }

        /// <summary>
        /// Handler for every quit confirmation box on this screen; it ends the whole game.
        /// </summary>
        void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.Game.Exit();
        }

        #region Helper Functions

        /// <summary>
        /// One scan finds blocks within 25 pixels of three slots: the leftmost visible (338), the
        /// centre (538) and its right neighbour (638). The leftmost block's ID and texture are
        /// copied into a new block at 838, which slides into slot 738 while the original leaves to
        /// 238 and is removed by Update, so the strip turns like a ring. The centre block is set to
        /// shrink and its right neighbour to grow.
        /// </summary>
        private void MoveRight() //Move all the items to the right, growing the right once shrinking the left
        {
            menuMoving = true;
            menuMovingDirection = -1;

            int indexToGrab = -1, indexToShrink = -1, indexToGrow = -1;

            //Its easier to do this loop once than continuously throughout the method

            menuBlockList.ForEach(b =>
            {
                if (b.blockPosition.X >= basePos - 25 && b.blockPosition.X <= basePos + 25)     //Grab a texture to add onto the far right of the list
                {
                    indexToGrab = menuBlockList.IndexOf(b);
                }

                if (b.blockPosition.X >= basePos + (blockWidth / 2) * 2 - 25 && b.blockPosition.X <= basePos + (blockWidth / 2) * 2 + 25)  //Grab the block that is about to be shrunk
                {
                    indexToShrink = menuBlockList.IndexOf(b);
                }

                if (b.blockPosition.X >= basePos + (blockWidth / 2) * 3 - 25 && b.blockPosition.X <= basePos + (blockWidth / 2) * 3 + 25)  //Grab the block that is about to be grown
                {
                    indexToGrow = menuBlockList.IndexOf(b);
                }
            });

            //Create a new block at the far right half-spot (off the screen to the place)
            menuBlockList.Add(new mainMenuBlock(new Vector2(basePos + (blockWidth / 2) * 5, 338), menuBlockList[indexToGrab].blockID, menuBlockList[indexToGrab].blockTexture, false));

            //Schedule a shrink on the block at the moment
            menuBlockList[indexToShrink].blockScaling = true;
            menuBlockList[indexToShrink].blockScalingDirection = -1;

            //Schedule a grow on the block to the right of center
            menuBlockList[indexToGrow].blockScaling = true;
            menuBlockList[indexToGrow].blockScalingDirection = 1;
        }

        /// <summary>
        /// Mirror of MoveRight: copies the rightmost block into a new block at 238, marks the
        /// centre block to shrink and the block at 438 to grow, and Update later removes the block
        /// that reaches 838.
        /// </summary>
        private void MoveLeft() //Move all the items to the left
        {
            menuMoving = true;
            menuMovingDirection = 1;

            int indexToGrab = -1, indexToShrink = -1, indexToGrow = -1;

            //Its easier to do this loop once than continuously throughout the method

            menuBlockList.ForEach(b =>
            {
                // Only a lower bound is checked, so any block at 738 or further right matches; at
                // rest, only the rightmost slot is there.
                if (b.blockPosition.X >= basePos + (blockWidth / 2) * 4)     //Grab the texture on the far right to add onto the far left of the list
                {
                    indexToGrab = menuBlockList.IndexOf(b);
                }

                if (b.blockPosition.X >= basePos + (blockWidth / 2) * 2 - 25 && b.blockPosition.X <= basePos + (blockWidth / 2) * 2 + 25)  //Grab the block that is about to be shrunk
                {
                    indexToShrink = menuBlockList.IndexOf(b);
                }

                if (b.blockPosition.X >= basePos + (blockWidth / 2) - 25 && b.blockPosition.X <= basePos + (blockWidth / 2) + 25)  //Grab the block that is about to be grown
                {
                    indexToGrow = menuBlockList.IndexOf(b);
                }
            });

            //Create a new block at the far left half-spot (off the screen to the place)
            if (indexToShrink > -1 && indexToGrow > -1 && indexToGrab > -1)
            {
                menuBlockList.Add(new mainMenuBlock(new Vector2(basePos - blockWidth / 2, 338), menuBlockList[indexToGrab].blockID, menuBlockList[indexToGrab].blockTexture, false));

                //Schedule a shrink on the block at the moment
                menuBlockList[indexToShrink].blockScaling = true;
                menuBlockList[indexToShrink].blockScalingDirection = -1;

                //Schedule a grow on the block to the left of center
                menuBlockList[indexToGrow].blockScaling = true;
                menuBlockList[indexToGrow].blockScalingDirection = 1;
            }
        }

        #endregion

        /// <summary>
        /// SpriteBatch.Begin with no arguments draws in call order, so later draws land on top and
        /// the layer depth of 1.0 has no effect; the two passes put the selected or growing block
        /// over its neighbours.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin();

            //Draw the normal blocks
            foreach (mainMenuBlock currBlock in menuBlockList)
            {
                // First pass: every block that is not growing, which includes a settled selected
                // block, so that block is drawn twice.
                if (currBlock.blockScaling == false || currBlock.blockScalingDirection != 1)
                {
                    // The origin at the centre of the 200 by 200 source square makes the position
                    // the block's centre, so rotation and scale act around it; the position is
                    // truncated to whole pixels.
                    spriteBatch.Draw(currBlock.blockTexture, new Vector2((int)currBlock.blockPosition.X, (int)currBlock.blockPosition.Y),
                                    new Rectangle(0, 0, blockWidth, blockWidth), new Color(Color.White, (byte)currBlock.blockAlpha),
                                        currBlock.blockRotation, new Vector2(blockWidth / 2, blockWidth / 2), currBlock.blockScale, SpriteEffects.None, 1.0f);
                }
            }

            foreach (mainMenuBlock currBlock in menuBlockList)
            {
                // Second pass: growing blocks, plus any settled block with scale of 0.75 or more.
                // Each one overwrites currentlySelectedID, so during a shift the growing block
                // becomes the selection at once, and if several match, the last in list order
                // wins.
                if (currBlock.blockScalingDirection == 1 || (currBlock.blockScale >= 0.75f && currBlock.blockScalingDirection == 0))
                {
                    spriteBatch.Draw(currBlock.blockTexture, new Vector2((int)currBlock.blockPosition.X, (int)currBlock.blockPosition.Y),
                                    new Rectangle(0, 0, blockWidth, blockWidth), new Color(Color.White, (byte)currBlock.blockAlpha),
                                        currBlock.blockRotation, new Vector2(blockWidth / 2, blockWidth / 2), currBlock.blockScale, SpriteEffects.None, 1.0f);

                    currentlySelectedID = currBlock.blockID;
                }
            }

            // The faders are drawn after the blocks so they cover the strip ends, and they fade in
            // and out with TransitionAlpha.
            spriteBatch.Draw(faderBlock, new Vector2(basePos - blockWidth / 2, 338),
                new Rectangle(0, 0, blockWidth, blockWidth), new Color(Color.White, TransitionAlpha), 0, new Vector2(blockWidth / 2, blockWidth / 2), 0.5f, SpriteEffects.None, 1.0f);
            spriteBatch.Draw(faderBlock, new Vector2(basePos + (blockWidth / 2) * 5, 338),
                new Rectangle(0, 0, blockWidth, blockWidth), new Color(Color.White, TransitionAlpha), 0, new Vector2(blockWidth / 2, blockWidth / 2), 0.5f,
                SpriteEffects.FlipHorizontally, 1.0f);
            spriteBatch.Draw(faderblock2, new Vector2(basePos, 338),
                new Rectangle(0, 0, blockWidth, blockWidth), new Color(Color.White, TransitionAlpha), 0, new Vector2(blockWidth / 2, blockWidth / 2), 0.5f, SpriteEffects.None, 1.0f);
            spriteBatch.Draw(faderblock2, new Vector2(basePos + (blockWidth / 2) * 4, 338),
                new Rectangle(0, 0, blockWidth, blockWidth), new Color(Color.White, TransitionAlpha), 0, new Vector2(blockWidth / 2, blockWidth / 2), 0.5f,
                SpriteEffects.FlipHorizontally, 1.0f);

            // Caption pair for currentlySelectedID; an ID outside 0 to 5 leaves both lines empty.
            string text = "";
            string text2 = "";

            switch (currentlySelectedID)
            {
                case 0:
                    text = "Are you ready to expand your horizons";
                    text2 = "with the FULL version of Kollectiv?";
                    break;
                case 1:
                    text = "Get a quick overview of the rules of ";
                    text2 = "Kollectiv. Also start the tutorial here.";
                    break;
                case 2:
                    text = "Are you ready to take on the challenge?";
                    text2 = "Let's get started!";
                    break;
                case 3:
                    text = "Change all of the game options here, from";
                    text2 = "volume settings to controller sensitivity!";
                    break;
                case 4:
                    text = "Leaving so soon?";
                    text2 = "Be sure to come back and try again!";
                    break;
                case 5:
                    text = "The best of the best!";
                    text2 = "The Top 9 All Time Best Players!";
                    break;
            }

            // Half the measured size, truncated to whole pixels, is used as the origin, so each
            // line is centred on x = 538, the centre slot.
            Vector2 textOrigin = menuFont.MeasureString(text) / 2;
            spriteBatch.DrawString(menuFont, text, new Vector2(538, 470), Color.Black, 0,
                new Vector2((int)textOrigin.X, (int)textOrigin.Y), 1.0f, SpriteEffects.None, 0);

            textOrigin = menuFont.MeasureString(text2) / 2;
            spriteBatch.DrawString(menuFont, text2, new Vector2(538, 510), Color.Black, 0,
                new Vector2((int)textOrigin.X, (int)textOrigin.Y), 1.0f, SpriteEffects.None, 0);

            // End submits all the queued draws in order.
            spriteBatch.End();
        }
    }
}
