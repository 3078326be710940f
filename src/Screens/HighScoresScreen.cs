#region File Description
//-----------------------------------------------------------------------------
// HighScoresScreen.cs
//
// HighScoresScreen.cs manages the high scores and the alaphabet
// selector when a score qulaifies as a high score.
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
#endregion

namespace KollectivXbox360
{
    /// <summary>
    /// This screen controls the high scores, once a game is over, does the user get to enter their name.
    /// The new score gets added to the high score list.
    /// </summary>
    internal class HighScoresScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// Created lazily in LoadContent and unloaded in UnloadContent, so every texture and font
        /// loaded below shares this screen's lifetime.
        /// </summary>
        ContentManager content;
        Texture2D keyboardLower;
        Texture2D keyboardUpper;
        Texture2D keyboardSelector;
        Texture2D hiscorecursor;
        Texture2D mouseCursor;
        Texture2D hiscorespage;
        Texture2D hiscoresentrypage;
        Texture2D gameoverpage;
        Vector2 mousePosition;
        IAsyncResult result;

        //Storage Data
        bool saveRequested;        
        bool loadRequested;
        /// <summary>
        /// Set once the stored list has been read. Draw shows the list page only after this is
        /// true, so the page never appears with an empty list before Update has loaded it.
        /// </summary>
        bool initialLoad;          // initial loading of high score when page is first loaded.

        /// <summary>
        /// Selects the page shown and the input handled: 0 is the score list, 1 is the game over
        /// result, and 2 is name entry. HandleInput moves 1 to 2 or 0, and a finished entry moves 2
        /// to 0.
        /// </summary>
        int addScoreEntry;          // shows the high score entry screen
        bool showCursor;            // flash the keybaord cursor
        /// <summary>
        /// Set in Update when the game score is higher than at least one stored score. HandleInput
        /// reads it to decide whether the player goes on to name entry.
        /// </summary>
        bool addToScoreList;
        /// <summary>
        /// Ensures the qualification check and the name prefill run once, so later frames don't
        /// overwrite what the player types.
        /// </summary>
        bool alreadyCheckedScoreList;

        //Keyboard selector control
        Vector2 selectorPosition;
        /// <summary>
        /// Pixel origin of the key grid. It matches where the keyboard textures are drawn, and each
        /// key cell is 50 pixels square.
        /// </summary>
        int selectorOffSetX;
        int selectorOffSetY;
        /// <summary>
        /// Time since the cursor last toggled. It resets to zero on each toggle, so the two flash
        /// intervals are timed separately.
        /// </summary>
        double _timer;              // animation duration.
        double flashOn;             // animation time keyboard cursor stays on.
        double flashOff;            // animation time keyboard cursor stays off.
        bool shift;                 // turns on and off key pads, lower and upper case

        /// <summary>
        /// Only gamescore is used for the player's result.
        /// </summary>
        int score;
        /// <summary>
        /// Game mode stored with a new entry. Draw shows 0 as Normal, 1 as Timed and 2 as Arcade.
        /// </summary>
        int mode;
        string newNameEntry;
        int gamescore;

        /// <summary>
        /// Indexed as [X, Y] with the selector position: 11 columns (X 0 to 10) by 4 rows (Y 0 to
        /// 3). Column 7 holds empty strings because selectorAddKey treats it as the control column
        /// (shift, backspace, space, done) and never appends from it.
        /// </summary>
        string[,] keysUpper = new string[,] {{"A","H","O","V"},
                                               {"B","I","P","W"},
                                               {"C","J","Q","X"},
                                               {"D","K","R","Y"},
                                               {"E","L","S","Z"},
                                               {"F","M","T","-"},
                                               {"G","N","U","@"},
                                               {"","","",""},
                                               {"1","4","7","_"},
                                               {"2","5","8","0"},
                                               {"3","6","9","."}};
        /// <summary>
        /// Same layout as keysUpper. The shift flag decides which table selectorAddKey reads and
        /// which keyboard texture Draw shows.
        /// </summary>
        string[,] keysLower = new string[,] {{"a","h","o","v"},
                                               {"b","i","p","w"},
                                               {"c","j","q","x"},
                                               {"d","k","r","y"},
                                               {"e","l","s","z"},
                                               {"f","m","t","-"},
                                               {"g","n","u","@"},
                                               {"","","",""},
                                               {"1","4","7","_"},
                                               {"2","5","8","0"},
                                               {"3","6","9","."}};



        //Hud Draw position variables
        Vector2 HUDOrigin;          // Used to position text in palette.
        /// <summary>
        /// Together with HUDOrigin (half the measured text size), this centres each result message
        /// on this point.
        /// </summary>
        Vector2 HUDPos;             // Sets draw postion and assigns color to font

        string message;
        /// <summary>
        /// Filled in LoadContent and used in Update to prefill the name entry.
        /// </summary>
        string signedInGamerTag;
        

        /// <summary>
        /// After a load, the list holds nine entries. LoadScoreList pads a shorter list with
        /// defaults, and AddNewEntryToList trims back to nine after each insert.
        /// </summary>
        public List<highscore> scoreList = new List<highscore>();


        SpriteFont scoresFont;
        SpriteFont scoreFontLarge;
        #endregion

        #region Initialization

        /// <summary>
        /// Constructor for the high scores screen.
        /// </summary>
        public HighScoresScreen()
        {
            // This setup is repeated in all three constructors. They differ only in the starting
            // page (addScoreEntry) and in whether a score and mode are recorded.
            mousePosition.X = 800; mousePosition.Y = 0;
            showCursor = true;
            // Starts on column 7, row 3, which is the Done key of the control column. At 50 pixels
            // per cell it is drawn at (340 + 350, 305 + 150) = (690, 455).
            selectorPosition = new Vector2(7, 3);
            selectorOffSetX = 340;
            selectorOffSetY = 305;
            flashOn = 0.7;
            flashOff = 0.45;
            // True means the upper-case table and texture are active at the start.
            shift = true;
            newNameEntry = "";

            signedInGamerTag = "";

            scoreList = new List<highscore>();   

            // This constructor leaves addScoreEntry at 0, so the screen opens directly on the
            // stored list.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.35);
        }

        /// <summary>
        /// Opens on the game over page (addScoreEntry 1). Update then checks whether playerscore
        /// beats any stored score before name entry can be offered.
        /// </summary>
        public HighScoresScreen(bool addEntry, int playerscore, int playermode, bool checkScoreForNewHigh)
        {
            mousePosition.X = 800; mousePosition.Y = 0;
            showCursor = true;
            selectorPosition = new Vector2(7, 3);
            selectorOffSetX = 340;
            selectorOffSetY = 305;
            flashOn = 0.7;
            flashOff = 0.45;
            shift = true;
            newNameEntry = "";

            signedInGamerTag = "";
 
            scoreList = new List<highscore>();

            // Page 1 is the result page. HandleInput moves on to page 2 only if Update found the
            // score qualifies.
            addScoreEntry = 1;
            gamescore = playerscore;
            mode = playermode;
        }

        /// <summary>
        /// Opens straight on name entry (addScoreEntry 2) and skips the qualification check. Done
        /// then inserts playerscore into the list.
        /// </summary>
        public HighScoresScreen(bool addEntry, int playerscore, int playermode)
        {
            mousePosition.X = 800; mousePosition.Y = 0;
            showCursor = true;
            selectorPosition = new Vector2(7, 3);
            selectorOffSetX = 340;
            selectorOffSetY = 305;
            flashOn = 0.7;
            flashOff = 0.45;
            shift = true;
            newNameEntry = "";

            signedInGamerTag = "";
  
            scoreList = new List<highscore>();

            // Page 2 is name entry. newNameEntry stays empty here because the gamer tag prefill
            // only happens in the page 1 path.
            addScoreEntry = 2;
            gamescore = playerscore;
            mode = playermode;
        }

        ///<summary>
        /// Load graphics content for the high scores screen
        ///</summary>
        public override void LoadContent()
        {
            // Creates the content manager only once, so a second LoadContent reuses it rather than
            // creating another.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            hiscorespage = content.Load<Texture2D>("Textures/Scores/hiscorespage");
            hiscoresentrypage = content.Load<Texture2D>("Textures/Scores/hiscoresentrypage");
            gameoverpage = content.Load<Texture2D>("Textures/Scores/gameoverpage");
            keyboardLower = content.Load<Texture2D>("Textures/Scores/keyboardLower");
            keyboardUpper = content.Load<Texture2D>("Textures/Scores/keyboardUpper");
            keyboardSelector = content.Load<Texture2D>("Textures/Scores/keyboardSelector");
            hiscorecursor = content.Load<Texture2D>("Textures/Scores/hiscorecursor");
            mouseCursor = content.Load<Texture2D>("Textures/Scores/cursor");

            scoresFont = content.Load<SpriteFont>("SpriteFonts/scoresFont");
            scoreFontLarge = content.Load<SpriteFont>("SpriteFonts/scorefontlarge");

            // get player name
            SignedInGamer gamerTag = Gamer.SignedInGamers[(PlayerIndex)ScreenManager.gameSettings.selPlayerIndex];
            // A signed-in gamer whose tag is not "GUEST" keeps their tag. A missing gamer or a
            // "GUEST" tag both give "Guest", so signedInGamerTag is never left empty after
            // loading.
            if (gamerTag != null && gamerTag.Gamertag != "GUEST")
            {
                signedInGamerTag = gamerTag.Gamertag;
            }
            else if (gamerTag == null || gamerTag.Gamertag == "GUEST")
            {
                signedInGamerTag = "Guest";
            }

        }
        ///<summary>
        /// Unload graphics content used by the game.
        ///</summary>
        public override void UnloadContent()
        {
            // Releases all textures and fonts loaded through this screen's content manager.
            content.Unload();
        }

        #endregion

        #region Storage

        /// <summary>
        /// Saves score list after a new high score is found. Calls SaveScoreList()
        /// </summary>
        void SaveList()
        {
            // Both storage wrappers take the device from the screen manager's device manager, so
            // they read and write wherever that manager currently points.
            StorageDevice device = ScreenManager.deviceManager.Device;

            SaveScoreList(device);
        }


        /// <summary>
        /// Loads the score list. Calls LoadScoreList()
        /// </summary>
        void LoadList()
        {
            // Called from Update on first activation and from AddNewEntryToList, so an entry is
            // always inserted into the freshly stored list.
            StorageDevice device = ScreenManager.deviceManager.Device;

            LoadScoreList(device);
        }


        /// <summary>
        /// Does the work of loading the ScoreList.
        /// </summary>
        void LoadScoreList(StorageDevice device)
        {
            // Any exception from opening, reading or deserialising is caught and ignored, so a
            // failed load leaves scoreList as it was before the call.
            try
            {
                using StorageContainer container = device.OpenContainer("Kollectiv360");
                // Despite the .txt extension, the file holds the list serialised as XML by
                // XmlSerializer.
                string filename = Path.Combine(container.Path, "Kollectiv360ScoreList.txt");
                // Check to see whether the save exists.

                if (File.Exists(filename))
                {
                    // Open the file.
                    using FileStream fileStream = File.OpenRead(filename);

                    // Read the data from the file.
                    XmlSerializer serializer = new XmlSerializer(typeof(List<highscore>));
                    // Replaces the whole list with the deserialised one rather than merging it
                    // into the current entries.
                    scoreList = (List<highscore>)serializer.Deserialize(fileStream);

                    // Both paths below end in SaveList, which opens its own container to write the
                    // file.
                    fileStream.Close();
                }
                else
                {
                    // With no saved file, the list is reset to nine default entries and written
                    // out, which creates the file for later loads.
                    container.Dispose();
                    populateList();
                    SaveList();
                }

                // A list loaded with fewer than nine entries is replaced by defaults and saved.
                // This keeps the count that AddNewEntryToList relies on when it removes index 9.
                if (scoreList.Count < 9)
                {
                    populateList();
                    SaveList();
                }

                // Dispose the container.
                container.Dispose();
            }
            catch (Exception)
            {

            }

        }
        /// <summary>
        /// Does the work of saving the scorelist.
        /// </summary>
        void SaveScoreList(StorageDevice device)
        {
            // Write failures are caught and ignored, so the file may stay unchanged while
            // scoreList in memory has already changed.
            try
            {
                using StorageContainer container = device.OpenContainer("Kollectiv360");
                // Uses the same container name and file name as LoadScoreList, so a save is read
                // back by the next load.
                string filename = Path.Combine(container.Path, "Kollectiv360ScoreList.txt");

                // Check to see whether the save exists.

                if (!File.Exists(filename))
                {
                    // Create the file.
                    using FileStream fileStream = File.Open(filename, FileMode.Create);
                    // A new file is created when none exists.
                    XmlSerializer serializer = new XmlSerializer(typeof(List<highscore>));
                    serializer.Serialize(fileStream, scoreList);
                    fileStream.Close();
                }
                else
                {
                    using FileStream fileStream = File.Open(filename, FileMode.Truncate);
                    // FileMode.Truncate empties an existing file before writing. Without it, a
                    // shorter XML document would leave stale bytes from the old one at the end.
                    XmlSerializer serializer = new XmlSerializer(typeof(List<highscore>));
                    serializer.Serialize(fileStream, scoreList);
                    fileStream.Close();
                }

                // Dispose the container.
                container.Dispose();
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Does the work of deleting a Score
        /// </summary>
        void DeleteScoreList(StorageDevice device)
        {
            // Removes the saved list if one exists. The next LoadScoreList then finds no file and
            // recreates the defaults.
            try
            {
                // This container is disposed explicitly below rather than through a using block.
                StorageContainer container = device.OpenContainer("Kollectiv360");
                string filename = Path.Combine(container.Path, "Kollectiv360ScoreList.txt");
                // Check to see whether the save exists.

                if (File.Exists(filename))
                    File.Delete(filename);

                // Dispose the container.
                container.Dispose();
            }
            catch (Exception)
            {

            }

        }

        #endregion

        #region Methods



        /// <summary>
        /// Populates the default score list.
        /// </summary>
        private void populateList()
        {
            // Clears first, so the result is always exactly nine placeholder entries whatever the
            // list held before.
            scoreList.Clear();
            // Each default has the name "***", a score of 0 and mode 0. Any positive game score
            // therefore beats every default and qualifies.
            scoreList.Add(new highscore("***", 0, 0));
            scoreList.Add(new highscore("***", 0, 0));
            scoreList.Add(new highscore("***", 0, 0));
            scoreList.Add(new highscore("***", 0, 0));
            scoreList.Add(new highscore("***", 0, 0));
            scoreList.Add(new highscore("***", 0, 0));
            scoreList.Add(new highscore("***", 0, 0));
            scoreList.Add(new highscore("***", 0, 0));
            scoreList.Add(new highscore("***", 0, 0));
        }


        /// <summary>
        /// Sorts the high score list from high to low.
        /// </summary>
        void sortList()
        {
            // Comparing h2 to h1 reverses the usual order, which sorts scores from highest to
            // lowest. List.Sort is not stable, so entries with equal scores may change places.
            scoreList.Sort(
                delegate(highscore h1, highscore h2)
                {
                    return (h2.score.CompareTo(h1.score));
                }
            );

        }




        /// <summary>
        /// Adds a selection from the keyboard directly to the entry line.
        /// </summary>
        void selectorAddKey()
        {
            // Column 7 is the control column. Its four rows do the following: row 0 toggles case,
            // row 1 deletes the last character, row 2 adds a space, and row 3 finishes the entry.
            if (selectorPosition.X == 7)
            {
                // The Y position is a float, so it is cast here and compared directly below. Both
                // give the same result because positions only change by whole steps.
                if ((int)selectorPosition.Y == 0)
                {
                    shift = !shift;
                    ScreenManager.PlayMenuSelect();
                }
                // Backspace does nothing on an empty name.
                if (selectorPosition.Y == 1 && newNameEntry.Length > 0)
                {
                    newNameEntry = newNameEntry.Remove(newNameEntry.Length - 1, 1);
                    ScreenManager.PlayMenuSelect();
                }
                if (selectorPosition.Y == 2)
                {
                    newNameEntry = newNameEntry + " ";
                    ScreenManager.PlayMenuSelect();
                }
                // Done is ignored while the name is empty. This stops a blank entry from being
                // added to the list.
                if (selectorPosition.Y == 3 && newNameEntry.Length > 0)
                {
                    ScreenManager.PlayMenuSelect();
                    // This saves the list and switches to page 0, so the player returns to the
                    // updated list on the next frame.
                    AddNewEntryToList();
                }
            }
            else
            {
                // Character keys only append while the name is shorter than 20 characters.
                if (newNameEntry.Length < 20)
                {
                    if (shift)
                    {
                        // Example: with shift on and the selector at (2, 1), keysUpper[2, 1] is
                        // "J", so "AB" becomes "ABJ".
                        newNameEntry = newNameEntry + keysUpper[(int)selectorPosition.X, (int)selectorPosition.Y];
                    }
                    if (!shift)
                    {
                        newNameEntry = newNameEntry + keysLower[(int)selectorPosition.X, (int)selectorPosition.Y];
                    }              
                }
            }
        }


        /// <summary>
        /// Adds new entry after a high score is made.
        /// </summary>
        void AddNewEntryToList()
        {
            // Reloads from storage before inserting, so the entry is added to the saved list. The
            // load also pads the list to nine entries if needed.
            LoadList();

            // Adding to nine entries gives ten. After sorting, index 9 is the lowest score. For
            // example, if the stored scores run from 900 down to 100 and 500 is added, 100 ends up
            // at index 9 and is dropped.
            scoreList.Add(new highscore(newNameEntry, gamescore, mode));
            sortList();
            // Removes the lowest entry so nine remain. A new score that is lower than all nine
            // would be removed again here.
            scoreList.RemoveAt(9);
            SaveList();

            // Resets the entry state. Setting page 0 makes HandleInput and Draw switch to the
            // score list. initialLoad is already true, so Update does not reload the list.
            gamescore = 0;
            newNameEntry = "";
            addScoreEntry = 0;

        }
        #endregion

        #region Handle Input


        /// <summary>
        /// Updates the score state.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {

            // Nothing below runs unless the screen is active, so page logic pauses while another
            // screen has focus.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (IsActive)
            {
                // On the list page, the stored list is loaded once, the first time the screen is
                // active. Draw waits for initialLoad before drawing it.
                if (addScoreEntry == 0 && !initialLoad)
                {
                    LoadList();
                    initialLoad = true;
                }

                // Check whether the game score makes the list.
                if (addScoreEntry == 1)
                {
                    // The result page needs the stored list before it can compare scores, so it
                    // loads the list here if that has not happened yet.
                    if (!initialLoad)
                    {
                        LoadList();
                        initialLoad = true;
                    }

                    // Runs once. addToScoreList becomes true if the game score is strictly higher
                    // than any stored score. Because the list is sorted, that means higher than
                    // the lowest one. A score equal to the lowest stored score does not qualify.
                    if (!alreadyCheckedScoreList)
                    {
                        addToScoreList = false;
                        scoreList.ForEach(delegate(highscore h)
                        {
                            // see if we need new score.
                            if (gamescore > h.score)
                            {
                                addToScoreList = true;
                            }
                        });

                        // Prefills the name with the gamer tag or "Guest", so the player can
                        // accept it with Done without typing.
                        newNameEntry = signedInGamerTag;
                    }
                    // Set outside the block, so the check and the prefill never repeat on later
                    // frames.
                    alreadyCheckedScoreList = true;
                }
                // Update letter selector animation.
                if (addScoreEntry == 2)
                {
                    // The cursor shows for more than 0.7 seconds, then hides for more than 0.45
                    // seconds. Because _timer resets at each switch, the cycle repeats at about
                    // 1.15 seconds.
                    _timer += elapsedTime;
                    if (showCursor && _timer > flashOn)
                    {
                        showCursor = false;
                        _timer = 0;
                    }

                    // This separate check, made after the first, can only pass on a later frame
                    // because _timer was just reset to zero.
                    if (!showCursor && _timer > flashOff)
                    {
                        showCursor = true;
                        _timer = 0;
                    }

                    // Bounce selector off boarders.
                    if (selectorPosition.X < 0)
                        selectorPosition.X = 0;

                    // The bounds match the key tables: X from 0 to 10 and Y from 0 to 3. A
                    // selector moved past an edge stays on the edge key instead of wrapping.
                    if (selectorPosition.X > 10)
                        selectorPosition.X = 10;

                    if (selectorPosition.Y < 0)
                        selectorPosition.Y = 0;

                    if (selectorPosition.Y > 3)
                        selectorPosition.Y = 3;
                }
            }
        }

        /// <summary>
        /// Handles user input on the score screen.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // A null input state is rejected before any page logic runs.
            if (input == null)
                throw new ArgumentNullException("input");

            // Receives which controller matched. Every check below is still limited to the
            // selected player's index.
            PlayerIndex playerIndex;

            // On the list page, either cancel or select closes the screen.
            if (addScoreEntry == 0)
            {
                if (input.IsMenuCancel((PlayerIndex)ScreenManager.gameSettings.selPlayerIndex,
                                                    out playerIndex) || input.IsMenuSelect((PlayerIndex)ScreenManager.gameSettings.selPlayerIndex,
                                                    out playerIndex))
                {
                    ScreenManager.PlayMenuSelect();
                    ScreenManager.RemoveScreen(this);
                }
            }

            // The name entry block runs before the result page block. A switch from page 1 to page
            // 2 therefore starts taking keyboard input only on the next call, not from the same
            // button press.
            if (addScoreEntry == 2)
            {
                // Each press moves the selector one cell. Update clamps the result back into the
                // grid.
                if (input.IsMenuUp((PlayerIndex)ScreenManager.gameSettings.selPlayerIndex))
                {
                    selectorPosition.Y -= 1;
                    ScreenManager.PlayMenuPing();
                }
                if (input.IsMenuDown((PlayerIndex)ScreenManager.gameSettings.selPlayerIndex))
                {
                    selectorPosition.Y += 1;
                    ScreenManager.PlayMenuPing();
                }
                if (input.IsMenuLeft((PlayerIndex)ScreenManager.gameSettings.selPlayerIndex))
                {
                    selectorPosition.X -= 1;
                    ScreenManager.PlayMenuPing();
                }
                if (input.IsMenuRight((PlayerIndex)ScreenManager.gameSettings.selPlayerIndex))
                {
                    selectorPosition.X += 1;
                    ScreenManager.PlayMenuPing();
                }
                // Pressing the left stick toggles case, the same as the shift key in the control
                // column.
                if (input.IsNewButtonPress(Buttons.LeftStick,
                                                    (PlayerIndex)ScreenManager.gameSettings.selPlayerIndex, out playerIndex))
                {
                    ScreenManager.PlayMenuSelect();
                    shift = !shift;
                }
                // The Y button adds a space without moving the selector and without the
                // 20-character check.
                if (input.IsNewButtonPress(Buttons.Y,
                                                    (PlayerIndex)ScreenManager.gameSettings.selPlayerIndex, out playerIndex))
                {
                    ScreenManager.PlayMenuSelect();
                    newNameEntry = newNameEntry + " ";
                }

                // Select presses the key under the selector. That key may be a character or one of
                // the column 7 controls.
                if (input.IsMenuSelect((PlayerIndex)ScreenManager.gameSettings.selPlayerIndex, out playerIndex))
                {
                    selectorAddKey();
                    ScreenManager.PlayMenuSelect();
                }
                // The X button deletes the last character and is ignored on an empty name.
                if (input.IsNewButtonPress(Buttons.X, (PlayerIndex)ScreenManager.gameSettings.selPlayerIndex,
                                                    out playerIndex) && newNameEntry.Length > 0)
                {
                    ScreenManager.PlayMenuPing();
                    newNameEntry = newNameEntry.Remove(newNameEntry.Length - 1, 1);
                }
                // The B button finishes the entry, the same as the Done key. It is ignored while
                // the name is empty.
                if (input.IsNewButtonPress(Buttons.B, (PlayerIndex)ScreenManager.gameSettings.selPlayerIndex,
                                                    out playerIndex) && newNameEntry.Length > 0)
                {
                    ScreenManager.PlayMenuSelect();
                    AddNewEntryToList();
                }
            }
            // Runs last, so a page change made here is not acted on by the earlier page 0 or page
            // 2 blocks until the next call.
            if (addScoreEntry == 1)
            {
                if (input.IsMenuCancel((PlayerIndex)ScreenManager.gameSettings.selPlayerIndex, out playerIndex)
                                                || input.IsMenuSelect((PlayerIndex)ScreenManager.gameSettings.selPlayerIndex, out playerIndex))
                {
                    // if the score made it onto the list, show the name entry screen.
                    if (addToScoreList)
                    {
                        // Without a qualifying score, the player goes straight to the list, which
                        // Update has already loaded.
                        addScoreEntry = 2;
                    }
                    else
                    {
                        addScoreEntry = 0;
                    }
                }         
            }
        }
        #endregion
        #region Draw

        /// <summary>
        /// Draws the high score screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // One Begin/End pair wraps all three pages. Only the block that matches addScoreEntry
            // draws anything inside it.
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin();

            // show high score list screen
            if (addScoreEntry == 0 && initialLoad)
            {
                // y increases by 27 before each row, so the nine rows are drawn at 289, 316, and
                // so on down to 505.
                int y = 262;
                // Starts false, so the first row uses line2 and the rows then alternate between
                // line2 and line1.
                bool changeColor = false;
                spriteBatch.Draw(hiscorespage, new Vector2(240, 240), Color.White);
                Color line1 = new Color(64, 64, 64);
                Color line2 = new Color(201, 104, 68);

                scoreList.ForEach(delegate(highscore h)
                {
                    y += 27;
                    // The name, score and mode of each row share the same y value and are drawn at
                    // x 255, 635 and 885.
                    string name = h.getName().ToString();
                    Vector2 linePos = new Vector2(255, y);
                    if (changeColor)
                    {
                        // The origin of (0, 22) draws the text 22 pixels above linePos.
                        spriteBatch.DrawString(scoresFont, name, linePos, line1, 0,
                                                           new Vector2(0, 22), 1, SpriteEffects.None, 0.5f);
                    }
                    else
                    {
                        spriteBatch.DrawString(scoresFont, name, linePos, line2, 0,
                                                            new Vector2(0, 22), 1, SpriteEffects.None, 0.5f);
                    }

                    // N0 adds group separators with no decimals. For example, 12345 becomes
                    // "12,345" in an English culture.
                    string scoreText = string.Format("{0:N0}", h.getScore());
                    linePos = new Vector2(635, y);
                    if (changeColor)
                    {
                        spriteBatch.DrawString(scoresFont, scoreText, linePos, line1, 0,
                                                           new Vector2(0, 22), 1, SpriteEffects.None, 0.5f);
                    }
                    else
                    {
                        spriteBatch.DrawString(scoresFont, scoreText, linePos, line2, 0,
                                                            new Vector2(0, 22), 1, SpriteEffects.None, 0.5f);
                    }

                    string modeName = "";
                    // Any mode other than 0, 1 or 2 leaves the mode column blank.
                    switch (h.getMode())
                    {
                        case 0:
                            modeName = "Normal";
                            break;
                        case 1:
                            modeName = "Timed";
                            break;
                        case 2:
                            modeName = "Arcade";
                            break;
                    }
                    linePos = new Vector2(885, y);
                    if (changeColor)
                    {
                        spriteBatch.DrawString(scoresFont, modeName, linePos, line1, 0,
                                                           new Vector2(0, 22), 1, SpriteEffects.None, 0.5f);
                    }
                    else
                    {
                        spriteBatch.DrawString(scoresFont, modeName, linePos, line2, 0,
                                                            new Vector2(0, 22), 1, SpriteEffects.None, 0.5f);
                    }


                    changeColor = !changeColor;
                });

                // Shows the B button prompt. Both B (cancel) and A (select) close the list page in
                // HandleInput.
                spriteBatch.Draw(ScreenManager.button_b, new Vector2(225, 550),
                                        new Color(Color.White, 180));

                spriteBatch.DrawString(ScreenManager.mainFont, "Back", new Vector2(285, 570),
                                                   new Color(Color.Black, 180));


            }
            // show "add to score list" screen
            if (addScoreEntry == 1)
            {
                // The result messages appear only after Update has run the qualification check.
                // Before that, only the background and button prompts are drawn.
                Color line1 = new Color(64, 64, 64);
                spriteBatch.Draw(gameoverpage, new Vector2(240, 240), Color.White);

                if (addToScoreList && alreadyCheckedScoreList)
                {
                    message = "Congratulations!";
                    // Half the measured size is used as the origin, so the text is centred on
                    // HUDPos. This example is drawn at scale 1, and the score line below at 1.25.
                    HUDOrigin = scoresFont.MeasureString(message) / 2;
                    HUDPos = new Vector2(640, 330);
                    spriteBatch.DrawString(scoresFont, message, HUDPos, line1, 0,
                                                    HUDOrigin, 1, SpriteEffects.None, 0);

                    message = String.Format("Your score of {0:N0} is a new record!", gamescore);
                    HUDOrigin = scoresFont.MeasureString(message) / 2;
                    HUDPos = new Vector2(640, 390);
                    spriteBatch.DrawString(scoresFont, message, HUDPos, line1, 0,
                                                    HUDOrigin, 1.25f, SpriteEffects.None, 0);
                }
                else if (!addToScoreList && alreadyCheckedScoreList)
                {
                    message = "Try Again!";
                    HUDOrigin = scoresFont.MeasureString(message) / 2;
                    HUDPos = new Vector2(640, 330);
                    spriteBatch.DrawString(scoresFont, message, HUDPos, line1, 0,
                                                    HUDOrigin, 1, SpriteEffects.None, 0);


                    // This line is drawn at scale 1.1, and its origin is centred on the unscaled
                    // size.
                    message = String.Format("Your score of {0:N0} was not a record.", gamescore);
                    HUDOrigin = scoresFont.MeasureString(message) / 2;
                    HUDPos = new Vector2(640, 390);
                    spriteBatch.DrawString(scoresFont, message, HUDPos, line1, 0,
                                                    HUDOrigin, 1.1f, SpriteEffects.None, 0);
                }            

                // The prompt reads "Press A or B To Continue", matching the cancel or select check
                // on page 1 in HandleInput.
                spriteBatch.DrawString(ScreenManager.mainFont, "Press", new Vector2(500, 465),
                                        new Color(Color.Black, 180));
                spriteBatch.Draw(ScreenManager.button_a, new Vector2(540, 445),
                                        new Color(Color.White, 180));
                spriteBatch.DrawString(ScreenManager.mainFont, "or", new Vector2(600, 465),
                                        new Color(Color.Black, 180));
                spriteBatch.Draw(ScreenManager.button_b, new Vector2(615, 445),
                                        new Color(Color.White, 180));
                spriteBatch.DrawString(ScreenManager.mainFont, "To Continue", new Vector2(675, 465),
                                        new Color(Color.Black, 180));

            }
            // show high "score enter" screen
            if (addScoreEntry == 2)
            {
                spriteBatch.Draw(hiscoresentrypage, new Vector2(240, 240), Color.White);

                // The visible keyboard texture follows shift, which matches the table
                // selectorAddKey reads from.
                if (shift==false)
                {
                    spriteBatch.Draw(keyboardLower, new Vector2(340, 305), Color.White);
                }
                if (shift == true)
                {
                    spriteBatch.Draw(keyboardUpper, new Vector2(340, 305), Color.White);
                }
                // Uses the same 50-pixel grid as the keyboard texture. For example, position (3,
                // 2) draws the selector at (490, 405).
                spriteBatch.Draw(keyboardSelector, new Vector2(selectorOffSetX + 50 * selectorPosition.X,
                                                        selectorOffSetY + 50 * selectorPosition.Y), Color.White);

                if (showCursor)
                {
                    // Puts the flashing cursor 3 pixels after the measured width of the name. The
                    // cursor follows the text as characters are added or removed.
                    spriteBatch.Draw(hiscorecursor, new Vector2(375 + 
                                scoresFont.MeasureString(newNameEntry).X + 3, 234), Color.White);
                }
                // draw the new name on the high score list
                spriteBatch.DrawString(scoresFont, newNameEntry, new Vector2(375, 234), 
                                                    new Color(64, 64, 64), 0,
                                                    new Vector2(0, 0), 1, SpriteEffects.None, 0.5f);

                string scoreText="";
                // The custom format adds group separators, so 1234567 becomes "1,234,567 !".
                scoreText += gamescore.ToString("###,###,###,###");
                scoreText += " !";

                // Moves the text left by half its measured width to centre it around x 940.
                spriteBatch.DrawString(scoreFontLarge, scoreText,
                                        new Vector2(940 - (int)scoreFontLarge.MeasureString(scoreText).X / 2, 135),
                                        Color.White, 0,
                                                    new Vector2(0, 0), 0.65f, SpriteEffects.None, 0.5f);

                // Draw screen buttons.
                spriteBatch.Draw(ScreenManager.button_a, new Vector2(320, 520),
                                        new Color(Color.White, 180));
                // These labels match the page 2 controls in HandleInput: A selects, Y adds a
                // space, B finishes and X deletes.
                spriteBatch.DrawString(scoresFont, " Select", new Vector2(380, 538),
                                        new Color(Color.Black, 180));

                spriteBatch.Draw(ScreenManager.button_y, new Vector2(320, 570),
                                                        new Color(Color.White, 180));
                spriteBatch.DrawString(scoresFont, " Space", new Vector2(380, 588),
                                        new Color(Color.Black, 180));

                spriteBatch.Draw(ScreenManager.button_b, new Vector2(500, 520),
                                        new Color(Color.White, 180));
                spriteBatch.DrawString(scoresFont, " Done", new Vector2(560, 538),
                                        new Color(Color.Black, 180));

                spriteBatch.Draw(ScreenManager.button_x, new Vector2(500, 570),
                                        new Color(Color.White, 180));
                spriteBatch.DrawString(scoresFont, " Backspace", new Vector2(560, 588),
                                        new Color(Color.Black, 180));

            }

            // Ends the batch opened at the start of Draw, whichever page was drawn.
            spriteBatch.End();

        }

        #endregion
    }
}
