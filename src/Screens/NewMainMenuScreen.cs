/*
 * Runs the main menu as a carousel of five tiles 100 pixels apart, whose middle tile is the
 * current choice. HandleInput starts a slide with MoveLeft or MoveRight, which copy the tile about
 * to leave onto the opposite edge and mark the middle and neighbouring tiles to shrink and grow.
 * Update then moves every tile over several frames and removes the one that slid out, so the ring
 * wraps around. Draw paints the enlarged tile last and records its ID, which HandleInput reads
 * when the player selects.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace KollectivXbox360
{ 
	/// <summary>
	/// The main menu screen is the first thing displayed when the game starts.
	/// </summary>
	internal class NewMainMenuScreen : MenuScreen {
		#region Fields
		/// <summary>
		/// Names for tile IDs 0 to 5, indexed by ID.
		/// </summary>
		string[] blockIdTextureNames = new string[7];
		ContentManager content;
		private Texture2D selector;
		private Texture2D faderBlock;
		private Texture2D faderblock2;
		private SpriteFont menuFont;
		private Texture2D experimentalMenuHeader;
		private GameTime gameTime;
		List<mainMenuBlock> menuBlockList = new List<mainMenuBlock>();
		/// <summary>
		/// Square source size of each tile texture in pixels; slot spacing is half of it, so 100.
		/// </summary>
		int blockWidth = 200;
		/// <summary>
		/// X of the leftmost visible slot; slots sit at 338, 438, 538, 638 and 738, with entry
		/// points at 238 and 838, and 538 is the selected middle slot.
		/// </summary>
		int basePos = 338;
		bool menuMoving = false;
		/// <summary>
		/// -1 while tiles slide toward lower X (started by MoveRight), 1 while they slide toward
		/// higher X (MoveLeft), 0 when idle.
		/// </summary>
		int menuMovingDirection = 0;
		/// <summary>
		/// Pixels moved in the current slide; a slide ends at 100.
		/// </summary>
		int menuDistanceMoved = 0;
		/// <summary>
		/// Written by Draw from whichever tile is drawn enlarged, and read by HandleInput and the
		/// description text.
		/// </summary>
		int currentlySelectedID = 0;
		/// <summary>
		/// Static, so it can be set without a reference to this screen; Update calls RefreshMenu on
		/// its next active frame.
		/// </summary>
		public static bool RefreshNeeded = false;

		#endregion
		#region Initialization


		/// <summary>
		/// Constructor.
		/// </summary>
		public NewMainMenuScreen()
			: base("Main Menu") {
			// Flesh out the TransitionOn and TransitionOff times here
			TransitionOnTime = TimeSpan.FromSeconds(0.5);
			TransitionOffTime = TimeSpan.FromSeconds(0.0);
		}

		/// <summary>
		/// Load graphics content for the menu.
		/// </summary>
		public override void LoadContent() {
			// Created once and reused, since RefreshMenu also loads through it after LoadContent.
			if (content == null) {
				content = new ContentManager(ScreenManager.Game.Services, "Content");
			}

			menuFont = content.Load<SpriteFont>("spritefonts/miramonte18");
			experimentalMenuHeader = content.Load<Texture2D>("textures/backgrounds/experimentalmenu");
			
			// The first slot holds the buy tile (ID 0) in trial mode and the high-score tile (ID
			// 5) otherwise; the play tile (ID 2) starts in the middle slot at 538.
			if (ScreenManager.IsTrialMode()) {
				menuBlockList.Add(new mainMenuBlock(new Vector2(basePos, 338), 0, content.Load<Texture2D>("textures/menu/lgbuy"), false));
			} else {
				menuBlockList.Add(new mainMenuBlock(new Vector2(basePos, 338), 5, content.Load<Texture2D>("textures/menu/lghigh"), false));
			}
			
			menuBlockList.Add(new mainMenuBlock(new Vector2(basePos+blockWidth/2,338), 1, content.Load<Texture2D>("textures/menu/lghelp"), false));
			menuBlockList.Add(new mainMenuBlock(new Vector2(basePos+blockWidth/2*2,338), 2, content.Load<Texture2D>("textures/menu/lgplay"), true));
			menuBlockList.Add(new mainMenuBlock(new Vector2(basePos+blockWidth/2*3,338), 3, content.Load<Texture2D>("textures/menu/lgoptions"), false));
			menuBlockList.Add(new mainMenuBlock(new Vector2(basePos+blockWidth/2*4,338), 4, content.Load<Texture2D>("textures/menu/lgexit"), false));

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
		/// Unload graphics content used by the menu.
		/// </summary>
		public override void UnloadContent() {
			content.Unload();
		}

		void UpdateGameTime(GameTime gt) {
			gameTime = gt;
		}

		/// <summary>
		/// Rebuilds the five tiles in the same starting layout as LoadContent, so the trial check
		/// is applied again and play returns to the middle.
		/// </summary>
		public void RefreshMenu() {
			RefreshNeeded = false;
			menuBlockList.Clear();
			if (ScreenManager.IsTrialMode()) {
				menuBlockList.Add(new mainMenuBlock(new Vector2(basePos, 338), 0, content.Load<Texture2D>("textures/menu/lgbuy"), false));
			} else {
				menuBlockList.Add(new mainMenuBlock(new Vector2(basePos, 338), 5, content.Load<Texture2D>("textures/menu/lghigh"), false));
			}

			menuBlockList.Add(new mainMenuBlock(new Vector2(basePos + blockWidth / 2, 338), 1, content.Load<Texture2D>("textures/menu/lghelp"), false));
			menuBlockList.Add(new mainMenuBlock(new Vector2(basePos + blockWidth / 2 * 2, 338), 2, content.Load<Texture2D>("textures/menu/lgplay"), true));
			menuBlockList.Add(new mainMenuBlock(new Vector2(basePos + blockWidth / 2 * 3, 338), 3, content.Load<Texture2D>("textures/menu/lgoptions"), false));
			menuBlockList.Add(new mainMenuBlock(new Vector2(basePos + blockWidth / 2 * 4, 338), 4, content.Load<Texture2D>("textures/menu/lgexit"), false));
		}


		#endregion

		#region Handle Input


		/// <summary>
		/// Asks the player to confirm exiting the game.
		/// </summary>
		protected override void OnCancel(PlayerIndex playerIndex) {
			const string message = "Are you sure you want to exit Kollectiv?";

			MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen(message);

			confirmExitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;

			ScreenManager.AddScreen(confirmExitMessageBox, playerIndex);
		}

		#endregion
		#region Update and Draw

		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen) {
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

			if (IsActive) {
				float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
				UpdateGameTime(gameTime);
				if (RefreshNeeded) {
					RefreshMenu();
				}

				if (menuMoving) {
					// Speed is 400 pixels per second truncated to whole pixels, and the last step
					// is cut so the total is exactly 100; at 60 frames per second dt is about
					// 0.0167, giving 6 pixels a frame and a final 4-pixel step after 16 frames.
					int distanceToMove = (int)(400 * dt);
					if (distanceToMove + menuDistanceMoved > blockWidth / 2) {
						distanceToMove = blockWidth / 2 - menuDistanceMoved;
					}
					foreach (mainMenuBlock mb in menuBlockList) {
						mb.blockPosition = new Vector2(mb.blockPosition.X+(distanceToMove*menuMovingDirection), mb.blockPosition.Y); 

						// Scale moves 1.2 per second between 0.5 and 0.8, so the 0.3 change takes
						// 0.25 seconds, the same time the 100-pixel slide takes at 400 pixels per
						// second; alpha moves 127 per second between 160 and 255.
						if (mb.blockScaling) {
							float tempscale = mb.blockScale;
							tempscale = MathHelper.Clamp(tempscale + mb.blockScalingDirection * 1.2f * dt, .5f, .8f);
							mb.blockScale = tempscale;

							float tempalpha = mb.blockAlpha;
							tempalpha = MathHelper.Clamp(tempalpha + mb.blockScalingDirection * 127 * dt, 160f, 255f);
							mb.blockAlpha = (int)tempalpha;

							// Growing tiles spin up and shrinking ones spin down at 12.54 radians
							// per second, both clamped to 0..6.275.
							if (mb.blockScalingDirection == 1) {
								float tempBlockRotation = mb.blockRotation;
								tempBlockRotation = MathHelper.Clamp(tempBlockRotation + 12.54f * dt, 0, 6.275f);
								mb.blockRotation = tempBlockRotation;
							}
							if (mb.blockScalingDirection == -1) {
								float tempBlockRotation = mb.blockRotation;
								tempBlockRotation = MathHelper.Clamp(tempBlockRotation - 12.54f * dt, 0, 6.275f);
								mb.blockRotation = tempBlockRotation;
							}
							// Once scale is within 0.01 of its target the animation is finished
							// and values are snapped: a shrunk tile rests at 0.5 with rotation
							// 3.14, a grown tile at 0.8 with rotation 6.28.
							if (mb.blockScalingDirection == -1 && mb.blockScale < .51f && mb.blockScale > .49f) {
								mb.blockScale = .5f;
								mb.blockScaling = false;
								mb.blockScalingDirection = 0;
								mb.blockRotation = 3.14f;
							}
							if (mb.blockScalingDirection == 1 && mb.blockScale < .81f && mb.blockScale > .79f) {
								mb.blockScale = .8f;
								mb.blockScaling = false;
								mb.blockScalingDirection = 0;
								mb.blockRotation = 6.28f;
							}
						}
					}

					menuDistanceMoved += distanceToMove;
					// The slide is complete; the tile pushed onto an entry point (238 or lower
					// when moving toward lower X, 838 or higher otherwise) is removed and the
					// movement state reset, leaving five tiles again. The loop runs over a copy,
					// so removing from menuBlockList inside it is allowed.
					if (menuDistanceMoved >= blockWidth / 2) {
						menuBlockList.ToList().ForEach(b =>
						{
							if (menuMovingDirection == -1) {
								if (b.blockPosition.X <= basePos - blockWidth / 2) {
									menuBlockList.Remove(b);
									menuMoving = false;
									menuMovingDirection = 0;
									menuDistanceMoved = 0;
								}
							} else if (menuMovingDirection == 1) {
								if (b.blockPosition.X >= basePos + (blockWidth / 2) * 5 ) {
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
		/// Handles input for quitting the game.
		/// </summary>
		public override void HandleInput(InputState input) {
			if (input == null) {
				throw new ArgumentNullException("input");
			}

			// Look up inputs for the active player profile.
			if (!menuMoving) {
				// Direction keys are ignored during a slide, so a new slide cannot start until
				// Update has reset menuMoving.
				if (input.IsMenuRight(ControllingPlayer)) {
					ScreenManager.PlayMenuPing();
					MoveRight();
				}
				if (input.IsMenuLeft(ControllingPlayer)) {
					ScreenManager.PlayMenuPing();
					MoveLeft();
				}
			}
			PlayerIndex playerIndex;
			if (input.IsMenuCancel(ControllingPlayer, out playerIndex)) {
				ScreenManager.PlayMenuSelect();

				const string message = "Are you sure you want to quit playing?";
				MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen(message);
				confirmExitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;
				ScreenManager.AddScreen(confirmExitMessageBox, playerIndex);
			}
			// Selection uses the ID recorded by the previous Draw and is blocked during a slide.
			if (input.IsMenuSelect(ControllingPlayer, out playerIndex) && !menuMoving) {
				ScreenManager.PlayMenuSelect();

				switch (currentlySelectedID) {
					//this is the buy from one
					case 0:
						// The buy tile opens the purchase screen only while still in trial mode.
						if (ScreenManager.IsTrialMode()) {
						ScreenManager.AddScreen(new PurchasePopUpScreen((PlayerIndex)ScreenManager.gameSettings.selPlayerIndex), playerIndex); 
					}	
						break;
					//this is the help 
					case 1:
						 ScreenManager.AddScreen(new HelpScreen(), playerIndex);
						break;
					//this is the play
					case 2:
						LoadingScreen.Load(ScreenManager, true, playerIndex, new GameplayScreen());
						break;
					//this is the options
					case 3:
						ScreenManager.AddScreen(new KollectivOptions(), playerIndex);
						break;
					//this is the exit
					case 4:
						const string message = "Are you sure you want to quit playing?";
						MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen(message);
						confirmExitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;
						ScreenManager.AddScreen(confirmExitMessageBox, playerIndex);
						break;
					case 5:
						ScreenManager.AddScreen(new HighScoresScreen(), playerIndex);
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		/// Shared by the cancel and exit confirmations: accepting either closes the game.
		/// </summary>
		void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e) {
			ScreenManager.Game.Exit();
		}

		/// <summary>
		/// Starts a slide toward lower X: the tile in the leftmost slot (338, within 25 pixels) is
		/// copied to 838 so it re-enters on the right, the middle tile at 538 shrinks and the tile
		/// at 638 grows into the new middle.
		/// </summary>
		void MoveRight() {
			menuMoving = true;
			menuMovingDirection = -1;
			int indexToGrab = -1;
			int indexToShrink = -1;
			int indexToGrow = -1;
			
			menuBlockList.ForEach(b =>
			{
				if (b.blockPosition.X >= basePos - 25 && b.blockPosition.X <= basePos + 25) {
					indexToGrab = menuBlockList.IndexOf(b);
				}
				if (b.blockPosition.X >= basePos + blockWidth / 2 * 2 - 25 && b.blockPosition.X <= basePos + blockWidth / 2 * 2 + 25) {
					indexToShrink = menuBlockList.IndexOf(b);
				}
				if (b.blockPosition.X >= basePos + blockWidth / 2 * 3 - 25 && b.blockPosition.X <= basePos + blockWidth / 2 * 3 + 25) {
					indexToGrow = menuBlockList.IndexOf(b);
				}
			});

			menuBlockList.Add(new mainMenuBlock (new Vector2(basePos+blockWidth/2*5, 338), menuBlockList[indexToGrab].blockID, menuBlockList[indexToGrab].blockTexture, false));

			menuBlockList[indexToShrink].blockScaling = true;
			menuBlockList[indexToShrink].blockScalingDirection = -1;
			menuBlockList[indexToGrow].blockScaling = true;
			menuBlockList[indexToGrow].blockScalingDirection = 1;
		}

		/// <summary>
		/// Mirror of MoveRight toward higher X: the tile at 738 or beyond is copied to 238 to
		/// re-enter on the left, the middle tile shrinks and the one at 438 grows. The copy and
		/// scaling happen only if all three tiles were found.
		/// </summary>
		void MoveLeft() {
			menuMoving = true;
			menuMovingDirection = 1;
			int indexToGrab = -1; 
			int indexToShrink = -1;
			int indexToGrow = -1; 
			menuBlockList.ForEach(b =>
			{
				if (b.blockPosition.X >= basePos + blockWidth / 2 * 4) {
					indexToGrab = menuBlockList.IndexOf(b);
				}
				if (b.blockPosition.X >= basePos + blockWidth / 2 * 2 - 25 && b.blockPosition.X <= basePos + blockWidth / 2 * 2 + 25) {
					indexToShrink = menuBlockList.IndexOf(b);
				}
				if (b.blockPosition.X >= basePos + blockWidth / 2 - 25 && b.blockPosition.X <= basePos + blockWidth / 2 + 25) {
					indexToGrow = menuBlockList.IndexOf(b);
				}
			});
			if (indexToShrink > -1 && indexToGrow > -1 && indexToGrab > -1) {
				menuBlockList.Add(new mainMenuBlock(new Vector2(basePos - blockWidth / 2, 338), menuBlockList[indexToGrab].blockID, menuBlockList[indexToGrab].blockTexture, false));

				menuBlockList[indexToShrink].blockScaling = true;
				menuBlockList[indexToShrink].blockScalingDirection = -1;
				menuBlockList[indexToGrow].blockScaling = true;
				menuBlockList[indexToGrow].blockScalingDirection = 1;
			}
		}

		/// <summary>
		/// Draws the menu.
		/// </summary>
		public override void Draw(GameTime gameTime) {
			// SpriteBatch.Begin with no arguments draws in submission order, so the second loop's
			// tiles appear above the first's.
			SpriteBatch sb = ScreenManager.SpriteBatch;
			
			sb.Begin();
			sb.Draw(experimentalMenuHeader, new Vector2(625, 140), Color.White);

			foreach (mainMenuBlock b in menuBlockList) {
				// First pass draws every tile that is not growing, including the settled middle
				// one, which the second pass draws again on top.
				if (!b.blockScaling || b.blockScalingDirection != 1) {
					sb.Draw(b.blockTexture,
					new Vector2((int)b.blockPosition.X, (int)b.blockPosition.Y),
					new Rectangle(0, 0, blockWidth, blockWidth), new Color(Color.White, (byte)b.blockAlpha), b.blockRotation, new Vector2(blockWidth / 2, blockWidth / 2), b.blockScale, SpriteEffects.None, 1);
				}
			}

			foreach (mainMenuBlock b in menuBlockList) {
				// Second pass draws the growing tile and the settled enlarged one above the rest;
				// the last such tile sets the selection, so at the start of a slide the ID
				// switches to the incoming tile.
				if (b.blockScalingDirection == 1 || (b.blockScale >= .75f && b.blockScalingDirection == 0)) {
					sb.Draw(b.blockTexture,
				   new Vector2((int)b.blockPosition.X, (int)b.blockPosition.Y),
				   new Rectangle(0, 0, blockWidth, blockWidth), new Color(Color.White, (byte)b.blockAlpha), b.blockRotation, new Vector2(blockWidth / 2, blockWidth / 2), b.blockScale, SpriteEffects.None, 1);
					currentlySelectedID = b.blockID;
				}
			}

			// Fader sprites at half scale cover the two entry points and the two outer visible
			// slots, mirrored on the right side and faded in with the screen's TransitionAlpha.
			sb.Draw(faderBlock, new Vector2(basePos - blockWidth / 2, 338), new Rectangle(0, 0, blockWidth, blockWidth), new Color(Color.White, TransitionAlpha), 0f, new Vector2(blockWidth / 2, blockWidth / 2), .5f, SpriteEffects.None, 1);
			sb.Draw(faderBlock, new Vector2(basePos + blockWidth / 2 * 5, 338), new Rectangle(0, 0, blockWidth, blockWidth), new Color(Color.White, TransitionAlpha), 0f, new Vector2(blockWidth / 2, blockWidth / 2), .5f, SpriteEffects.FlipHorizontally, 1);

			sb.Draw(faderblock2, new Vector2(basePos, 338), new Rectangle(0, 0, blockWidth, blockWidth), new Color(Color.White, TransitionAlpha), 0f, new Vector2(blockWidth / 2, blockWidth / 2), .5f, SpriteEffects.None, 1);
			sb.Draw(faderblock2, new Vector2(basePos + blockWidth / 2 * 4, 338), new Rectangle(0, 0, blockWidth, blockWidth), new Color(Color.White, TransitionAlpha), 0f, new Vector2(blockWidth / 2, blockWidth / 2), .5f, SpriteEffects.FlipHorizontally, 1);
			
			//this is the text changing based on menu selection
			string menuSettingLine1 = "", menuSettingLine2 = "";
			switch (currentlySelectedID) {
				//this is the buy from one
				case 0:
					menuSettingLine1 = "Are you ready to expand your horizons";
					menuSettingLine2 = "with the FULL version of Kollectiv?";
					break;
				//this is the help 
				case 1:
					menuSettingLine1 = "Get a quick overview of the rules of ";
					menuSettingLine2 = "Kollectiv. Also start the tutorial here.";
					break;
				//this is the play
				case 2:
					menuSettingLine1 = "Are you ready to take on the challenge?";
					menuSettingLine2 = "Let's get started!";
					break;
				//this is the options
				case 3:
					menuSettingLine1 = "Change all of the game options here, from";
					menuSettingLine2 = "volume settings to controller sensitivity!";
					break;
				//this is the exit
				case 4:
					menuSettingLine1 = "Leaving so soon?";
					menuSettingLine2 = "Be sure to come back and try again!";
					break;
				case 5:
					menuSettingLine1 = "The best of the best!";
					menuSettingLine2 = "The Top 9 All Time Best Players!";
					break;
				default:
					break;
			}
			// Each line is centred on X 538, the middle slot, by using half its measured size as
			// origin, truncated to whole pixels.
			Vector2 textOrigin = menuFont.MeasureString(menuSettingLine1) / 2;
			sb.DrawString(menuFont, menuSettingLine1, new Vector2(538, 470), Color.Black, 0, new Vector2((int)textOrigin.X, (int)textOrigin.Y), 1, SpriteEffects.None, 0);
			textOrigin = menuFont.MeasureString(menuSettingLine2) / 2;
			sb.DrawString(menuFont, menuSettingLine2, new Vector2(538, 510), Color.Black, 0, new Vector2((int)textOrigin.X, (int)textOrigin.Y), 1, SpriteEffects.None, 0);
		
			sb.End();

		}

		#endregion
	}
}
