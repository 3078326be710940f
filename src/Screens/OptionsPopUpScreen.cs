/*
 * Shows a modal options pop-up whose content is chosen by a number passed to the constructor:
 * restoring defaults, slide speed, a volume menu, line locking, gamepad speed, or one of three
 * volume levels. The constructor fills the option labels, descriptions and button hints, then
 * reads the current settings so the pop-up opens on the value already in use. HandleInput cycles
 * options with left and right and starts a slide that Update advances over half a second and Draw
 * renders. A writes the chosen value into ScreenManager.gameSettings and closes, while cancel
 * closes and, on the volume-level screens, puts back the starting volume. On the FX and voice
 * screens, Y previews the highlighted level, and Update reverts it one second after the latest
 * press.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace KollectivXbox360
{
	/// <summary>
	/// Pop-up keyed by curSelection: 0 restore defaults, 1 slide speed, 2 volume menu, 3 line
	/// locking, 4 gamepad speed, 7 FX, 8 music and 9 vocal volume. One instance loads content,
	/// handles input, animates and draws for whichever one it was built for.
	/// </summary>
	class OptionsPopUpScreen : GameScreen
	{
		#region Fields

		/// <summary>
		/// Owned by this screen and created on the first LoadContent, so UnloadContent releases
		/// only what was loaded here.
		/// </summary>
		ContentManager content;
		/// <summary>
		/// Controller face-button icons drawn beside the hint captions at the bottom of the pop-up.
		/// </summary>
		Texture2D button_b;		Texture2D button_a;		Texture2D button_x;		Texture2D button_y;
		Texture2D optionsBackground;

		/// <summary>
		/// Heading font, large font for the option label, and smaller font for the line describing
		/// the highlighted option.
		/// </summary>
		SpriteFont titleFont;		SpriteFont optionFont;		SpriteFont descrFont;
        /// <summary>
        /// Reassigned every active Update from curSelection and drawn at the top left of the
        /// pop-up.
        /// </summary>
        string headingTitle = "";

		/// <summary>
		/// Which pop-up this is; set once by the constructor and tested throughout to choose
		/// behaviour.
		/// </summary>
		int curSelection;
		/// <summary>
		/// Index into options and descr of the value shown and applied by A; the wrap-around in
		/// HandleInput keeps it within 0..numOptions-1.
		/// </summary>
		int currentOption;
		/// <summary>
		/// How many entries of options are in use; left and right cycling is off when this is 1.
		/// </summary>
		int numOptions;

        #region Option Text
        /// <summary>
        /// Room for five labels; each pop-up fills only its first numOptions entries.
        /// </summary>
        string[] options = new string[5];
        /// <summary>
        /// Alpha and scale of the incoming label (option) and the outgoing one (oldOption) during a
        /// slide. Update clamps alpha to 0..255 and scale to 0.35..1.0.
        /// </summary>
        int optionAlpha = 255;
        int oldOptionAlpha = 255;
        float optionScale = 1.0f;
        float oldOptionScale = 1.0f;
        /// <summary>
        /// One description per option, drawn centred under the label; pop-ups without descriptions
        /// blank all five.
        /// </summary>
        string[] descr = new string[5];
        #endregion

        #region Divider Button Position
        /// <summary>
        /// Top-left corner of the next button hint, recomputed from buttonSlot by
        /// UpdateButtonPositions.
        /// </summary>
        Vector2 buttonPosition = new Vector2(240, 510);
        /// <summary>
        /// Grid cell for the next hint, incremented after each hint is drawn so the shown hints
        /// pack left to right, then down.
        /// </summary>
        int buttonSlot = 0;
        /// <summary>
        /// Which hints appear and their captions. SetOptions turns on A and B for every pop-up it
        /// sets up, and Y for the three volume-level ones.
        /// </summary>
        bool showB = false;
        bool showA = false;
        bool showX = false;
        bool showY = false;
        string textA = "";
        string textB = "";
        string textX = "";
        string textY = "";
        #endregion

        #region Moving Normal Values
        /// <summary>
        /// True while a slide between two options runs; further left and right input waits until
        /// Update finishes it.
        /// </summary>
        bool menuMoving = false;
        /// <summary>
        /// -1 moves labels left (after a right press), +1 moves them right (after a left press), 0
        /// when idle.
        /// </summary>
        int menuDir = 0;
        int menuOptionToFade = 0; // which option is fading out...
        Vector2 optionPosition = new Vector2(590, 380); // previous for moving option to new...
        Vector2 oldOptionPosition; // previous for moving option to new...
        int menuMovedDistance = 0;
        /// <summary>
        /// Seconds into the current slide; the slide stops once this reaches 0.5.
        /// </summary>
        float movementElapsed = 0.0f;
        #endregion

        #region Volume Revert
        /// <summary>
        /// Volume in effect before the first Y preview, written back once volTimer passes one
        /// second.
        /// </summary>
        float oldVol = 0.00f;
        /// <summary>
        /// Seconds since the latest Y press; each press restarts it.
        /// </summary>
        float volTimer = 0f;
        /// <summary>
        /// Channel the pending revert targets: 0 FX, 1 music, 2 voice.
        /// </summary>
        int volControl = 0;
        /// <summary>
        /// Set by a Y preview and cleared by Update once the revert has been applied.
        /// </summary>
        bool volRevert = false;
        /// <summary>
        /// Channel volume read when the pop-up was built; cancel writes it back.
        /// </summary>
        float origVolume = 0.00f;
        #endregion

		#endregion

		/// <summary>
		/// option picks the pop-up, and its labels and hints are fixed here because SetOptions runs
		/// only from the constructor.
		/// </summary>
		public OptionsPopUpScreen(int option)
		{
			IsPopup = true;
			curSelection = option;
            optionPosition = new Vector2(590, 380); // previous for moving option to new
            // The old label starts at the same spot; HandleInput repositions both labels before
            // any slide.
            oldOptionPosition = optionPosition;
            
			// Runs after curSelection is set, which every branch in it depends on.
			SetOptions();
		}

		/// <summary>
		/// Fills the labels, descriptions, hint buttons and option count for curSelection. It then
		/// calls GrabCurrentSettings to move currentOption onto the stored setting. Selections with
		/// no branch here keep the field defaults.
		/// </summary>
		void SetOptions()
		{
            Boolean trialM = ScreenManager.gameSettings.trialMode;
            // music, fx, and voice use the same...

            if (curSelection == 0)
            { // restore defaults...
                // Single choice, so left and right cycling stays off and A simply confirms.
                numOptions = 1;
                currentOption = 0;
                options[0] = "Restore?";
                showA = true;
                textA = "Accept";
                showB = true;
                textB = "Cancel";
                for (int i = 0; i < 5; i++) descr[i] = "";
            }

            if (curSelection == 1) { // slide speed...
                // The chosen index 0..2 is stored unchanged as slideSensitivity by the A handler.
                numOptions = 3;
                currentOption = 0;
                options[0] = "Lower";
                options[1] = "Normal";
                options[2] = "Higher";
                showA = true;
                textA = "Accept";
                showB = true;
                textB = "Cancel";
                descr[0] = "Rows slide quicker";
                descr[1] = "Normal sliding speed";
                descr[2] = "Rows slide slower";
            }

            if (curSelection == 2)
            { // volume configuration...
                // A here stores nothing; it opens a further pop-up, 7, 8 or 9, for the chosen
                // channel.
                numOptions = 3;
                currentOption = 0;
                options[0] = "FX Volume";
                options[1] = "Music Volume";
                options[2] = "Vocal Volume";
                showA = true;
                textA = "Select";
                showB = true;
                textB = "Cancel";
                descr[0] = "Adjust Sound Effects Volume";
                descr[1] = "Adjust Music Volume";
                descr[2] = "Adjust Vocal Volume";
            }

            if (curSelection == 3)
            { // line locking...
                // Index 0 maps to lineLocking true and 1 to false, in both GrabCurrentSettings and
                // HandleInput.
                numOptions = 2;
                currentOption = 0;
                options[0] = "Enabled";
                options[1] = "Disabled";
                showA = true;
                textA = "Accept";
                showB = true;
                textB = "Cancel";
                descr[0] = "Can only move a row on one axis at a time";
                descr[1] = "Move rows on either axis..";
            }


            if (curSelection == 4)
            { // controller sensitivity
                // The index is stored directly as cursorSpeed, as with slide speed.
                numOptions = 3;
                currentOption = 0;
                options[0] = "Slower";
                options[1] = "Normal";
                options[2] = "Faster";
                showA = true;
                textA = "Accept";
                showB = true;
                textB = "Cancel";
                descr[0] = "Slower Movement";
                descr[1] = "Normal Speed";
                descr[2] = "Faster Movement";
            }

			if (curSelection == 7)
			{ // special for FX Volume...
				// Four levels, which HandleInput maps to FX volumes 0, 0.30, 0.65 and 1.00.
				numOptions = 4;
				currentOption = 0;
				options[0] = "Off";
                options[1] = "Low";
                options[2] = "Medium";
                options[3] = "High";
                showA = true;
                textA = "Accept";
                showB = true;
                textB = "Cancel";
                showY = true;
                textY = "Listen";
                for (int i = 0; i < 5; i++) descr[i] = "";
                // Saved before any preview, so cancel can put back the volume the player started
                // with.
                origVolume = ScreenManager.gameSettings.fxVolume;
			}

            if (curSelection == 8)
            { // music volume...
                // Music uses its own lower scale: 0, 0.15, 0.35 and 0.65.
                numOptions = 4;
                currentOption = 0;
                options[0] = "Off";
                options[1] = "Low";
                options[2] = "Medium";
                options[3] = "High";
                showA = true;
                textA = "Accept";
                showB = true;
                textB = "Cancel";
                showY = true;
                textY = "Adjust Current Volume";
                for (int i = 0; i < 5; i++) descr[i] = "";
                origVolume = ScreenManager.gameSettings.musicVolume;
            }

            if (curSelection == 9)
            { // voice volume...
                // Same four levels and preset values as FX volume.
                numOptions = 4;
                currentOption = 0;
                options[0] = "Off";
                options[1] = "Low";
                options[2] = "Medium";
                options[3] = "High";
                showA = true;
                textA = "Accept";
                showB = true;
                textB = "Cancel";
                showY = true;
                textY = "Listen";
                for (int i = 0; i < 5; i++) descr[i] = "";
                origVolume = ScreenManager.gameSettings.voiceVolume;
            }

			 // Must follow the branches above: they reset currentOption to 0, and this call may
			 // overwrite it.
			 GrabCurrentSettings();
		}

		/// <summary>
		/// Points currentOption at the option that matches the stored setting, so the pop-up opens
		/// on it. A volume matches when its float falls in a band around a preset.
		/// </summary>
		void GrabCurrentSettings()
		{

            if (curSelection == 1)
            { // slideSensitivity
                // The stored value is used directly as the index, so it must be 0..2.
                currentOption = ScreenManager.gameSettings.slideSensitivity;
            }

            if (curSelection == 3)
            { // line locking enabled..
                if (ScreenManager.gameSettings.lineLocking)
                    currentOption = 0;
                else
                    currentOption = 1;
            }

            if (curSelection == 4)
            { // controller sensitivity
                currentOption = ScreenManager.gameSettings.cursorSpeed;
            }

           if (curSelection == 7)
           { 
            
            	float fxVol = ScreenManager.gameSettings.fxVolume;
            	// Bands sit around 0.30, 0.65 and 1.00. For example, fxVolume 0.65 falls in
            	// 0.60..0.70 and gives option 2, Medium. A value outside every band leaves the 0
            	// that SetOptions set.
            	if (fxVol > 0.25f && fxVol < 0.35) currentOption = 1;
            	else if (fxVol > 0.60f && fxVol < 0.70) currentOption = 2;
            	else if (fxVol > 0.95f && fxVol < 1.05) currentOption = 3;
            	else if (fxVol < 0.15)  currentOption = 0;
           }


            if (curSelection == 8)
            {
                float musVol = ScreenManager.gameSettings.musicVolume;
                // Bands are centred on the music presets; the default 0.35 lands in 0.30..0.40,
                // giving option 2. A value of 0.0 misses every band and reaches the last test,
                // giving option 0.
                if (musVol > 0.10f && musVol < 0.20f) currentOption = 1;
                else if (musVol > 0.30f && musVol < 0.40f) currentOption = 2;
                else if (musVol > 0.60f && musVol < 0.70f) currentOption = 3;
                else if (musVol < 0.15) currentOption = 0;
            }

            if (curSelection == 9)
            {
                float vxVol = ScreenManager.gameSettings.voiceVolume;
                // Same bands as FX volume.
                if (vxVol > 0.25f && vxVol < 0.35) currentOption = 1;
                else if (vxVol > 0.60f && vxVol < 0.70) currentOption = 2;
                else if (vxVol > 0.95f && vxVol < 1.05) currentOption = 3;
                else if (vxVol < 0.15) currentOption = 0;
            }
		}

		/// <summary>
		/// Writes the default for each setting, including game mode and difficulty, then closes the
		/// pop-up.
		/// </summary>
		void RestoreDefaults()
		{
			// restore defaults...
			ScreenManager.gameSettings.musicVolume = 0.35f;
			ScreenManager.gameSettings.fxVolume = 1.0f;
			ScreenManager.gameSettings.voiceVolume = 1.0f;
			ScreenManager.gameSettings.lineLocking = true;
            ScreenManager.gameSettings.gameMode = 0;
            ScreenManager.gameSettings.gameDifficulty = 1;
            ScreenManager.gameSettings.cursorSpeed = 1;	// 0 = slower; 1 = normal; 2 = faster
            ScreenManager.gameSettings.slideSensitivity = 1;
			
			ExitScreen();
		}

		#region Loading / Unloading
		/// <summary>
		/// Loads the fonts, hint icons and pop-up background through this screen's own manager;
		/// Draw needs all of them.
		/// </summary>
		public override void LoadContent()
		{
			// Reuses the existing manager if LoadContent runs again.
			if (content == null)
				content = new ContentManager(ScreenManager.Game.Services, "Content");

			titleFont = content.Load<SpriteFont>("spritefonts/gamemiramonte26");
			optionFont = content.Load<SpriteFont>("spritefonts/stentiga48");
			descrFont = content.Load<SpriteFont>("spritefonts/miramonte18");

			button_a = content.Load<Texture2D>("textures/controller/button_a");
			button_b = content.Load<Texture2D>("textures/controller/button_b");
			button_x = content.Load<Texture2D>("textures/controller/button_x");
			button_y = content.Load<Texture2D>("textures/controller/button_y");

			optionsBackground = content.Load<Texture2D>("textures/backgrounds/optionsPopup");
		}

		public override void UnloadContent()
		{
			// Frees everything loaded through this screen's manager.
			content.Unload();
		}
		#endregion

		#region Update / Input
		/// <summary>
		/// While the screen is active, this runs the preview revert timer, sets the heading and
		/// advances the option slide.
		/// </summary>
		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

			// Frame time in seconds. The timer and the slide distance are time-based, but the
			// scale steps below are per frame.
			float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

			if (IsActive)
			{
				#region Volume revert timer
				// Fires one second after the latest Y press, whichever channel that press
				// targeted.
				if (volRevert)
				{
					volTimer += dt;
					if (volTimer > 1.0f)
					{
						
						volTimer = 0.0f;
						volRevert = false;

						if (volControl == 0) 
						{ // fx
							ScreenManager.gameSettings.fxVolume = oldVol;
						}

						if (volControl == 1) 
						{ // music
							ScreenManager.gameSettings.musicVolume = oldVol;
						}

						if (volControl == 2) 
						{ // voice
							ScreenManager.gameSettings.voiceVolume = oldVol;
						}

						// Applies the restored level to the audio that is playing.
						ScreenManager.UpdateAudioVolumes();
						oldVol = 0;
					}
				}
				#endregion

				// set the title at the top of the popup screen...
				if (curSelection == 0) { headingTitle = "Restore Default Settings"; }
                // Headings are reassigned every frame; only the branch that matches curSelection
                // takes effect.
                if (curSelection == 1) { headingTitle = "Slide Sensitivity"; }
				if (curSelection == 2) { headingTitle = "Volume Controls"; }
				if (curSelection == 5) { headingTitle = "Game Type"; }
                if (curSelection == 6) { headingTitle = "Difficulty"; }
                if (curSelection == 3) { headingTitle = "Line Locking"; }
                if (curSelection == 4) { headingTitle = "Gamepad Speed"; }
                if (curSelection == 7) { headingTitle = "FX Volume"; }
                if (curSelection == 8) { headingTitle = "Music Volume"; }
                if (curSelection == 9) { headingTitle = "Vocal Volume"; }

                if (menuMoving)
                {
                    if (menuDir != 0)
                    {
                        // Half-second slide. At 60 fps the new label moves 500*dt, about 8.3 px a
                        // frame and roughly 250 px in all. The old label travels 375 px the same
                        // way while it fades out.
                        if (movementElapsed < 0.5f)
                        { // move up or down smoothly..
                            movementElapsed += dt;
                            oldOptionPosition.X += ((750 * menuDir) * dt);
                            optionPosition.X += ((500 * menuDir) * dt);
                            menuMovedDistance += (int)((500 * menuDir) * dt);

                            // Casting each frame's step truncates it: 512/60 gives 8 and -768/60
                            // gives -12. The new label reaches about 240 of 255 and the old one 0
                            // before the end values are set outright.
                            optionAlpha += (int)((512) * dt);
                            oldOptionAlpha += (int)((-768) * dt);

                            // From 1.0 the old label reaches the 0.35 floor in 26 frames, while
                            // the new one grows from 0.5 by 0.015 a frame.
                            oldOptionScale -= 0.025f;
                            optionScale += 0.015f;

                            optionAlpha = (int)MathHelper.Clamp((float)optionAlpha, 0, 255);
                            oldOptionAlpha = (int)MathHelper.Clamp((float)oldOptionAlpha, 0, 255);
                            optionScale = MathHelper.Clamp(optionScale, 0.35f, 1.0f);
                            oldOptionScale = MathHelper.Clamp(oldOptionScale, 0.35f, 1.0f);

                            // Snaps to final values so truncation and frame count leave no trace;
                            // oldOptionScale goes back to 1.0, ready for the next slide.
                            if (movementElapsed >= 0.5f)
                            {
                                menuMoving = false;
                                movementElapsed = 0.0f;
                                menuMovedDistance = 0;
                                optionAlpha = 255;
                                oldOptionAlpha = 0;
                                menuDir = 0;
                                optionScale = 1.0f;
                                oldOptionScale = 1.0f;
                            }
                        }
                    }
                }

			}
		}

        /// <summary>
        /// Listens to the player index stored in settings. Left and right cycle the options with a
        /// slide, then the branch for curSelection handles A to apply, Y to preview, and cancel.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // The out index returned by each input check below is not read.
            int myPlayerIndex = ScreenManager.gameSettings.selPlayerIndex;

            #region Handle Left/Right Input
            // With one option there is nothing to cycle to.
            if (numOptions > 1)
            {
                // menuMoving must be false so a slide always runs to completion. Once this branch
                // sets it, the left check below cannot also fire in the same call.
                if (input.IsMenuRight((PlayerIndex)myPlayerIndex) && menuMoving == false)
                { // moving the controler to the right ...
                    menuMoving = true;
                    menuDir = -1;
                    menuOptionToFade = currentOption; // the old option to fade out...
                    currentOption++; // set the new selection option...
                    // Wraps past the end: with 3 options, index 2 becomes 0.
                    if (currentOption == numOptions) currentOption = 0;
                    // The new label enters from X 855 and slides left about 250 px, ending near
                    // 605, the centre of the description; the old label leaves from 705.
                    optionPosition.X = 855;
                    oldOptionPosition.X = 705;
                    optionAlpha = 0;
                    oldOptionAlpha = 255;
                    optionScale = 0.5f;
                }

                if (input.IsMenuLeft((PlayerIndex)myPlayerIndex) && menuMoving == false)
                { // moving the controler to the left ...
                    menuMoving = true;
                    menuDir = 1;
                    menuOptionToFade = currentOption; // the old option to fade out...
                    currentOption--; // set the new selection option...
                    // Wraps below zero: with 3 options, index 0 becomes 2.
                    if (currentOption < 0) currentOption = (numOptions - 1);
                    // Mirror of the right case: the new label enters from 355 and ends near 605.
                    optionPosition.X = 355;
                    oldOptionPosition.X = 705;
                    optionAlpha = 0;
                    oldOptionAlpha = 255;
                    optionScale = 0.5f;
                }
            }
            #endregion

            PlayerIndex playerIndex;

            #region Confirm/Cancel for DEFAULTS
            if (curSelection == 0)
            {
                if (input.IsNewButtonPress(Buttons.A, (PlayerIndex)myPlayerIndex, out playerIndex))
                { // restore defaults...
                    ScreenManager.PlayExplosion();
                    // RestoreDefaults writes every default and calls ExitScreen itself.
                    RestoreDefaults();

                    KollectivOptions.closeThis = true;
                    ExitScreen();
                }

                if (input.IsMenuCancel((PlayerIndex)myPlayerIndex, out playerIndex))
                {
                    ScreenManager.PlayError();
                    ExitScreen();
                }
            }
            #endregion

            #region Confirm/Cancel for SLIDING SPEED
            else if (curSelection == 1)
            {
                if (input.IsNewButtonPress(Buttons.A, (PlayerIndex)myPlayerIndex, out playerIndex))
                {
                    // Stored as-is; values 0..2 follow the order of the option labels.
                    if (currentOption == 0)
                    {
                        ScreenManager.gameSettings.slideSensitivity = 0;
                    }
                    else if (currentOption == 1)
                    {
                        ScreenManager.gameSettings.slideSensitivity = 1;
                    }
                    else if (currentOption == 2)
                    {
                        ScreenManager.gameSettings.slideSensitivity = 2;
                    }

                    ScreenManager.PlayMenuSelect();
                    ExitScreen();
                }

                if (input.IsMenuCancel((PlayerIndex)myPlayerIndex, out playerIndex))
                {
                    ScreenManager.PlayError();
                    ExitScreen();
                }
            }
            #endregion

            #region Confirm/Cancel for VOLUMES
            else if (curSelection == 2)
            {
                // Pushes a volume-level pop-up on top; this one is not exited and stays open
                // beneath it.
                if (input.IsNewButtonPress(Buttons.A, (PlayerIndex)myPlayerIndex, out playerIndex))
                { // call the next popup screen...
                    // first volume control is FX volume...
                    if (currentOption == 0) ScreenManager.AddScreen(new OptionsPopUpScreen(7), (PlayerIndex)myPlayerIndex);
                    // second is Music volume...
                    else if (currentOption == 1) ScreenManager.AddScreen(new OptionsPopUpScreen(8), (PlayerIndex)myPlayerIndex);
                    // finally voice volume...
                    else if (currentOption == 2) ScreenManager.AddScreen(new OptionsPopUpScreen(9), (PlayerIndex)myPlayerIndex);

                    ScreenManager.PlayMenuSelect();
                }

                if (input.IsMenuCancel((PlayerIndex)myPlayerIndex, out playerIndex))
                {
                    ScreenManager.PlayError();
                    ExitScreen();
                }
            }
            #endregion

            #region Confirm/Cancel for LINE LOCKING
            else if (curSelection == 3)
            {
                if (input.IsNewButtonPress(Buttons.A, (PlayerIndex)myPlayerIndex, out playerIndex))
                {
                    // Index 0 is Enabled; any other index disables.
                    if (currentOption == 0) // enabled
                        ScreenManager.gameSettings.lineLocking = true;
                    else
                        ScreenManager.gameSettings.lineLocking = false;

                    ScreenManager.PlayMenuSelect();
                    ExitScreen();
                }

                if (input.IsMenuCancel((PlayerIndex)myPlayerIndex, out playerIndex))
                {
                    ScreenManager.PlayError();
                    ExitScreen();
                }
            }
            #endregion

            #region Confirm/Cancel for CONTROLLER SENSITIVITY
            else if (curSelection == 4)
            {
                if (input.IsNewButtonPress(Buttons.A, (PlayerIndex)myPlayerIndex, out playerIndex))
                {
                    if (currentOption == 0)
                    {
                        ScreenManager.gameSettings.cursorSpeed = 0;
                    }
                    else if (currentOption == 1)
                    {
                        ScreenManager.gameSettings.cursorSpeed = 1;
                    }
                    else if (currentOption == 2)
                    {
                        ScreenManager.gameSettings.cursorSpeed = 2;
                    }

                    ScreenManager.PlayMenuSelect();
                    ExitScreen();
                }

                if (input.IsMenuCancel((PlayerIndex)myPlayerIndex, out playerIndex))
                {
                    ScreenManager.PlayError();
                    ExitScreen();
                }
            }
            #endregion

            #region Confirm/Cancel for FX
            else if (curSelection == 7)
            {
                if (input.IsNewButtonPress(Buttons.A, (PlayerIndex)myPlayerIndex, out playerIndex))
                {
                    // These presets must lie inside the bands GrabCurrentSettings uses, or the
                    // pop-up would reopen on the wrong level.
                    if (currentOption == 0)
                    {
                        ScreenManager.gameSettings.fxVolume = 0.0f;
                    }
                    else if (currentOption == 1)
                    {
                        ScreenManager.gameSettings.fxVolume = 0.30f;
                    }
                    else if (currentOption == 2)
                    {
                        ScreenManager.gameSettings.fxVolume = 0.65f;
                    }
                    else if (currentOption == 3)
                    {
                        ScreenManager.gameSettings.fxVolume = 1.00f;
                    }

                    // Applies the new level to live audio before closing.
                    ScreenManager.UpdateAudioVolumes();
                    ScreenManager.PlayMenuSelect();
                    ExitScreen();
                }

                // Preview: applies the highlighted level now and arms Update to revert it after
                // one second.
                if (input.IsNewButtonPress(Buttons.Y, (PlayerIndex)myPlayerIndex, out playerIndex))
                {
                    // Only the first press in a series saves the volume, so repeated previews
                    // still revert to the level before them.
                    if (!volRevert)
                        oldVol = ScreenManager.gameSettings.fxVolume;
                    volTimer = 0.0f;
                    // 0 tells Update to revert fxVolume.
                    volControl = 0;
                    volRevert = true;

                    if (currentOption == 0)
                    {
                        ScreenManager.gameSettings.fxVolume = 0.0f;
                    }
                    else if (currentOption == 1)
                    {
                        ScreenManager.gameSettings.fxVolume = 0.30f;
                    }
                    else if (currentOption == 2)
                    {
                        ScreenManager.gameSettings.fxVolume = 0.65f;
                    }
                    else if (currentOption == 3)
                    {
                        ScreenManager.gameSettings.fxVolume = 1.00f;
                    }

                    ScreenManager.UpdateAudioVolumes();
                    ScreenManager.PlayShimmer();
                }

                if (input.IsMenuCancel((PlayerIndex)myPlayerIndex, out playerIndex))
                {
                    // revert to original before entry...
                    ScreenManager.gameSettings.fxVolume = origVolume;
                    ScreenManager.PlayError();
                    ExitScreen();
                }
            }
            #endregion

            #region Confirm/Cancel for MUSIC
            // Starts a new if chain. curSelection holds one value, so only one branch across both
            // chains can match.
            if (curSelection == 8)
			{
				// Presets 0, 0.15, 0.35 and 0.65 fall inside the bands in GrabCurrentSettings.
				if (input.IsNewButtonPress(Buttons.A, (PlayerIndex)myPlayerIndex, out playerIndex))
				{
					if (currentOption == 0)
					{
						ScreenManager.gameSettings.musicVolume = 0.0f;
					}
					else if (currentOption == 1)
					{
						ScreenManager.gameSettings.musicVolume = 0.15f;
					}
					else if (currentOption == 2)
					{
						ScreenManager.gameSettings.musicVolume = 0.35f;
					}
					else if (currentOption == 3)
					{
						ScreenManager.gameSettings.musicVolume = 0.65f;
					}

					ScreenManager.PlayMenuSelect();
					ExitScreen();
				}

                // Y here only writes the highlighted level into settings and arms no revert, so it
                // stays until A or cancel replaces it.
                if (input.IsNewButtonPress(Buttons.Y, (PlayerIndex)myPlayerIndex, out playerIndex))
                {
                    if (currentOption == 0)
                    {
                        ScreenManager.gameSettings.musicVolume = 0.0f;
                    }
                    else if (currentOption == 1)
                    {
                        ScreenManager.gameSettings.musicVolume = 0.15f;
                    }
                    else if (currentOption == 2)
                    {
                        ScreenManager.gameSettings.musicVolume = 0.35f;
                    }
                    else if (currentOption == 3)
                    {
                        ScreenManager.gameSettings.musicVolume = 0.65f;
                    }
                }

				if (input.IsMenuCancel((PlayerIndex)myPlayerIndex, out playerIndex))
				{
					// Puts back the music volume read when the pop-up was built.
					ScreenManager.gameSettings.musicVolume = origVolume;
					ScreenManager.PlayError();
					ExitScreen();
				}
			}
			#endregion

			#region Confirm/Cancel for VOICE
            else if (curSelection == 9)
            {
                // Same presets as FX volume.
                if (input.IsNewButtonPress(Buttons.A, (PlayerIndex)myPlayerIndex, out playerIndex))
                {
                    if (currentOption == 0)
                    {
                        ScreenManager.gameSettings.voiceVolume = 0.0f;
                    }
                    else if (currentOption == 1)
                    {
                        ScreenManager.gameSettings.voiceVolume = 0.30f;
                    }
                    else if (currentOption == 2)
                    {
                        ScreenManager.gameSettings.voiceVolume = 0.65f;
                    }
                    else if (currentOption == 3)
                    {
                        ScreenManager.gameSettings.voiceVolume = 1.00f;
                    }

                    ScreenManager.UpdateAudioVolumes();
                    ScreenManager.PlayMenuSelect();
                    ExitScreen();
                }

                // Voice preview, same scheme as FX: the first press saves the level, and Update
                // restores it one second after the latest press.
                if (input.IsNewButtonPress(Buttons.Y, (PlayerIndex)myPlayerIndex, out playerIndex))
                {
                    if (!volRevert)
                        oldVol = ScreenManager.gameSettings.voiceVolume;
                    volTimer = 0.0f;
                    // 2 tells Update to revert voiceVolume.
                    volControl = 2;
                    volRevert = true;

                    if (currentOption == 0)
                    {
                        ScreenManager.gameSettings.voiceVolume = 0.0f;
                    }
                    else if (currentOption == 1)
                    {
                        ScreenManager.gameSettings.voiceVolume = 0.30f;
                    }
                    else if (currentOption == 2)
                    {
                        ScreenManager.gameSettings.voiceVolume = 0.65f;
                    }
                    else if (currentOption == 3)
                    {
                        ScreenManager.gameSettings.voiceVolume = 1.00f;
                    }

                    ScreenManager.UpdateAudioVolumes();
                    ScreenManager.PlayVoice();
                }

                if (input.IsMenuCancel((PlayerIndex)myPlayerIndex, out playerIndex))
                {
                    // Puts back the voice volume read when the pop-up was built.
                    ScreenManager.gameSettings.voiceVolume = origVolume;
                    ScreenManager.PlayError();
                    ExitScreen();
                }
            }
			#endregion
        }
        #endregion

		#region Draw
		/// <summary>
		/// Maps buttonSlot 0..3 to a 2x2 grid of hint positions: (240,510), (515,510), (240,580),
		/// (515,580). Any other slot leaves the position unchanged.
		/// </summary>
		void UpdateButtonPositions()
		{
			if (buttonSlot == 0) { buttonPosition.X = 240; buttonPosition.Y = 510; }
			if (buttonSlot == 1) { buttonPosition.X = 515; buttonPosition.Y = 510; }
			if (buttonSlot == 2) { buttonPosition.X = 240; buttonPosition.Y = 580; }
			if (buttonSlot == 3) { buttonPosition.X = 515; buttonPosition.Y = 580; }
		}

		/// <summary>
		/// Draws the background, heading, the sliding option labels and the description, and the
		/// button hints while active.
		/// </summary>
		public override void Draw(GameTime gameTime)
		{
			SpriteBatch sb = ScreenManager.SpriteBatch;

			sb.Begin();

			// Reset each frame so the first shown hint always takes the top-left slot.
			buttonSlot = 0;
			UpdateButtonPositions();

			sb.Draw(optionsBackground, new Vector2(240, 240), Color.White);
			sb.DrawString(titleFont, headingTitle, new Vector2(252, 252), Color.Black);

			Vector2 textOrigin = Vector2.Zero;

            // The old label is drawn only during a slide, fading at its own position and scale.
            if (menuMoving)
            {
                // Using half the measured size as origin makes the position the text centre, so
                // scaling shrinks the label about that centre.
                textOrigin = (optionFont.MeasureString(options[menuOptionToFade])) / 2;

                sb.DrawString(optionFont, options[menuOptionToFade], 
					new Vector2((int)oldOptionPosition.X, (int)oldOptionPosition.Y),
					new Color((byte)70, (byte)135, (byte)180, (byte)oldOptionAlpha),
                    0,
                    textOrigin,
                    oldOptionScale, 
					SpriteEffects.None, 1);
            }

			textOrigin = (optionFont.MeasureString(options[currentOption])) / 2;

			sb.DrawString(optionFont, options[currentOption],
				new Vector2((int)optionPosition.X, (int)optionPosition.Y),
                new Color((byte)70, (byte)135, (byte)180, (byte)optionAlpha),
                0,
                textOrigin,
                optionScale,
                SpriteEffects.None, 1);

			// Origin truncated to whole pixels, centring the description on (605,480).
			textOrigin = (descrFont.MeasureString(descr[currentOption])) / 2;

			sb.DrawString(descrFont, descr[currentOption],
				new Vector2(605, 480), new Color(32, 32, 32), 0,
                new Vector2((int)textOrigin.X, (int)textOrigin.Y), 1.0f,
                SpriteEffects.None, 1);
                
			// Hints are drawn only while this screen is active.
			if (IsActive)
			{
				// Each shown hint takes the next slot. A volume-level pop-up puts A at (240,510),
				// B at (515,510) and Y at (240,580), each caption 60 px right of its icon.
				if (showA)
				{
					sb.Draw(button_a, buttonPosition, Color.White);
					sb.DrawString(titleFont, textA, new Vector2(buttonPosition.X + 60, buttonPosition.Y + 15), Color.Black);
					buttonSlot++; UpdateButtonPositions();
				}

				if (showB)
				{
					sb.Draw(button_b, buttonPosition, Color.White);
					sb.DrawString(titleFont, textB, new Vector2(buttonPosition.X + 60, buttonPosition.Y + 15), Color.Black);
					buttonSlot++; UpdateButtonPositions();
				}

				if (showX)
				{
					sb.Draw(button_x, buttonPosition, Color.White);
					sb.DrawString(titleFont, textX, new Vector2(buttonPosition.X + 60, buttonPosition.Y + 15), Color.Black);
					buttonSlot++; UpdateButtonPositions();

				}

				if (showY)
				{
					sb.Draw(button_y, buttonPosition, Color.White);
					sb.DrawString(titleFont, textY, new Vector2(buttonPosition.X + 60, buttonPosition.Y + 15), Color.Black);
					buttonSlot++; UpdateButtonPositions();
				}
            }

            sb.End();
		}
		#endregion

	}
}
