/*
 * Runs a popup menu that takes the player from a tutorial prompt or a game mode choice, through
 * difficulty, to starting a gameplay or tutorial screen through LoadingScreen. The shared state is
 * currentStep. HandleInput moves it between the menu steps 0, 1 and 10 and the launch codes 100,
 * 101 and 110, and SetOptions refills the labels, descriptions and button hints whenever the step
 * changes. Update sets the heading, advances the sliding option animation that HandleInput starts,
 * and acts on the launch codes; Draw renders the incoming and outgoing option and the button
 * hints. LoadContent must run first: it loads the assets, reads the tutorial flag from an XML file
 * on the storage device, and picks the first step.
 */
#region Using Statements
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using System.Xml.Serialization;
#endregion
namespace KollectivXbox360
{
    /// <summary>
    /// A menu screen whose selections are written into ScreenManager.gameSettings before a gameplay
    /// or tutorial screen is loaded.
    /// </summary>
    internal class GameStartScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// Created in LoadContent and released in UnloadContent, so every asset below lives only as
        /// long as this screen.
        /// </summary>
        ContentManager content;
        Texture2D popupBackground;
        SpriteFont menuFont;
        Texture2D button_b;
        Texture2D button_a;
        Texture2D button_x;
        Texture2D button_y;
        Texture2D optionsBackground;
        SpriteFont titleFont;
        SpriteFont optionFont;
        SpriteFont descrFont;
        /// <summary>
        /// Stays -1 until LoadContent. Values 0, 1 and 10 are menu steps; 100, 101 and 110 are
        /// launch codes that Update acts on.
        /// </summary>
        int currentStep = -1;
        /// <summary>
        /// Index into options and descr; HandleInput wraps it within 0..numOptions-1.
        /// </summary>
        int currentOption = 0;
        int numOptions = 0;
        /// <summary>
        /// Grid slot (0 to 3) for the next button hint; Draw resets it every frame.
        /// </summary>
        int buttonSlot = 0;
        bool showB = false;
        bool showA = false;
        bool showX = false;
        bool showY = false;
        string textA;
        string textB;
        string textX;
        string textY;
        string headingTitle = "";
        bool menuMoving = false;
        /// <summary>
        /// -1 when a right press slides the options leftward, +1 for a left press, 0 when idle.
        /// </summary>
        int menuDir = 0;
        /// <summary>
        /// Index of the option sliding out, drawn only while menuMoving is true.
        /// </summary>
        int menuOptionToFade = 0;
        /// <summary>
        /// Five slots, but the shown steps fill at most the first three.
        /// </summary>
        string[] options = new string[5];
        string[] descr = new string[5];
        Vector2 buttonPosition = new Vector2(240f, 510f);
        /// <summary>
        /// Resting centre of the current option; HandleInput moves it off to one side when a slide
        /// starts.
        /// </summary>
        Vector2 optionPosition = new Vector2(355f + 235f, 380);
        Vector2 oldOptionPosition = new Vector2(355f + 235f, 380);
        int optionAlpha = 255;
        int oldOptionAlpha = 255;
        /// <summary>
        /// Adds up horizontal travel during a slide and goes back to 0 when the slide ends.
        /// </summary>
        int menuMovedDistance = 0;
        float optionScale = 1f;
        float oldOptionScale = 1f;
        /// <summary>
        /// Seconds into the current slide; the slide ends once this reaches 0.5.
        /// </summary>
        float movementElapsed = 0f;
        public bool configurationFileLoaded = false;
        static public bool SaveConfigNeeded = false;
        static public bool LoadConfigFileNeeded = false;
        IAsyncResult result;
        #endregion

        #region Initialization

        /// <summary>
        /// Takes half a second to transition on and has no transition off.
        /// </summary>
        public GameStartScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.0);
            optionPosition = new Vector2(355f + 235f, 380);
            oldOptionPosition = optionPosition;
        }
        /// <summary>
        /// Loads the labels, descriptions and button hints for the current step. It ends with
        /// GrabCurrentSettings, so the preset currentOption is then replaced by the stored choice.
        /// For example, with a stored gameDifficulty of 2, step 1 opens on "Difficult".
        /// </summary>
        void SetOptions()
        {
            if (currentStep == 0)
            {
                numOptions = 3;
                currentOption = 0;
                options[0] = "Normal";
                options[1] = "Timed";
                options[2] = "Arcade";
                showA = true;
                textA = "Accept";
                showB = true;
                textB = "Cancel";
                showY = false;
                showX = false;
                descr[0] = "Normal Game Play";
                descr[2] = "Play till you lose";
                descr[1] = "Play A Timed Game";
            }
            if (currentStep == 1)
            {
                numOptions = 3;
                currentOption = 1;
                options[0] = "Easy";
                options[1] = "Normal";
                options[2] = "Difficult";
                showA = true;
                textA = "Accept";
                showB = true;
                textB = "Cancel";
                showY = false;
                showX = false;
                descr[0] = "Match 2 in a row";
                descr[1] = "Match 3 in a row";
                descr[2] = "Match 4 in a row";
            }
            // Only one option here, so the numOptions > 1 check in HandleInput stops any sliding.
            // The X and Y hints are shown instead.
            if (currentStep == 10)
            {
                numOptions = 1;
                currentOption = 0;
                options[0] = "Begin Tutorial";
                showA = true;
                textA = "Accept";
                showB = false;
                textB = "Skip";
                showY = true;
                textY = "Do Not Show Again";
                showX = true;
                textX = "Skip Tutorial";
                descr[0] = "Familiarize yourself with the gameplay basics!";
                descr[1] = "1st time players will benefit by playing through this tutorial level.";
            }
            GrabCurrentSettings();
        }
        /// <summary>
        /// The stored mode and difficulty are used directly as indices into options, so they are
        /// expected to be 0, 1 or 2 to match the three labels. For any other step currentOption is
        /// left as it is.
        /// </summary>
        void GrabCurrentSettings()
        {
            if (currentStep == 0)
            {
                currentOption = ScreenManager.gameSettings.gameMode;
            }
            else if (currentStep == 1)
            {
                currentOption = ScreenManager.gameSettings.gameDifficulty;
            }
            else if (currentStep == 10)
            {
                currentOption = 0;
            }
        }
        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {
            // Creates the manager only once, so a second LoadContent on the same screen reuses it.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            popupBackground = content.Load<Texture2D>("textures/backgrounds/optionsPopup");
            menuFont = content.Load<SpriteFont>("spritefonts/miramonte20");
            titleFont = content.Load<SpriteFont>("spritefonts/gamemiramonte26");
            optionFont = content.Load<SpriteFont>("spritefonts/stentiga48");
            descrFont = content.Load<SpriteFont>("spritefonts/miramonte18");

            button_a = content.Load<Texture2D>("textures/controller/button_a");
            button_b = content.Load<Texture2D>("textures/controller/button_b");
            button_x = content.Load<Texture2D>("textures/controller/button_x");
            button_y = content.Load<Texture2D>("textures/controller/button_y");
            // Must run before the step is chosen, because the choice depends on playedTutorialMode
            // read from the file.
            GetConfigFile();
            // Trial mode always gets the tutorial prompt, even when the flag is set.
            if (ScreenManager.gameSettings.playedTutorialMode == false || ScreenManager.IsTrialMode() == true)
                currentStep = 10;
            else
                currentStep = 0;
            // Runs after currentStep is set so the first menu gets the right labels.
            SetOptions();
        }

        public override void UnloadContent()
        {
            // Releases every texture and font loaded through this screen's manager.
            content.Unload();
        }
        /// <summary>
        /// Loads the file at most once per screen instance. If reading the device throws, the flag
        /// stays false and a later call tries again. Failures inside LoadConfigurationFile are
        /// caught there, so in that case the flag is still set.
        /// </summary>
        void GetConfigFile()
        {
            try
            {
                if (!configurationFileLoaded)
                {
                    StorageDevice myDevice = ScreenManager.deviceManager.Device;
                    LoadConfigurationFile(myDevice);
                    configurationFileLoaded = true;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Writes on every call. Any exception is swallowed, so a failed save leaves no trace
        /// beyond the in-memory flag.
        /// </summary>
        void SaveConfigFile()
        {
            try
            {
                StorageDevice myDevice = ScreenManager.deviceManager.Device;
                SaveConfigurationFile(myDevice);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Reads the settings file if it exists; if not, a default file is created. Exceptions are
        /// swallowed, so the in-memory settings simply stay as they were.
        /// </summary>
        void LoadConfigurationFile(StorageDevice device)
        {
            try
            {
                using StorageContainer sc = device.OpenContainer("Kollectiv360");
                string filePath = Path.Combine(sc.Path, "Kollectiv360Config.ini");
                if (File.Exists(filePath))
                {
                    // READ ONLY ACCESS REQUIRED IN XNA
                    using System.IO.FileStream File_Stream = File.OpenRead(filePath);
                    XmlSerializer ReadSerializer = new XmlSerializer(typeof(Gamesettings));

                    // XmlSerializer rebuilds a Gamesettings object from the stream.
                    Gamesettings retrieved = (Gamesettings)ReadSerializer.Deserialize(File_Stream);
                    File_Stream.Close();
                    // Only the tutorial flag is copied across; mode and difficulty keep their
                    // in-memory values.
                    ScreenManager.gameSettings.playedTutorialMode = retrieved.playedTutorialMode;
                }
                else
                {
                    // Disposes this container before NewConfigurationFile opens its own one on the
                    // same device.
                    sc.Dispose();
                    NewConfigurationFile(device);
                }
                sc.Dispose();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Writes a Gamesettings object with its default values to the settings file.
        /// </summary>
        void NewConfigurationFile(StorageDevice device)
        {
            try
            {
                using StorageContainer sc = device.OpenContainer("Kollectiv360");
                string filePath = Path.Combine(sc.Path, "Kollectiv360Config.ini");
                System.IO.FileStream File_Stream;
                // OpenOrCreate for a new file. Truncate empties an existing one, so a shorter XML
                // document leaves no old bytes after it.
                if (!File.Exists(filePath))
                    File_Stream = File.Open(filePath, System.IO.FileMode.OpenOrCreate);
                else
                    File_Stream = File.Open(filePath, System.IO.FileMode.Truncate);

                Gamesettings mySettings = new Gamesettings();

                XmlSerializer serializer = new XmlSerializer(typeof(Gamesettings));
                using (File_Stream)
                    serializer.Serialize(File_Stream, mySettings);
                File_Stream.Close();
                sc.Dispose();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Writes a new Gamesettings object that carries only the current playedTutorialMode. Other
        /// fields keep their defaults in the file, which matches LoadConfigurationFile reading back
        /// only that flag.
        /// </summary>
        void SaveConfigurationFile(StorageDevice device)
        {
            try
            {
                using StorageContainer sc = device.OpenContainer("Kollectiv360");
                string filePath = Path.Combine(sc.Path, "Kollectiv360Config.ini");
                System.IO.FileStream File_Stream;
                // Same open-or-truncate choice as in NewConfigurationFile.
                if (!File.Exists(filePath))
                    File_Stream = File.Open(filePath, System.IO.FileMode.OpenOrCreate);
                else
                    File_Stream = File.Open(filePath, System.IO.FileMode.Truncate);

                Gamesettings mySettings = new Gamesettings();
                mySettings.playedTutorialMode = ScreenManager.gameSettings.playedTutorialMode;
 
                XmlSerializer serializer = new XmlSerializer(typeof(Gamesettings));
                using (File_Stream)
                    serializer.Serialize(File_Stream, mySettings);
                File_Stream.Close();
                sc.Dispose();
            }
            catch (Exception)
            {
            }
        }
        #endregion
#region Update
        /// <summary>
        /// Updates the heading, animates the sliding options and starts the
        /// chosen game or tutorial once a selection has been made.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // The base class advances the transition state that TransitionPosition and
            // TransitionAlpha in Draw rely on.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (IsActive)
            {
                switch (currentStep)
                {
                    case 0:
                        headingTitle = "Game Mode";
                        break;
                    case 1:
                        headingTitle = "Difficulty";
                        break;
                    case 10:
                        headingTitle = "Tutorial";
                        break;
                }
                // Advances the slide that HandleInput started. Positions and alpha are scaled by
                // elapsed time, but the scale steps are per frame. At 60 fps, in 0.5 s the new
                // option travels 250 px: 855 to 605 on a right press, 355 to 605 on a left press.
                // The old option travels 375 px, from 705 to 330 or to 1080.
                if (menuMoving == true && menuDir != 0 && movementElapsed < .500f)
                {
                    movementElapsed += elapsed;
                    oldOptionPosition.X += 750 * menuDir * elapsed;
                    optionPosition.X += 500 * menuDir * elapsed;
                    menuMovedDistance += (int)((500) * menuDir * elapsed);
                    // The int cast truncates each step. At 60 fps that is +8 per frame for the new
                    // option and -12 for the old one. The incoming option therefore stays just
                    // under full alpha until the reset sets it to 255.
                    optionAlpha += (int)(512 * elapsed);
                    oldOptionAlpha += (int)(-768 * elapsed);
                    // Per-frame scale changes: at 60 fps the new option grows from 0.5 to the 1.0
                    // clamp in about 34 frames, and the old one shrinks to the 0.35 clamp in 26
                    // frames.
                    oldOptionScale -= .025f;
                    optionScale += .015f;
                    optionAlpha = (int)MathHelper.Clamp(optionAlpha, 0f, 255f);
                    oldOptionAlpha = (int)MathHelper.Clamp(oldOptionAlpha, 0f, 255f);
                    optionScale = MathHelper.Clamp(optionScale, .35f, 1f);
                    oldOptionScale = MathHelper.Clamp(oldOptionScale, .35f, 1f);
                    // Ends the slide. A zero oldOptionAlpha and menuMoving set to false stop the
                    // outgoing label from being drawn, and accepting left and right input resumes.
                    if (movementElapsed >= .500f)
                    {
                        // Reset the values
                        menuMoving = false;
                        movementElapsed = 0f;
                        menuMovedDistance = 0;
                        optionAlpha = 255;
                        oldOptionAlpha = 0;
                        menuDir = 0;
                        optionScale = 1f;
                        oldOptionScale = 1f;
                    }
                }
                // Launch codes set by HandleInput are handled here, on the next Update.
                if (currentStep == 100)
                {
                    LoadingScreen.Load(ScreenManager, true, (PlayerIndex)ScreenManager.gameSettings.selPlayerIndex, new GameplayScreen());
                }
                if (currentStep == 101)
                {
                    LoadingScreen.Load(ScreenManager, true, (PlayerIndex)ScreenManager.gameSettings.selPlayerIndex, new TutorialGameplayScreen());
                }
                // Checked after the launch tests, so step 110 turns into 100 this frame and
                // gameplay loads on the following Update.
                if (currentStep == 110)
                {
                    // log that this player has already seen the tutorial. 
                    ScreenManager.gameSettings.playedTutorialMode = true;
                    currentStep = 100;
                }


            }

        }
        #endregion
        #region Input
        /// <summary>
        /// Lets the game respond to player input. Unlike the Update method,
        /// this will only be called when the gameplay screen is active.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // The input state is required; a null argument throws before any button is read.
            if (input == null)
                throw new ArgumentNullException("input");
            // Look up inputs for the active player profile.
            PlayerIndex player;
            // Cancel is checked at every step and closes the screen, playing the menu sound.
            if (input.IsMenuCancel((PlayerIndex)ScreenManager.gameSettings.selPlayerIndex, out player))
            {
                ScreenManager.PlayMenuSelect();
                ExitScreen();
            }
            // Sliding only applies when there is more than one option, so it never happens at the
            // tutorial prompt.
            if (numOptions > 1)
            {
                // Presses during a running slide are ignored, so only one slide is active at a
                // time.
                if (input.IsMenuRight((PlayerIndex)ScreenManager.gameSettings.selPlayerIndex) && !menuMoving)
                {
                    menuMoving = true;
                    menuDir = -1;
                    menuOptionToFade = currentOption;
                    currentOption++;
                    // Wraps forward; with three options, a right press on index 2 selects 0.
                    if (currentOption == numOptions)
                        currentOption = 0;
                    // The incoming option starts to the right at X 855, fully transparent and at
                    // half scale, and moves left. The outgoing option starts at 705.
                    optionPosition.X = 355 + 500;
                    oldOptionPosition.X = 355 + 350;
                    optionAlpha = 0;
                    oldOptionAlpha = 255;
                    optionScale = .5f;
                }
                if (input.IsMenuLeft((PlayerIndex)ScreenManager.gameSettings.selPlayerIndex) && !menuMoving)
                {
                    menuMoving = true;
                    menuDir = 1;
                    menuOptionToFade = currentOption;
                    currentOption--;
                    // Wraps backward; a left press on index 0 selects numOptions - 1.
                    if (currentOption < 0)
                        currentOption = numOptions - 1;
                    // The incoming option starts at the left edge at X 355 and moves right.
                    optionPosition.X = 355;
                    oldOptionPosition.X = 355 + 350;
                    optionAlpha = 0;
                    oldOptionAlpha = 255;
                    optionScale = .5f;
                }
            }
            // Select at step 0 stores the mode, whose value equals the option index, then switches
            // to difficulty. SetOptions preselects the stored difficulty. A select during a slide
            // uses the option already sliding in.
            if (currentStep == 0)
            {
                if (input.IsMenuSelect((PlayerIndex)ScreenManager.gameSettings.selPlayerIndex, out player))
                {
                    if (currentOption == 0)
                        ScreenManager.gameSettings.gameMode = 0;
                    else if (currentOption == 1)
                        ScreenManager.gameSettings.gameMode = 1;
                    else if (currentOption == 2)
                        ScreenManager.gameSettings.gameMode = 2;
                    ScreenManager.PlayMenuSelect();
                    currentStep = 1;
                    SetOptions();
                }
            }
            else if (currentStep == 1)
            {
                // Stores the difficulty the same way. Code 100 then makes Update load the gameplay
                // screen.
                if (input.IsMenuSelect((PlayerIndex)ScreenManager.gameSettings.selPlayerIndex, out player))
                {
                    if (currentOption == 0)
                        ScreenManager.gameSettings.gameDifficulty = 0;
                    else if (currentOption == 1)
                        ScreenManager.gameSettings.gameDifficulty = 1;
                    else if (currentOption == 2)
                        ScreenManager.gameSettings.gameDifficulty = 2;
                    ScreenManager.PlayMenuSelect();
                    currentStep = 100;//if game load level
                }
            }
            else if (currentStep == 10)
            {
                // At the tutorial prompt, A starts the tutorial and X goes straight to gameplay
                // without touching the flag; neither X nor Y plays the menu sound.
                if (input.IsMenuSelect((PlayerIndex)ScreenManager.gameSettings.selPlayerIndex, out player))
                {
                    ScreenManager.PlayMenuSelect();
                    currentStep = 101; // go to tutorial level
                }
                if (input.IsNewButtonPress(Buttons.X, (PlayerIndex)ScreenManager.gameSettings.selPlayerIndex, out player))
                {
                    currentStep = 100; //go to gameplay
                }
                // Y marks the tutorial as seen and saves that to storage at once. Code 110 then
                // makes Update set the flag again and load gameplay.
                if (input.IsNewButtonPress(Buttons.Y, (PlayerIndex)ScreenManager.gameSettings.selPlayerIndex, out player))
                {
                    currentStep = 110; //go to gameplay
                    // log that this player has already seen the tutorial. 
                    ScreenManager.gameSettings.playedTutorialMode = true;

                    SaveConfigFile();
                }
            }
        }
        #endregion

        #region Draw
        /// <summary>
        /// Maps buttonSlot to a 2x2 grid of hint positions: slot 0 at (240,510), 1 at (515,510), 2
        /// at (240,580), 3 at (515,580). Any other value leaves the position unchanged.
        /// </summary>
        void UpdateButtonPositions()
        {
            if (buttonSlot == 0)
            {
                buttonPosition.X = 240f;
                buttonPosition.Y = 510f;
            }
            if (buttonSlot == 1)
            {
                buttonPosition.X = 240f + 275f;
                buttonPosition.Y = 510f;
            }
            if (buttonSlot == 2)
            {
                buttonPosition.X = 240f;
                buttonPosition.Y = 510f + 70f;
            }
            if (buttonSlot == 3)
            {
                buttonPosition.X = 240f + 275f;
                buttonPosition.Y = 510f + 70f;
            }
        }
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();
            // Reset every frame so the first visible hint always takes the top-left slot.
            buttonSlot = 0;
            UpdateButtonPositions();
            spriteBatch.Draw(popupBackground, new Vector2(240f, 240f), Color.White);
            spriteBatch.DrawString(titleFont, headingTitle, new Vector2(252f, 252f), Color.Black);
            Vector2 offset = new Vector2(0, 0);
            // The outgoing option is drawn only during a slide, with its own alpha and scale.
            if (menuMoving == true)
            {
                // Half the text size is used as the origin, so the position marks the text centre
                // and scaling shrinks around that centre.
                offset = optionFont.MeasureString(options[menuOptionToFade]) / 2f;
                spriteBatch.DrawString(optionFont, options[menuOptionToFade], new Vector2((int)(oldOptionPosition.X), (int)(oldOptionPosition.Y)), new Color((byte)70, (byte)135, (byte)180, (byte)oldOptionAlpha), 0f, offset, oldOptionScale, SpriteEffects.None, 1f);
            }
            offset = optionFont.MeasureString(options[currentOption]) / 2f;
            spriteBatch.DrawString(optionFont, options[currentOption], new Vector2((int)(optionPosition.X), (int)(optionPosition.Y)), new Color((byte)70, (byte)135, (byte)180, (byte)optionAlpha), 0f, offset, optionScale, SpriteEffects.None, 1f);
            // The description is centred on (605,480), with its origin truncated to whole pixels.
            // At step 10 only descr[0] is shown, since currentOption stays 0.
            offset = descrFont.MeasureString(descr[currentOption]) / 2f;
            spriteBatch.DrawString(descrFont, descr[currentOption], new Vector2(605f, 480f), new Color(32,32,32), 0f, new Vector2((int)offset.X, (int)offset.Y), 1f, SpriteEffects.None, 1f);
            // Hints are drawn only while the screen is active. Each visible hint takes the next
            // grid slot: at step 10, A, X and Y land top-left, top-right and bottom-left; at steps
            // 0 and 1, A and B fill the top row.
            if (IsActive)
            {
                if (showA == true)
                {
                    spriteBatch.Draw(button_a, buttonPosition, Color.White);
                    // The label sits 60 px right of and 15 px below the button icon's top-left
                    // corner.
                    spriteBatch.DrawString(titleFont, textA, new Vector2(buttonPosition.X + 60f, buttonPosition.Y + 15f), Color.Black);
                    buttonSlot += 1;
                    UpdateButtonPositions();
                }
                if (showB == true)
                {
                    spriteBatch.Draw(button_b, buttonPosition, Color.White);
                    spriteBatch.DrawString(titleFont, textB, new Vector2(buttonPosition.X + 60f, buttonPosition.Y + 15f), Color.Black);
                    buttonSlot += 1;
                    UpdateButtonPositions();
                }
                if (showX == true)
                {
                    spriteBatch.Draw(button_x, buttonPosition, Color.White);
                    spriteBatch.DrawString(titleFont, textX, new Vector2(buttonPosition.X + 60f, buttonPosition.Y + 15f), Color.Black);
                    buttonSlot += 1;
                    UpdateButtonPositions();
                }
                if (showY == true)
                {
                    spriteBatch.Draw(button_y, buttonPosition, Color.White);
                    spriteBatch.DrawString(titleFont, textY, new Vector2(buttonPosition.X + 60f, buttonPosition.Y + 15f), Color.Black);
                    buttonSlot += 1;
                    UpdateButtonPositions();
                }

            }
            // Ends the sprite batch before the fade, so the fade is drawn over the finished popup.
            spriteBatch.End();

            // If the game is transitioning on or off, fade it out to black.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }
        #endregion
    }
}
