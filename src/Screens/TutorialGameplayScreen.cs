/*
 * Runs the interactive tutorial as an XNA game screen on an 18-by-18 integer grid, where 0 marks
 * cells outside the play field, 100 an empty cell inside it, 1 to 7 coloured blocks and 10 to 14
 * special blocks. LoadContent builds the particle systems, textures and sounds. Update then walks
 * through GameState values; in the Tutorial state it reads the thumbstick and buttons, slides rows
 * or columns, lands moving blocks, clears same-coloured groups found by a flood fill over static
 * arrays, and advances eight tasks through per-task step counters separated by timed TempPause
 * gaps. Draw renders the board, HUD text and task captions for the current state and, when
 * pausing, blurs a captured frame through two render targets. The final task stores
 * playedTutorialMode in the configuration file and hands over to the main menu or a gameplay
 * screen.
 */
#region Using Statements
using KollectivXbox360;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace KollectivXbox360
{
    /// <summary>
    /// This screen runs the tutorial: it guides the player through the
    /// game's tasks one by one on a scripted playfield.
    /// </summary>
    internal class TutorialGameplayScreen : GameScreen
    {
        /// <summary>
        /// The screen's states. Update and Draw each switch on currentState: Tutorial is the
        /// interactive state, TempPause a timed gap between tutorial steps, StateLoading the state
        /// the constructor sets, and StatePausing the two-pass pause handshake between Update and
        /// Draw.
        /// </summary>
        public enum GameState
        {
            StateReady,
            StatePlaying,
            StateTimeOut,
            StateLevelComplete,
            StateEndOfLevel,
            StateGameOver,
            StatePausing,
            StateAddScore,
            StateLoading,
            Test,
            TrialOver,
            Tutorial,
            TempPause
        }

        /// <summary>
        /// Side length of the board in cells. The play field is a centred square of playFieldSize
        /// cells starting at offset (GridSize - playFieldSize) / 2, so a field of 4 covers cells 7
        /// to 10 and a field of 10 covers cells 4 to 13.
        /// </summary>
        const int GridSize = 18;
 
        /// <summary>
        /// Created on the first LoadContent and unloaded in UnloadContent; every texture, font,
        /// effect and sound of this screen is loaded through it.
        /// </summary>
        ContentManager content;
        SpriteFont gameFont;
     
        /// <summary>
        /// Owns every particle system added in LoadContent: Update advances them all once per
        /// active frame, Draw renders them, and UnloadContent destroys them.
        /// </summary>
        DPSF.ParticleSystemManager pSystemManager = new DPSF.ParticleSystemManager();
        /// <summary>
        /// Emits the burst for each cleared block; its end colours are set from the block's colour
        /// code just before each emission.
        /// </summary>
        DPSF.ParticleSystems.BlockClearSystem pBlockClearSystem;
        /// <summary>
        /// Used only by the level-complete sweep; it stays disabled and hidden until that sweep
        /// starts and is switched off again once the sweep's delay ends.
        /// </summary>
        DPSF.ParticleSystems.EndLevelBlockClear pEndLevelBlockClearSystem;
        /// <summary>
        /// Emits the particles that travel round the outline of a locked row or column in
        /// updateSelectionLine.
        /// </summary>
        DPSF.ParticleSystems.LineSelectionSystem pLineSelectionSystem;
        /// <summary>
        /// Trails the cursor: every Tutorial frame moves its emitter to the cursor, and a particle
        /// is added on every second frame.
        /// </summary>
        DPSF.ParticleSystems.CursorSystem pCursorSystem;
        DPSF.ParticleSystems.BlockTransformSystem pBlockTransformSystem;
        DPSF.ParticleSystems.BlockExplosionSystem pBlockExplosionSystem;
        DPSF.ParticleSystems.SmokeSystem pSmokeSystem;
        /// <summary>
        /// Set at the end of LoadContent; the StateLoading branch of Update waits for it before
        /// building the first play field.
        /// </summary>
        bool initialContentLoad = false;

        /// <summary>
        /// Sixteen level backgrounds, loaded as background0 to background15 and chosen by
        /// currentBg.
        /// </summary>
        Texture2D[] gameBackgrounds = new Texture2D[16];

        /// <summary>
        /// Instance generator used by AddNewBlock to choose the row or column a new moving block
        /// travels along; the static rand and NextRand serve the other random choices.
        /// </summary>
        System.Random random = new System.Random();

        SpriteFont scoreFontLarge;
        Texture2D trialOver;
        
        /// <summary>
        /// Effect that downsamples the captured frame into bloomTarg for the blurred pause
        /// background; its mag, alpha and hirange parameters are set each time a pause frame is
        /// captured.
        /// </summary>
        Effect bloomatic;
        /// <summary>
        /// Receives the whole frame while a pause is being captured; it is larger than the
        /// 1280-by-720 region Draw reads back from it.
        /// </summary>
        RenderTarget2D rTarg;
        RenderTarget2D bloomTarg;

        /// <summary>
        /// Two indices into pointsList that chase each other round the selection outline,
        /// pointsListSkip entries per frame, starting half the list apart.
        /// </summary>
        private int pointsPositionOne = 0;
        private int pointsPositionTwo = 0;
        /// <summary>
        /// Pixel outline of the locked row or column, one point per pixel, built by
        /// updateSelectionLine and also drawn as dots on the first paused frame.
        /// </summary>
        private List<Vector2> pointsList = new List<Vector2>();
        private int pointsListSkip = 3;
        Vector2 where;

        /// <summary>
        /// True while pointsList holds a built outline. Clearing it makes updateSelectionLine
        /// rebuild the outline on its next call, which is why field resizes and button releases set
        /// it false.
        /// </summary>
        bool SelectionLineEnabled = false;
        /// <summary>
        /// Static, so its value outlives a screen instance and other classes can read or set it;
        /// the constructor resets it to StateLoading.
        /// </summary>
        public static GameState currentState = GameState.StatePlaying;

        /// <summary>
        /// Together with pausePass, carries the pause across frames: Draw sets pausePass once the
        /// blurred frame exists, the next Update adds the pause screen and sets paused, and a later
        /// Update with both flags set resumes play.
        /// </summary>
        bool paused = false;
        bool pausePass = false;
        /// <summary>
        /// Seconds spent in StateGameOver; after three seconds the screen leaves for the trial-over
        /// state or the menus.
        /// </summary>
        float gameOverDelay = 0f;

        /// <summary>
        /// Scratch cell coordinates of the moving block being processed, derived from px and py by
        /// subtracting playFieldPosition and dividing by 32.
        /// </summary>
        private int testx;
        private int testy;

        private int px;
        private int py;

        /// <summary>
        /// Grid codes read for a moving block: the cell it is in and the next cell along its
        /// direction of travel. Together they decide whether the block settles.
        /// </summary>
        private int landingCell;
        private int cellAhead;

        /// <summary>
        /// Number of groups cleared in the pass that started the current combo label, 0 when none
        /// shows. Update plays the matching voice and score bonus once, guarded by labelPlaying,
        /// then animates alpha, scale and rotation until alpha drops below 10.
        /// </summary>
        private int comboLabel;
        private int comboAlpha = 255;
        private float comboScale = 0.05f;
        private float comboRotation = 0.05f;
        private bool labelPlaying;

        /// <summary>
        /// Static flags shared with other screens: gameOverPlaying keeps the game-over voice from
        /// repeating, alarmSoundPlaying tracks the looped alarm instance, and exitToMenu chooses
        /// where the last task sends the player.
        /// </summary>
        public static bool gameOverPlaying = false;
        public static bool alarmSoundPlaying = false;
        public static bool exitToMenu = false;
        /// <summary>
        /// True while the field is 12 cells or larger; it switches the field textures, the warning
        /// blocks and the moving-block update routine to their alarm variants.
        /// </summary>
        private bool playFieldAlarm = false;
        private bool triggerTimerAlarm = false;
        private int previousTimer;

        private int currentBg = 0;
        /// <summary>
        /// Seconds accumulated by the level-complete and end-of-level branches; each resets it when
        /// it moves on.
        /// </summary>
        private float counter = 0f;
        /// <summary>
        /// Keyboard repeat throttle: HandleInput counts keyCounter down on each call and only reads
        /// the arrow keys when it reaches zero, then reloads it with keyDelay, so arrows act on one
        /// call in five.
        /// </summary>
        private int keyCounter = 0;
        private int keyDelay = 5;

        Vector2 backgroundPosition = new Vector2(133, 72);

        /// <summary>
        /// _blocks is the remaining-groups count shown in the HUD; RemoveMatches subtracts one per
        /// cleared group and the HUD code clamps it at zero before drawing.
        /// </summary>
        private int _score = 0;
        private int _blocks = 0;
        private int _level = 1;

        /// <summary>
        /// curLevelTimer is counted down one per frame at the end of a level for the time bonus;
        /// _timer is the play timer, raised by clears and capped by game mode in RemoveMatches.
        /// </summary>
        private int curLevelTimer = 100;
        private double _timer = 100;
        private double _blocktimer = 3.00;

        /// <summary>
        /// State of the level-complete sweep: the next cell to pop, whether the sweep is running or
        /// done, whether the closing delay is running, and how many non-empty cells it popped.
        /// </summary>
        private int _popBlockX = 0;
        private int _popBlockY = 0;
        private bool _popBlocks = false;
        private bool _popBlocksDone = false;
        private bool _popDelay = false;
        private int _blocksPopped = 0;

        public static bool SaveConfigNeeded = false;
        public static bool LoadConfigFileNeeded = false;

        public static System.Random rand = new System.Random();

        /// <summary>
        /// Cursor position in screen pixels, moved by the left thumbstick. Each Tutorial frame
        /// first clamps it to 133..708 by 72..647, the 576-pixel square covered by the 18 cells
        /// from playFieldPosition.
        /// </summary>
        Vector2 mousePosition = new Vector2(420f, 360f);
        /// <summary>
        /// Cursor cell coordinates derived from mousePosition and clamped to 0..17 each Tutorial
        /// frame; they pick the row or column to slide and where the cursor box is drawn.
        /// </summary>
        private int msx;
        private int msy;

        /// <summary>
        /// Pixels dragged since the last slide while A or X is held; a slide fires when either
        /// passes plus or minus slideSensitivity, and that count then restarts at zero.
        /// </summary>
        private int mouseDragX;
        private int mouseDragY;

        private int _totalMatches = 0;

        /// <summary>
        /// Edge flags for the A and X buttons: set on press and cleared on release, so each press
        /// starts one drag. While either is held, the stick drags rather than moving the cursor
        /// freely.
        /// </summary>
        private bool gamePadButtonOnePressed = false;
        private bool gamePadButtonTwoPressed = false;
        /// <summary>
        /// Cursor speed in pixels per frame beyond 0.95 stick deflection; between the 0.30 dead
        /// zone and 0.95 the speed is halved.
        /// </summary>
        private float gamePadCursorSpeed = 4f;
        /// <summary>
        /// Last computed stick speeds in pixels per frame, y inverted for screen coordinates. The
        /// drag code and task 0 zero them after use, so a speed is not counted again on frames
        /// where the stick rests in the dead zone.
        /// </summary>
        private float thumbXSpeed;
        private float thumbYSpeed;
        /// <summary>
        /// True while A or X is held; the field is never shrunk during a drag.
        /// </summary>
        private bool dragging = false;
        /// <summary>
        /// Copied from the game settings in the constructor. When set, the first slide of a drag
        /// locks the rest of the drag to that row or column and turns on the selection outline.
        /// </summary>
        bool lineLockingEnabled = true;

        /// <summary>
        /// Drag locks: mouseDragXLock holds a drag to horizontal slides of row lockYPos,
        /// mouseDragYLock to vertical slides of column lockXPos. A lock position of 0 means no
        /// lock, which works because row and column 0 lie outside any field smaller than 18.
        /// </summary>
        private bool mouseDragXLock;
        private bool mouseDragYLock;

        private int lockXPos = 0;
        private int lockYPos = 0;

        /// <summary>
        /// Field bounds used by the level-complete sweep: bX and bY are the first cell, eX and eY
        /// one past the last. Several methods declare locals with the same names, which hide these
        /// fields.
        /// </summary>
        private int bX;
        private int eX;
        private int bY;
        private int eY;

        private float timeElapsed;
        /// <summary>
        /// Countdown for the ready banner, starting at 5.4 seconds: readyAlpha fades in while it is
        /// above 1.5 and out below that, and the tutorial begins once its integer part reaches 0.
        /// </summary>
        float readyDelay = 5.4f;
        private int readyAlpha = 0;
        
        /// <summary>
        /// Keyboard selection: 0 or below selects the field row at offset minus arrowPosition,
        /// above 0 selects the column at offset arrowPosition minus 1. Stepping past either end
        /// wraps into the other mode.
        /// </summary>
        private int arrowPosition = 0;
        /// <summary>
        /// Groups cleared by the latest RemoveMatches call; reset at the start of every call and
        /// read by the combo label logic, the task 3 check and the combo drawing.
        /// </summary>
        private int comboShatter = 0;

        Vector2 cursorPosition = new Vector2(0f, 0f);

        /// <summary>
        /// Screen position of the top-left corner of grid cell (0,0); cell (x,y) is drawn at this
        /// plus 32 times its indices, and its centre is 16 pixels further along each axis.
        /// </summary>
        Vector2 playFieldPosition = new Vector2(133f, 72f);
        /// <summary>
        /// Current side of the active square in cells, kept even: it grows by 2 in
        /// IncreasePlayFieldSize and shrinks by 2 in DecreasePlayFieldSize.
        /// </summary>
        private int playFieldSize = 4;

        /// <summary>
        /// Sub-state of the end-of-level tally: 0 waits one second, 1 takes one popped block, 2
        /// spaces the pings 0.05 seconds apart, 3 counts down curLevelTimer, and 4 starts the next
        /// level.
        /// </summary>
        private int endoflevelstate = 0;

        /// <summary>
        /// Scratch string, origin and position reused for each HUD line in Draw.
        /// </summary>
        string output;
        Vector2 HUDOrigin;
        Vector2 HUDPos;

        Texture2D PlayField;
        Texture2D PlayFieldBorder;
        Texture2D PlayFieldAlarm;
        Texture2D PlayFieldBorderAlarm;
        Texture2D PlayArea;
        Texture2D HUD;        
        Texture2D combo;
        Texture2D excellent;
        Texture2D spectacular;
        Texture2D kollectiv;
        Texture2D levelComplete;
        Texture2D blocksremainingimage;
        Texture2D timeremainingimage;
        Texture2D ready;
        Texture2D Point;
        public static Texture2D Cursor;
        Texture2D Box;
        Texture2D Hash;

        /// <summary>
        /// Board codes: 0 outside the field, 100 empty field cell, 1 to 7 colours, 10 to 14 special
        /// blocks. It is 19 by 19, one more than GridSize, while the loops here cover indices 0 to
        /// 17.
        /// </summary>
        private int[] blockDebug = new int[6];
        private int[,] blockArray = new int[19, 19];
        /// <summary>
        /// Static working copies for match finding: Colors is a snapshot of blockArray, Visited
        /// marks cells the flood fill has reached, Match marks cells in found groups, and Matches
        /// lists each group found.
        /// </summary>
        private static int[,] Colors = new int[18, 18];
        private static bool[,] Visited = new bool[18, 18];
        private static bool[,] Match = new bool[18, 18];
        private static List<List<Point>> Matches = new List<List<Point>>(); //there may be many matches on the board
        /// <summary>
        /// Shared static generator for board fills and for new block colours and directions.
        /// </summary>
        public static Random NextRand = new Random();
        /// <summary>
        /// Moving blocks that have not settled yet; Update steps each one, writes it into
        /// blockArray when it lands, and removes it from this list.
        /// </summary>
        private List<Block> _blocklist = new List<Block>(); // Used for checking mouse presses and drawing block images

        /// <summary>
        /// Drag distance in pixels that triggers one slide.
        /// </summary>
        private int slideSensitivity = 24;

        bool blockShatterPlaying = false;
        /// <summary>
        /// Six shatter sounds; PlayBlockShatter picks one at random for each cleared group.
        /// </summary>
        SoundEffect[] blockShatter = new SoundEffect[6];

        /// <summary>
        /// Music state: gameTrackPlaying stays true until FadeOutTrack reaches silence, which lets
        /// NextLevel start a new track; currentTrackPlaying and previousTrackPlaying keep
        /// PlayGameTrack from repeating the last track.
        /// </summary>
        bool gameTrackPlaying = false;
        int currentTrackPlaying = 0;
        int previousTrackPlaying = 0;
        SoundEffectInstance gameTrackInstance;
        /// <summary>
        /// Volume that FadeInTrack and FadeOutTrack step and copy into gameTrackInstance.
        /// </summary>
        float currentGameTrackVolume = 0f;
        SoundEffect[] gameTrack = new SoundEffect[5];

        SoundEffect levelCompleteSound;
        bool levelCompleteSoundPlaying = false;

        /// <summary>
        /// Fade requests checked at the start of each active Update; each clears itself when its
        /// fade ends.
        /// </summary>
        bool FadeOutMusic = false;
        bool FadeInMusic = false;

        SoundEffect gameOverSound;
        bool gameOverSoundPlaying = false;

        SoundEffect slideBlockSound;
        bool slideBlockSoundPlaying = false;

        SoundEffect beginSound;
        bool beginSoundPlaying = false;

        /// <summary>
        /// Voice clips for combo labels of 2, 3, 4, and 5 or more groups.
        /// </summary>
        SoundEffect[] comboSounds = new SoundEffect[4];
        bool comboSoundsPlayed;

        SoundEffect alarmWarningSound;
        /// <summary>
        /// Looped instance created in LoadContent; it plays while the field is 12 or larger and is
        /// paused and resumed together with the pause screen.
        /// </summary>
        SoundEffectInstance alarmWarningSoundInstance;
        
        SoundEffect timerAlarmSound;
        bool timerAlarmSoundPlaying = false;

        /// <summary>
        /// Flipped every Tutorial frame, so the cursor system gets one particle every second frame.
        /// </summary>
        private bool addCursorParticles = true;

        /// <summary>
        /// Rotations in radians, advanced by elapsed time and wrapped near two pi.
        /// </summary>
        private float cursorRotation = 0f;
        private float warningBlockAlarmRotation = 0f;

        Texture2D mainGameBackground;
        /// <summary>
        /// Texture drawn behind the pause overlay; after a pause capture it refers to bloomTarg.
        /// </summary>
        Texture2D blurredPausePage;
        Texture2D warningBlock;

        SpriteFont gameMiramonte26;
        SpriteFont gameStentiga54;
        SpriteFont gameMiramonte34;
        SpriteFont debugFont;

        /// <summary>
        /// True once the blurred pause frame has been captured; Draw then reuses it, and resuming
        /// play clears it so the next pause captures a new frame.
        /// </summary>
        private bool AlreadyBlurred = false;

        /// <summary>
        /// Sum of absolute stick speeds during task 0; the task ends once it passes 250.
        /// </summary>
        private float totalCursorMovement = 0f;
        /// <summary>
        /// Task indices 0 to 7 select the caption and the step logic in Update; totalTasks is the
        /// figure shown after Of in the HUD.
        /// </summary>
        private int totalTasks = 8;
        private int currentTask = 0;

        /// <summary>
        /// Set by a row or column slide while currentTask is 1; task 1 waits for it.
        /// </summary>
        private bool slideBlocksCompleted = false;
        /// <summary>
        /// TempPause timer: the state lasts until tempPauseCounter passes tempPauseDelay. Steps may
        /// set a shorter or longer delay before entering TempPause, and TempPause restores 0.85 on
        /// exit.
        /// </summary>
        private float tempPauseCounter = 0f;
        private float tempPauseDelay = 0.85f;

        /// <summary>
        /// Step counters for tasks 1 to 5. Each task's block in Update branches on its counter, and
        /// the value 100 marks the step that advances currentTask.
        /// </summary>
        private int task1StepCounter = 0;
        private int task2StepCounter = 0;
        private int task3StepCounter = 0;
        private int task4StepCounter = 0;
        private int task5StepCounter = 0;

        /// <summary>
        /// Set by RemoveMatches when a group clears during task 2, and in task 3 only when two or
        /// more groups clear in one pass; the task steps wait for them.
        /// </summary>
        private bool task2BlocksCleared = false;
        private bool task3BlocksCleared = false;

        /// <summary>
        /// Shared seconds counter for the waits inside tasks 3 to 7; each wait resets it when it
        /// ends.
        /// </summary>
        private float taskDelayCounter = 0f;
        /// <summary>
        /// Two-line task captions indexed by currentTask and drawn during Tutorial and TempPause;
        /// LoadContent fills indices 0 to 7.
        /// </summary>
        string[] taskTitleLine1 = new string[9];
        string[] taskTitleLine2 = new string[9];

        /// <summary>
        /// Whether the popup for each task has been added; the Tutorial branch shows it once, on
        /// the first frame of that task.
        /// </summary>
        private bool[] taskPopupShown = new bool[8];

        public bool configurationFileLoaded = false;

        IAsyncResult result;
        /// <summary>
        /// Keeps task 7 from saving the configuration file more than once.
        /// </summary>
        bool configSaved = false;

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public TutorialGameplayScreen()
        {
            // A 1.5 second transition on and 0.5 seconds off; Draw fades the back buffer toward
            // black while TransitionPosition is above zero.
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            // Copied from the game settings once, when the screen is constructed.
            lineLockingEnabled = ScreenManager.gameSettings.lineLocking;

            // Update waits in StateLoading until LoadContent has set initialContentLoad.
            currentState = GameState.StateLoading;
        }

        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {
            // The content manager is kept across calls and created only on the first one.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            

            // Resets all tutorial progress so each load starts again at task 0 with fresh step
            // counters, flags and timers.
            this.AlreadyBlurred = false;
            this.totalCursorMovement = 0f;
            this.currentTask = 0;
            this.totalTasks = 8;
            this.slideBlocksCompleted = false;
            this.tempPauseCounter = 0f;
            this.task1StepCounter = 0;
            this.task2StepCounter = 0;
            this.task3StepCounter = 0;
            this.task4StepCounter = 0;
            this.task5StepCounter = 0;
            this.task2BlocksCleared = false;
            this.task3BlocksCleared = false;
            this.tempPauseDelay = 0.85f;
            this.taskDelayCounter = 0f;

            // exitToMenu is static, so it is cleared here to drop a value left from an earlier
            // screen.
            exitToMenu = false;

            this.comboShatter = 0;

            // Clearing every popup flag makes each task's popup show again.
            for (int j = 0; j < 8; j++)
            {
                this.taskPopupShown[j] = false;
            }

            // Caption pairs for the eight tasks, indexed by currentTask.
            this.taskTitleLine1[0] = "Cursor";
            this.taskTitleLine2[0] = "Movement";

            this.taskTitleLine1[1] = "Slide";
            this.taskTitleLine2[1] = "Blocks";

            this.taskTitleLine1[2] = "Match";
            this.taskTitleLine2[2] = "Three";

            this.taskTitleLine1[3] = "Combo";
            this.taskTitleLine2[3] = "Slides";

            this.taskTitleLine1[4] = "Playfield";
            this.taskTitleLine2[4] = "Expansion";

            this.taskTitleLine1[5] = "Playfield";
            this.taskTitleLine2[5] = "Contraction";

            this.taskTitleLine1[6] = "Special";
            this.taskTitleLine2[6] = "Blocks";

            this.taskTitleLine1[7] = "Thats";
            this.taskTitleLine2[7] = "Everything!";


            debugFont = this.content.Load<SpriteFont>("spritefonts/miramonte18");
            warningBlock = content.Load<Texture2D>("textures/game/warningblock");

            // Every particle system follows the same order: construct it, add it to the manager,
            // AutoInitialize it with the device and content manager, then place its emitter and
            // enable it.
            pBlockClearSystem = new DPSF.ParticleSystems.BlockClearSystem(ScreenManager.Game);
            pSystemManager.AddParticleSystem(pBlockClearSystem);
            pBlockClearSystem.AutoInitialize(this.ScreenManager.GraphicsDevice, content);
            pBlockClearSystem.Emitter.PositionData.Position = new Vector3(0f, 0f, 0f);
            pBlockClearSystem.Enabled = true;
            pBlockClearSystem.Visible = true;

            pSmokeSystem = new DPSF.ParticleSystems.SmokeSystem(ScreenManager.Game);
            pSystemManager.AddParticleSystem(pSmokeSystem);
            pSmokeSystem.AutoInitialize(this.ScreenManager.GraphicsDevice, content);
            pSmokeSystem.Emitter.PositionData.Position = new Vector3(0f, 0f, 0f);
            pSmokeSystem.Enabled = true;
            pSmokeSystem.Visible = true;

            pBlockExplosionSystem = new DPSF.ParticleSystems.BlockExplosionSystem(ScreenManager.Game);
            pSystemManager.AddParticleSystem(pBlockExplosionSystem);
            pBlockExplosionSystem.AutoInitialize(this.ScreenManager.GraphicsDevice, content);
            pBlockExplosionSystem.Emitter.PositionData.Position = new Vector3(0f, 0f, 0f);
            pBlockExplosionSystem.Enabled = true;
            pBlockExplosionSystem.Visible = true;

            pBlockTransformSystem = new DPSF.ParticleSystems.BlockTransformSystem(ScreenManager.Game);
            pSystemManager.AddParticleSystem(pBlockTransformSystem);
            pBlockTransformSystem.AutoInitialize(this.ScreenManager.GraphicsDevice, content);
            pBlockTransformSystem.Emitter.PositionData.Position = new Vector3(0f, 0f, 0f);
            pBlockTransformSystem.Enabled = true;
            pBlockTransformSystem.Visible = true;

            // Stays disabled and hidden until the level-complete sweep turns it on.
            pEndLevelBlockClearSystem = new DPSF.ParticleSystems.EndLevelBlockClear(ScreenManager.Game);
            pSystemManager.AddParticleSystem(pEndLevelBlockClearSystem);
            pEndLevelBlockClearSystem.AutoInitialize(this.ScreenManager.GraphicsDevice, content);
            pEndLevelBlockClearSystem.Enabled = false;
            pEndLevelBlockClearSystem.Visible = false;
            pEndLevelBlockClearSystem.Emitter.PositionData.Position = Vector3.Zero;

            pLineSelectionSystem = new DPSF.ParticleSystems.LineSelectionSystem(ScreenManager.Game);
            pSystemManager.AddParticleSystem(pLineSelectionSystem);
            pLineSelectionSystem.AutoInitialize(this.ScreenManager.GraphicsDevice, content);
            pLineSelectionSystem.Visible = true;
            pLineSelectionSystem.Enabled = true;
            pLineSelectionSystem.Emitter.PositionData.Position = Vector3.Zero;

            pCursorSystem = new DPSF.ParticleSystems.CursorSystem(ScreenManager.Game);
            pSystemManager.AddParticleSystem(pCursorSystem);
            pCursorSystem.AutoInitialize(this.ScreenManager.GraphicsDevice, content);
            pCursorSystem.Visible = true;
            pCursorSystem.Enabled = true;
            pCursorSystem.Emitter.PositionData.Position = Vector3.Zero;

            // PreserveContents keeps the captured frame after the render target is switched away,
            // so Draw can read it twice when building the pause image.
            rTarg = new RenderTarget2D(this.ScreenManager.GraphicsDevice, 2048, 2048, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8, 0, RenderTargetUsage.PreserveContents);
            // A 256-by-256 target without depth that receives the downsampled, blurred frame.
            bloomTarg = new RenderTarget2D(this.ScreenManager.GraphicsDevice, 256, 256, false, SurfaceFormat.Color, DepthFormat.None);
            bloomatic = content.Load<Effect>("Effects/bloomatic");


            // A placeholder until the first pause capture points this field at bloomTarg.
            blurredPausePage = new Texture2D(this.ScreenManager.GraphicsDevice, 256, 256);

            trialOver = content.Load<Texture2D>("textures/backgrounds/trialover");

            gameFont = content.Load<SpriteFont>("SpriteFonts/gamefont");
            scoreFontLarge = content.Load<SpriteFont>("SpriteFonts/scorefontlarge");

            gameMiramonte26 = content.Load<SpriteFont>("SpriteFonts/gameMiramonte26");
            gameStentiga54 = content.Load<SpriteFont>("SpriteFonts/gameStentiga54");
            gameMiramonte34 = content.Load<SpriteFont>("SpriteFonts/gameMiramonte34");

            // Paths background0 to background15 fill the array in index order.
            for (int i = 0; i < 16; i++)
            {
                gameBackgrounds[i] = content.Load<Texture2D>("textures/game/backgrounds/background" + i);
            }

            Cursor = content.Load<Texture2D>("Textures/game/cursor");
            Point = content.Load<Texture2D>("Textures/game/point");
            Box = content.Load<Texture2D>("Textures/game/box");
            Hash = content.Load<Texture2D>("Textures/game/hash");
            PlayArea = content.Load<Texture2D>("Textures/game/playarea");
            PlayField = content.Load<Texture2D>("Textures/game/playfield");
            PlayFieldBorder = content.Load<Texture2D>("Textures/game/playfieldborder");
            PlayFieldAlarm = content.Load<Texture2D>("Textures/game/playfieldalarm");
            PlayFieldBorderAlarm = content.Load<Texture2D>("Textures/game/playfieldborderalarm");
            HUD = content.Load<Texture2D>("Textures/game/hud");
            combo = content.Load<Texture2D>("Textures/game/combo");
            excellent = content.Load<Texture2D>("Textures/game/excellent");
            spectacular = content.Load<Texture2D>("Textures/game/spectacular");
            kollectiv = content.Load<Texture2D>("Textures/game/kollectiv");
            levelComplete = content.Load<Texture2D>("Textures/game/levelcomplete");
            blocksremainingimage = content.Load<Texture2D>("Textures/game/blocksremaining");
            timeremainingimage = content.Load<Texture2D>("Textures/game/timeremaining");
            // The ready banner uses the tutorial-mode image.
            ready = content.Load<Texture2D>("Textures/game/tutorialmode");

            mainGameBackground = this.content.Load<Texture2D>("textures/game/backgrounds/maingamebackground");

            // Indices 0 to 5 match the range PlayBlockShatter draws from.
            blockShatter[0] = content.Load<SoundEffect>("audio/sfx/blockshatter");
            blockShatter[1] = content.Load<SoundEffect>("audio/sfx/glass1");
            blockShatter[2] = content.Load<SoundEffect>("audio/sfx/glass2");
            blockShatter[3] = content.Load<SoundEffect>("audio/sfx/glass3");
            blockShatter[4] = content.Load<SoundEffect>("audio/sfx/glass4");
            blockShatter[5] = content.Load<SoundEffect>("audio/sfx/glass5");

            gameTrack[0] = content.Load<SoundEffect>("audio/music/track1");
            gameTrack[1] = content.Load<SoundEffect>("audio/music/track2");
            gameTrack[2] = content.Load<SoundEffect>("audio/music/track3");
            gameTrack[3] = content.Load<SoundEffect>("audio/music/track4");
            gameTrack[4] = content.Load<SoundEffect>("audio/music/track5");

            levelCompleteSound = content.Load<SoundEffect>("audio/sfx/levelcomplete");
            gameOverSound = content.Load<SoundEffect>("audio/sfx/gameover");

            slideBlockSound = content.Load<SoundEffect>("audio/sfx/slide");
            beginSound = content.Load<SoundEffect>("audio/sfx/begin");

            // Indexed by combo size: 0 for 2 groups, 1 for 3, 2 for 4, 3 for 5 or more.
            comboSounds[0] = content.Load<SoundEffect>("audio/sfx/combo");
            comboSounds[1] = content.Load<SoundEffect>("audio/sfx/excellent");
            comboSounds[2] = content.Load<SoundEffect>("audio/sfx/spectacular");
            comboSounds[3] = content.Load<SoundEffect>("audio/sfx/kollectiv");

            alarmWarningSound = content.Load<SoundEffect>("audio/sfx/alarm");
            // One looped instance, so the alarm can be started, stopped, paused and resumed rather
            // than fired once; its volume is taken from the effects setting at load time.
            alarmWarningSoundInstance = alarmWarningSound.CreateInstance();
            alarmWarningSoundInstance.IsLooped = true;
            alarmWarningSoundInstance.Volume = ScreenManager.gameSettings.fxVolume;
            timerAlarmSound = content.Load<SoundEffect>("audio/sfx/timeralarm");

            // this will give everything time to load so no weird pausing will occur
            Thread.Sleep(200);

            // Lets the StateLoading branch of Update build the field.
            initialContentLoad = true;

            // once the load has finished, we use ResetElapsedTime to tell the game's
            // timing mechanism that we have just finished a very long frame, and that
            // it should not try to catch up.
            ScreenManager.Game.ResetElapsedTime();
        }

        /// <summary>
        /// Disposes the sound instances before the sounds they came from, then the render targets
        /// and the placeholder texture, then destroys the particle systems and unloads every asset
        /// the content manager loaded.
        /// </summary>
        public override void UnloadContent()
        {
            gameTrackInstance.Dispose();
            alarmWarningSoundInstance.Dispose();

            gameOverSound.Dispose();
            slideBlockSound.Dispose();
            beginSound.Dispose();
            alarmWarningSound.Dispose();
            timerAlarmSound.Dispose();
            levelCompleteSound.Dispose();

            for (int clr = 0; clr < 6; clr++)
                blockShatter[clr].Dispose();

            for (int clr = 0; clr < 5; clr++)
                gameTrack[clr].Dispose();

            for (int clr = 0; clr < 4; clr++)
                comboSounds[clr].Dispose();

            rTarg.Dispose();
            bloomTarg.Dispose();
            blurredPausePage.Dispose();

            pSystemManager.DestroyAllParticleSystems();
            content.Unload();
        }

        #endregion

        #region Update and Draw

        
        #region General

        /// <summary>
        /// Handles a random float between two given values.
        /// </summary>
        public static float RandomBetween(float min, float max)
        {
            // Uniform float in [min, max). Callers cast it to int to pick a value:
            // (int)RandomBetween(1, 8) gives a colour from 1 to 7, and (int)RandomBetween(0, 6f) a
            // shatter index from 0 to 5.
            return min + (float)rand.NextDouble() * (max - min);
        }

        private void GetConfigFile()
        {
            try
            {
                if (!configurationFileLoaded)
                {
                    StorageDevice device = ScreenManager.deviceManager.Device;
                    configurationFileLoaded = true;
                }
            }

            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes the settings through the storage device held by the screen manager; any exception
        /// is caught and dropped, so a storage failure leaves play running without a saved file.
        /// </summary>
        private void SaveConfigFile()
        {
            try
            {
                StorageDevice device = ScreenManager.deviceManager.Device;
                SaveConfigurationFile(device);
            }

            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Opens the Kollectiv360 storage container and reads Kollectiv360Config.ini as
        /// XML-serialised Gamesettings, copying only playedTutorialMode into the live settings.
        /// When the file does not exist it writes a default one through NewConfigurationFile.
        /// Exceptions are caught and dropped.
        /// </summary>
        private void LoadConfigurationFile(StorageDevice device)
        {
            try
            {
                StorageContainer container = device.OpenContainer("Kollectiv360");
                string filename = Path.Combine(container.Path, "Kollectiv360Config.ini");

                if (File.Exists(filename))
                {
                    FileStream gameSettingsFile = File.OpenRead(filename);
                    XmlSerializer fileSerializer = new XmlSerializer(typeof(Gamesettings));
                    Gamesettings loadedGameSettings = new Gamesettings();
                    // The deserialised object replaces the one created just above; the file is
                    // closed before the value is copied.
                    loadedGameSettings = (Gamesettings)fileSerializer.Deserialize(gameSettingsFile);
                    gameSettingsFile.Close();

                    ScreenManager.gameSettings.playedTutorialMode = loadedGameSettings.playedTutorialMode;
                }
                else
                {
                    container.Dispose();
                    NewConfigurationFile(device);
                }

                container.Dispose();
            }

            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// Writes a freshly constructed Gamesettings to the configuration file, creating the file
        /// or truncating an existing one first. Exceptions are caught and dropped.
        /// </summary>
        private void NewConfigurationFile(StorageDevice device)
        {
            try
            {
                StorageContainer container = device.OpenContainer("Kollectiv360");
                string filename = Path.Combine(container.Path, "Kollectiv360Config.ini");
                FileStream gameSettingsFile;

                if (!File.Exists(filename))
                {
                    gameSettingsFile = File.Open(filename, FileMode.Create);
                }
                else
                {
                    gameSettingsFile = File.Open(filename, FileMode.Truncate);
                }

                Gamesettings newGameSettings = new Gamesettings();
                XmlSerializer fileSerializer = new XmlSerializer(typeof(Gamesettings));

                fileSerializer.Serialize(gameSettingsFile, newGameSettings);
                gameSettingsFile.Close();

                container.Dispose();
            }

            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same write as NewConfigurationFile, but playedTutorialMode is copied from the live
        /// settings first; every other field is written with the values a new Gamesettings holds.
        /// </summary>
        private void SaveConfigurationFile(StorageDevice device)
        {
            try
            {
                StorageContainer container = device.OpenContainer("Kollectiv360");
                string filename = Path.Combine(container.Path, "Kollectiv360Config.ini");
                FileStream gameSettingsFile;

                // Truncate empties an existing file, so a shorter XML body leaves no trailing text
                // from the previous save.
                if (!File.Exists(filename))
                {
                    gameSettingsFile = File.Open(filename, FileMode.Create);
                }
                else
                {
                    gameSettingsFile = File.Open(filename, FileMode.Truncate);
                }

                Gamesettings newGameSettings = new Gamesettings();
                newGameSettings.playedTutorialMode = ScreenManager.gameSettings.playedTutorialMode;
                
                XmlSerializer fileSerializer = new XmlSerializer(typeof(Gamesettings));

                fileSerializer.Serialize(gameSettingsFile, newGameSettings);
                gameSettingsFile.Close();

                container.Dispose();
            }

            catch (Exception)
            {
            }
        }

        #endregion 

        #region Task 2 or 4
        
        /// <summary>
        /// Lays out the fixed task 2 board. With the 4-cell field the offset is 7, so the loop
        /// marks cells 7 to 10 empty and the sixteen fixed values then overwrite them all. Sliding
        /// row 8 left turns 2, 7, 1, 1 into 7, 1, 1, 2, joining the 1s at (8,8) and (9,8) with
        /// those at (8,9) and (8,10) into a group of four.
        /// </summary>
        private void SetUpGridForTaskTwo()
        {
            int bo = (GridSize - playFieldSize) / 2;

            for (int x = bo; x < GridSize - bo; x++)
            {
                for (int y = bo; y < GridSize - bo; y++)
                {
                    this.blockArray[x, y] = 100;
                }
            }

            // Values are blockArray[x, y]: each run of four sets one column x for rows 7 to 10.
            // Task 2 only lets the player slide row 8.
            this.blockArray[7, 7] = 6;
            this.blockArray[7, 8] = 2;
            this.blockArray[7, 9] = 5;
            this.blockArray[7, 10] = 7;

            this.blockArray[8, 7] = 3;
            this.blockArray[8, 8] = 7;
            this.blockArray[8, 9] = 1;
            this.blockArray[8, 10] = 1;

            this.blockArray[9, 7] = 6;
            this.blockArray[9, 8] = 1;
            this.blockArray[9, 9] = 5;
            this.blockArray[9, 10] = 3;

            this.blockArray[10, 7] = 4;
            this.blockArray[10, 8] = 1;
            this.blockArray[10, 9] = 2;
            this.blockArray[10, 10] = 4;
        }

        /// <summary>
        /// Lays out the fixed task 3 board, where only column 7 can slide. Sliding it down turns 4,
        /// 2, 1, 3 into 3, 4, 2, 1: the 4 at (7,8) joins the 4s at (8,8) and (9,8), and the 2 at
        /// (7,9) joins the 2s at (8,9) and (9,9), so two groups of three clear in one pass, which
        /// is the case task 3 waits for.
        /// </summary>
        private void SetUpGridForTaskThree()
        {
            int bo = (GridSize - playFieldSize) / 2;

            for (int x = bo; x < GridSize - bo; x++)
            {
                for (int y = bo; y < GridSize - bo; y++)
                {
                    this.blockArray[x, y] = 100;
                }
            }

            this.blockArray[7, 7] = 4;
            this.blockArray[7, 8] = 2;
            this.blockArray[7, 9] = 1;
            this.blockArray[7, 10] = 3;

            this.blockArray[8, 7] = 5;
            this.blockArray[8, 8] = 4;
            this.blockArray[8, 9] = 2;
            this.blockArray[8, 10] = 6;

            this.blockArray[9, 7] = 7;
            this.blockArray[9, 8] = 4;
            this.blockArray[9, 9] = 2;
            this.blockArray[9, 10] = 5;

            this.blockArray[10, 7] = 3;
            this.blockArray[10, 8] = 7;
            this.blockArray[10, 9] = 6;
            this.blockArray[10, 10] = 1;
        }

        /// <summary>
        /// Builds the 10-cell board for tasks 4 and 5: zero the grid, colour cells 4 to 13 at
        /// random, remove ready-made groups silently with a refill and a second pass, then set four
        /// fixed cells.
        /// </summary>
        private void SetUpGridForTaskFour()
        {
            for (int x = 0; x < GridSize; x++)
            {
                for (int y = 0; y < GridSize; y++)
                {
                    this.blockArray[x, y] = 0;
                }
            }

            this.playFieldSize = 10;

            int bo = (GridSize - playFieldSize) / 2;

            for (int x = bo; x < GridSize - bo; x++)
            {
                for (int y = bo; y < GridSize - bo; y++)
                {
                    // With a field of 10 the threshold is 18 - 20 = -2, and Next(100) returns 0 or
                    // more, so every cell gets a colour here.
                    if (NextRand.Next(100) > GridSize - (playFieldSize * 2))
                    {
                        this.blockArray[x, y] = NextRand.Next(7) + 1;
                    }
                    else
                    {
                        this.blockArray[x, y] = 100;
                    }
                }
            }

            // The first silent pass turns groups already formed into empty cells; the refill
            // colours them and the second pass clears groups the refill created, which can leave
            // empty cells.
            this.TestBlocks(true);

            for (int x = bo; x < GridSize - bo; x++)
            {
                for (int y = bo; y < GridSize - bo; y++)
                {
                    if (this.blockArray[x, y] == 100)
                    {
                        this.blockArray[x, y] = NextRand.Next(7) + 1;
                    }
                }
            }

            this.TestBlocks(true);

            // An empty cell at the right end of row 4. Once task 4 grows the field to 12, one
            // rightward slide of row 4 moves this 100 into column 14 and wraps column 14's 100
            // into column 3, leaving both ring cells of that row empty.
            this.blockArray[13, 4] = 100;

            // Fixed colours at and beside the corner cell (4,4), next to where the task 4 block
            // settles at (3,4).
            this.blockArray[4, 4] = 1;
            this.blockArray[4, 5] = 3;
            this.blockArray[5, 4] = 2;
        }

        /// <summary>
        /// Adds the single moving block for task 4: colour 5, horizontal velocity 0.75, starting at
        /// column 0 of row 4 and moving right. It crosses the outside cells until the cell ahead is
        /// the coloured (4,4), settles at (3,4), and grows the field from 10 to 12, the size task 4
        /// waits for.
        /// </summary>
        private void TaskFourAddBlock()
        {
            int clr = 5;
            float v = 0.75f;

            int row = 4;

            this._blocklist.Add(new Block(new Vector2(this.playFieldPosition.X, this.playFieldPosition.Y + 32 * row), v, 0f, clr));
        }

        #endregion 

        #region Playfield Methods
        /// <summary>
        /// Builds a random board for the current playFieldSize: zero everything, colour most field
        /// cells, remove ready-made groups silently, colour the holes, and remove any new groups
        /// silently.
        /// </summary>
        private void InitializePlayField()
        {
            for (int x = 0; x < GridSize; x++)
            {
                for (int y = 0; y < GridSize; y++)
                {
                    this.blockArray[x, y] = 0;
                }
            }

            int bo = (GridSize - playFieldSize) / 2;

            for (int x = bo; x < GridSize - bo; x++)
            {
                for (int y = bo; y < GridSize - bo; y++)
                {
                    // The threshold falls as the field grows: size 4 gives 18 - 8 = 10, so 89 of
                    // the 100 possible draws colour the cell and the rest leave it empty (100).
                    if (NextRand.Next(100) > GridSize - (playFieldSize * 2))
                    {
                        this.blockArray[x, y] = NextRand.Next(7) + 1;
                    }
                    else
                    {
                        this.blockArray[x, y] = 100;
                    }
                }
            }

            this.TestBlocks(true);

            for (int x = bo; x < GridSize - bo; x++)
            {
                for (int y = bo; y < GridSize - bo; y++)
                {
                    if (this.blockArray[x, y] == 100)
                    {
                        this.blockArray[x, y] = NextRand.Next(7) + 1;
                    }
                }
            }

            // Cells cleared by this last pass stay at 100, so the starting field holds no group
            // large enough to clear but may have gaps.
            this.TestBlocks(true);
        }

        /// <summary>
        /// Copies blockArray into the static Colors snapshot that FindMatches and Search read. Only
        /// indices 0 to 17 are copied.
        /// </summary>
        private void InitializeTestGrid()
        {
            for (int i = 0; i < GridSize; i++)
            {
                for (int j = 0; j < GridSize; j++)
                {
                    Colors[i, j] = this.blockArray[i, j];
                }
            }
        }

        /// <summary>
        /// One match pass: snapshot the board, find groups, mark them, then remove them. With
        /// silently set, groups only become empty cells; otherwise RemoveMatches also scores, emits
        /// particles, plays sounds and updates the combo and task flags. Every slide and every
        /// Tutorial frame run the loud version.
        /// </summary>
        private void TestBlocks(bool silently)
        {
            this.InitializeTestGrid();
            FindMatches();
            SetMatches();

            if (silently)
                this.RemoveMatchesSilently();
            else
                this.RemoveMatches();
        }

        /// <summary>
        /// Scans the board for special codes 10 to 13 and fires each one found; Update runs it
        /// every Tutorial frame after the match pass. Code 14 also passes the range test but has no
        /// branch, so it stays on the board, and the slide methods refuse any line that holds it.
        /// </summary>
        private void CheckForNewlyDroppedBombs()
        {
            for (int x = 0; x < GridSize; x++)
            {
                for (int y = 0; y < GridSize; y++)
                {
                    if (this.blockArray[x, y] >= 10 && this.blockArray[x, y] <= 14)
                    {
                        // Code 10: empties every occupied cell in the 3-by-3 square around it,
                        // itself included, with an explosion burst on each.
                        if (this.blockArray[x, y] == 10)
                        {
                            this.ScreenManager.PlayExplosion();

                            for (int xT = x - 1; xT < x + 2; xT++)
                            {
                                for (int yT = y - 1; yT < y + 2; yT++)
                                {
                                    // Limits the square to indices 0 to 18, the bounds of the
                                    // 19-by-19 blockArray.
                                    if (xT >= 0 && xT <= GridSize && yT >= 0 && yT <= GridSize)
                                    {
                                        if (this.blockArray[xT, yT] != 0 && this.blockArray[xT, yT] != 100)
                                        {
                                            this.pBlockExplosionSystem.Emitter.PositionData.Position = new Vector3(this.playFieldPosition.X + xT * 32 + 16, this.playFieldPosition.Y + yT * 32 + 16, 0);
                                            this.pBlockExplosionSystem.AddParticles(15);
                                            this.blockArray[xT, yT] = 100;
                                        }
                                    }
                                }
                            }
                        }
                        else if (this.blockArray[x, y] == 11)
                        {
                            // Code 11: empties its own cell, picks one colour from 1 to 7 and
                            // clears every cell of that colour across the grid, tinting the bursts
                            // for that colour.
                            this.PlayBlockShatter();
                            this.blockArray[x, y] = 100;

                            int clr = (int)RandomBetween(1, 8);

                            this.pBlockClearSystem.InitialProperties.StartColorMin = new Color(255, 255, 255);
                            this.pBlockClearSystem.InitialProperties.StartColorMax = new Color(255, 255, 255);
                            
                            switch (clr)
                            {
                                case 1:
                                    this.pBlockClearSystem.InitialProperties.EndColorMin = new Color(92, 28, 28);
                                    this.pBlockClearSystem.InitialProperties.EndColorMax = new Color(255, 0, 0);
                                    break;
                                case 2:
                                    this.pBlockClearSystem.InitialProperties.EndColorMin = new Color(156, 125, 75);
                                    this.pBlockClearSystem.InitialProperties.EndColorMax = new Color(245, 255, 0);
                                    break;
                                case 3:
                                    this.pBlockClearSystem.InitialProperties.EndColorMin = new Color(27, 98, 27);
                                    this.pBlockClearSystem.InitialProperties.EndColorMax = new Color(0, 192, 0);
                                    break;
                                case 4:
                                    this.pBlockClearSystem.InitialProperties.EndColorMin = new Color(2, 54, 114);
                                    this.pBlockClearSystem.InitialProperties.EndColorMax = new Color(0, 0, 192);
                                    break;
                                case 5:
                                    this.pBlockClearSystem.InitialProperties.EndColorMin = new Color(181, 63, 0);
                                    this.pBlockClearSystem.InitialProperties.EndColorMax = new Color(255, 105, 5);
                                    break;
                                case 6:
                                    this.pBlockClearSystem.InitialProperties.EndColorMin = new Color(159, 88, 140);
                                    this.pBlockClearSystem.InitialProperties.EndColorMax = new Color(218, 94, 171);
                                    break;
                                case 7:
                                    this.pBlockClearSystem.InitialProperties.EndColorMin = new Color(100, 104, 105);
                                    this.pBlockClearSystem.InitialProperties.EndColorMax = new Color(140, 140, 140);
                                    break;
                            }

                            Vector3 _bmPos = Vector3.Zero;

                            for (int xT = 0; xT < GridSize; xT++)
                            {
                                for (int yT = 0; yT < GridSize; yT++)
                                {
                                    _bmPos = new Vector3(this.playFieldPosition.X + xT * 32 + 16, this.playFieldPosition.Y + yT * 32 + 16, 0);

                                    if (this.blockArray[xT, yT] == clr)
                                    {
                                        this.pBlockClearSystem.Emitter.PositionData.Position = _bmPos;
                                        this.pBlockClearSystem.AddParticles(35);
                                        this.blockArray[xT, yT] = 100;
                                    }
                                }
                            }
                        }
                        else if (this.blockArray[x, y] == 12)
                        {
                            // Code 12: grows the field by two rings (4 cells), puts smoke over the
                            // 3-by-3 square, refills empty neighbours in one of three patterns,
                            // then tries to shrink the field again.
                            this.ScreenManager.PlayClusterExplosion();

                            // Each call adds 2, so 6 becomes 10. A call that reaches 16 or more
                            // switches to StateGameOver and returns without filling a ring.
                            this.IncreasePlayFieldSize();
                            this.IncreasePlayFieldSize();

                            // Casting RandomBetween(0, 3) gives 0, 1 or 2: 0 refills the four side
                            // neighbours, 1 the four diagonals, 2 all eight. Each pattern also
                            // recolours the bomb cell, and none applies to a bomb on the grid's
                            // outer rim.
                            int dir = (int)RandomBetween(0, 3);
                            Vector3 smokePos = Vector3.Zero;

                            for (int xT = x - 1; xT < x + 2; xT++)
                            {
                                for (int yT = y - 1; yT < y + 2; yT++)
                                {
                                    smokePos = new Vector3(this.playFieldPosition.X + xT * 32 + 16, this.playFieldPosition.Y + yT * 32 + 16, 0);

                                    this.pSmokeSystem.Emitter.PositionData.Position = smokePos;
                                    this.pSmokeSystem.AddParticles(45);
                                }
                            }

                            if (dir == 0 && x > 0 && x < GridSize - 1 && y > 0 && y < GridSize - 1)
                            {
                                this.blockArray[x, y] = (int)RandomBetween(1, 8);

                                if (this.blockArray[x, y - 1] == 100)
                                {
                                    this.blockArray[x, y - 1] = (int)RandomBetween(1, 8);
                                }

                                if (this.blockArray[x, y + 1] == 100)
                                {
                                    this.blockArray[x, y + 1] = (int)RandomBetween(1, 8);
                                }

                                if (this.blockArray[x - 1, y] == 100)
                                {
                                    this.blockArray[x - 1, y] = (int)RandomBetween(1, 8);
                                }

                                if (this.blockArray[x + 1, y] == 100)
                                {
                                    this.blockArray[x + 1, y] = (int)RandomBetween(1, 8);
                                }
                            }

                            if (dir == 1 && x > 0 && x < GridSize - 1 && y > 0 && y < GridSize - 1)
                            {
                                this.blockArray[x, y] = (int)RandomBetween(1, 8);

                                if (this.blockArray[x - 1, y - 1] == 100)
                                {
                                    this.blockArray[x - 1, y - 1] = (int)RandomBetween(1, 8);
                                }

                                if (this.blockArray[x + 1, y - 1] == 100)
                                {
                                    this.blockArray[x + 1, y - 1] = (int)RandomBetween(1, 8);
                                }

                                if (this.blockArray[x - 1, y + 1] == 100)
                                {
                                    this.blockArray[x - 1, y + 1] = (int)RandomBetween(1, 8);
                                }

                                if (this.blockArray[x + 1, y + 1] == 100)
                                {
                                    this.blockArray[x + 1, y + 1] = (int)RandomBetween(1, 8);
                                }
                            }

                            if (dir == 2 && x > 0 && x < GridSize - 1 && y > 0 && y < GridSize - 1)
                            {
                                this.blockArray[x, y] = (int)RandomBetween(1, 8);

                                if (this.blockArray[x, y - 1] == 100)
                                {
                                    this.blockArray[x, y - 1] = (int)RandomBetween(1, 8);
                                }

                                if (this.blockArray[x, y + 1] == 100)
                                {
                                    this.blockArray[x, y + 1] = (int)RandomBetween(1, 8);
                                }

                                if (this.blockArray[x - 1, y] == 100)
                                {
                                    this.blockArray[x - 1, y] = (int)RandomBetween(1, 8);
                                }

                                if (this.blockArray[x + 1, y] == 100)
                                {
                                    this.blockArray[x + 1, y] = (int)RandomBetween(1, 8);
                                }

                                if (this.blockArray[x - 1, y - 1] == 100)
                                {
                                    this.blockArray[x - 1, y - 1] = (int)RandomBetween(1, 8);
                                }

                                if (this.blockArray[x + 1, y - 1] == 100)
                                {
                                    this.blockArray[x + 1, y - 1] = (int)RandomBetween(1, 8);
                                }

                                if (this.blockArray[x - 1, y + 1] == 100)
                                {
                                    this.blockArray[x - 1, y + 1] = (int)RandomBetween(1, 8);
                                }

                                if (this.blockArray[x + 1, y + 1] == 100)
                                {
                                    this.blockArray[x + 1, y + 1] = (int)RandomBetween(1, 8);
                                }
                            }


                            // Removes a ring again when the outer ring ended up empty; at most one
                            // ring of 2 cells goes per call.
                            this.DecreasePlayFieldSize();
                        }
                        else if (this.blockArray[x, y] == 13)
                        {
                            // Code 13: (int)RandomBetween(1, 100) gives 1 to 99; values 1 to 69
                            // recolour only the most common colour, values 70 to 99 recolour every
                            // coloured block.
                            int rndRand = (int)RandomBetween(1, 100);

                            if (rndRand < 70)
                            {
                                this.blockArray[x, y] = 100;
                                this.ChangeOnlyACertainColor();
                                this.ScreenManager.PlayShimmer();
                            }
                            else
                            {
                                this.blockArray[x, y] = 100;
                                this.ChangeAllBlockColors();
                                this.ScreenManager.PlayShimmer();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the colour with the most cells and rerolls each of its cells to a random colour
        /// from 1 to 7, which may give the same colour back. Ties go to the lower colour number,
        /// because only a strictly larger count replaces the current pick.
        /// </summary>
        private void ChangeOnlyACertainColor()
        {
            int[] colorCount = new int[7];

            for (int x = 0; x < GridSize; x++)
            {
                for (int y = 0; y < GridSize; y++)
                {
                    // Counts every cell with a non-zero code below 9 into colorCount[code - 1].
                    if (this.blockArray[x, y] != 0 && this.blockArray[x, y] < 9)
                    {
                        int clr = this.blockArray[x, y];
                        colorCount[clr - 1]++;
                    }
                }
            }

            int maxCount = 0;
            int clrToKeep = 0;

            for (int clr = 0; clr < 7; clr++)
            {
                if (colorCount[clr] > maxCount)
                {
                    maxCount = colorCount[clr];
                    clrToKeep = clr + 1;
                }
            }

            // no coloured block in the play field: nothing to change
            if (clrToKeep == 0)
                return;

            // The bursts are placed before the colours change, since both loops find the cells by
            // the old colour.
            for (int x = 0; x < GridSize; x++)
            {
                for (int y = 0; y < GridSize; y++)
                {
                    if (this.blockArray[x, y] == clrToKeep)
                    {
                        this.pBlockTransformSystem.Emitter.PositionData.Position = new Vector3(this.playFieldPosition.X + x * 32 + 16, this.playFieldPosition.Y + y * 32 + 16, 0);
                        this.pBlockTransformSystem.AddParticles(30);
                    }
                }
            }

            for (int x = 0; x < GridSize; x++)
            {
                for (int y = 0; y < GridSize; y++)
                {
                    if (this.blockArray[x, y] == clrToKeep)
                    {
                        this.blockArray[x, y] = (int)RandomBetween(1, 8);
                    }
                }
            }
        }

        /// <summary>
        /// Rerolls every coloured block (codes 1 to 7) to a random colour. The burst loop covers
        /// every non-zero cell, empty field cells and special blocks included, while the reroll
        /// leaves empty and special cells unchanged.
        /// </summary>
        private void ChangeAllBlockColors()
        {
            for (int x = 0; x < GridSize; x++)
            {
                for (int y = 0; y < GridSize; y++)
                {
                    if (this.blockArray[x, y] != 0)
                    {
                        this.pBlockTransformSystem.Emitter.PositionData.Position = new Vector3(this.playFieldPosition.X + x * 32 + 16, this.playFieldPosition.Y + y * 32 + 16, 0);
                        this.pBlockTransformSystem.AddParticles(30);
                    }
                }
            }

            for (int x = 0; x < GridSize; x++)
            {
                for (int y = 0; y < GridSize; y++)
                {
                    if (this.blockArray[x, y] > 0 && this.blockArray[x, y] < 8)
                    {
                        this.blockArray[x, y] = (int)RandomBetween(1, 8);
                    }
                }
            }
        }

        /// <summary>
        /// Marks every cell of every group in Matches as true in Match; ClearVisitedMatch resets
        /// those marks at the start of each FindMatches.
        /// </summary>
        private static void SetMatches()
        {
            foreach (List<Point> mtch in Matches)
            {
                foreach (Point Pt in mtch)
                {
                    Match[Pt.X, Pt.Y] = true;
                }
            }
        }

        /// <summary>
        /// Fills the list matches with sets of matching blocks
        /// (for different colors and different areas of the same color)
        /// </summary>        
        private static void FindMatches()
        {
            ClearVisitedMatch(); //Marks all grid locations as not visited

            Matches.Clear(); // clears old group matches, they will be added here again

            for (int i = 0; i < GridSize; i++)
            {
                for (int j = 0; j < GridSize; j++)
                {
                    //local scope for grouping a matching set of blocks
                    if (!Visited[i, j]) //looking for unvisited blocks
                    {
                        Visited[i, j] = true;  //mark as visited, so we know that we have been here

                        List<Point> match = new List<Point>();
                        // Any code from 1 to 99 can group, so touching special blocks of the same
                        // code group as well. A group is kept only with more than 1 +
                        // gameDifficulty cells: a difficulty of 1 needs three or more.
                        if (Colors[i, j] > 0 && Colors[i, j] < 100)
                        {
                            Search(i, j, Colors[i, j], match);
                            if (match.Count > 1 + ScreenManager.gameSettings.gameDifficulty)
                            {
                                Matches.Add(match);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// searches for blocks of the same color (and adds them to a new set)
        /// causes a row or column or block of the same type to be marked for deletion
        /// 
        /// </summary>
        /// <param name="color"></param>
        /// <param name="matchingSet"></param>
        private static void Search(int x, int y, int color, List<Point> matchingSet)
        {
            if (Colors[x, y] == color)
            {
                matchingSet.Add(new Point(x, y));
                Visited[x, y] = true;

                if (x < GridSize - 1 && !Visited[x + 1, y])
                {
                    Search(x + 1, y, color, matchingSet);
                }

                if (y < GridSize - 1 && !Visited[x, y + 1])
                {
                    Search(x, y + 1, color, matchingSet);
                }

                if (x > 0 && !Visited[x - 1, y])
                {
                    Search(x - 1, y, color, matchingSet);
                }

                if (y > 0 && !Visited[x, y - 1])
                {
                    Search(x, y - 1, color, matchingSet);
                }

                //this is the recursive function that allows the search algorithm to search
                //in all directions
            }
        }

        /// <summary>
        /// Marks all slots on the board as not visited/matched
        /// </summary>
        private static void ClearVisitedMatch()
        {
            for (int i = 0; i < GridSize; i++)
            {
                for (int j = 0; j < GridSize; j++)
                {
                    Visited[i, j] = false;
                    Match[i, j] = false;
                }
            }
        }

        /// <summary>
        /// Clears every group found by the last FindMatches with score, particles and sound, and
        /// keeps the group count in comboShatter for the combo label and the task 3 check.
        /// </summary>
        private void RemoveMatches()
        {
            this.comboShatter = 0;

            Vector3 bmPos = Vector3.Zero;

            foreach (List<Point> mtch in Matches)
            {
                // Per group: one fewer remaining, one more in this pass's combo, and one more in
                // the running total that the mode 1 score uses.
                this._blocks--;
                this.comboShatter++;

                this._totalMatches++;

                foreach (Point Pt in mtch)
                {
                    // Per-cell score: in mode 0, 5 times the level, so a group of 3 on level 1 is
                    // worth 15. In other modes, 5 times the running group total, capped at 250
                    // from the 51st group on.
                    if (ScreenManager.gameSettings.gameMode == 0)
                    {
                        this.AddScore((5 * _level));
                    }
                    else
                    {
                        if (_totalMatches * 5 > 250)
                        {
                            this.AddScore(250);
                        }
                        else
                        {
                            this.AddScore((5 * _totalMatches));
                        }
                    }

                    bmPos = new Vector3(this.playFieldPosition.X + Pt.X * 32 + 16, this.playFieldPosition.Y + Pt.Y * 32 + 16, 0);

                    this.pBlockClearSystem.InitialProperties.StartColorMin = new Color(255, 255, 255);
                    this.pBlockClearSystem.InitialProperties.StartColorMax = new Color(255, 255, 255);

                    // Picks the burst's end tint from the cell's colour before the cell is emptied
                    // below; a special code keeps the tint set for the previous burst.
                    switch (blockArray[Pt.X, Pt.Y])
                    {
                        case 1:
                            this.pBlockClearSystem.InitialProperties.EndColorMin = new Color(92, 28, 28);
                            this.pBlockClearSystem.InitialProperties.EndColorMax = new Color(255, 0, 0);
                            break;
                        case 2:
                            this.pBlockClearSystem.InitialProperties.EndColorMin = new Color(156, 125, 75);
                            this.pBlockClearSystem.InitialProperties.EndColorMax = new Color(245, 255, 0);
                            break;
                        case 3:
                            this.pBlockClearSystem.InitialProperties.EndColorMin = new Color(27, 98, 27);
                            this.pBlockClearSystem.InitialProperties.EndColorMax = new Color(0, 192, 0);
                            break;
                        case 4:
                            this.pBlockClearSystem.InitialProperties.EndColorMin = new Color(2, 54, 114);
                            this.pBlockClearSystem.InitialProperties.EndColorMax = new Color(0, 0, 192);
                            break;
                        case 5:
                            this.pBlockClearSystem.InitialProperties.EndColorMin = new Color(181, 63, 0);
                            this.pBlockClearSystem.InitialProperties.EndColorMax = new Color(255, 105, 5);
                            break;
                        case 6:
                            this.pBlockClearSystem.InitialProperties.EndColorMin = new Color(159, 88, 140);
                            this.pBlockClearSystem.InitialProperties.EndColorMax = new Color(218, 94, 171);
                            break;
                        case 7:
                            this.pBlockClearSystem.InitialProperties.EndColorMin = new Color(100, 104, 105);
                            this.pBlockClearSystem.InitialProperties.EndColorMax = new Color(140, 140, 140);
                            break;
                    }

                    this.pBlockClearSystem.Emitter.PositionData.Position = bmPos;
                    this.pBlockClearSystem.AddParticles(35);

                    blockArray[Pt.X, Pt.Y] = 100;

                    // Tutorial checks: any cleared cell completes task 2, while task 3 needs a
                    // cell from the second or later group of one pass, so two groups must clear
                    // together.
                    if (currentState == GameState.Tutorial &&
                        this.currentTask == 2 && 
                        !this.task2BlocksCleared)
                    {
                        this.task2BlocksCleared = true;
                    }

                    if (currentState == GameState.Tutorial &&
                         this.currentTask == 3 && 
                         !this.task3BlocksCleared &&
                         this.comboShatter > 1)
                    {
                        this.task3BlocksCleared = true;
                    }
                }
                this.PlayBlockShatter();

                // Time added per group grows with the combo: the first group adds 5, the second
                // 10, so two groups in one pass add 15. The cap is 100 seconds in mode 0 and 180
                // in mode 1.
                this._timer += (5 * this.comboShatter);

                if (ScreenManager.gameSettings.gameMode == 0)
                {
                    if (this._timer > 100)
                    {
                        this._timer = 100;
                    }
                }
                else if (ScreenManager.gameSettings.gameMode == 1)
                {
                    if (this._timer > 180)
                    {
                        this._timer = 180;
                    }
                }
            }

            // Starts a combo label only when none is showing; the label logic in Update acts on
            // counts of 2 or more.
            if (comboLabel == 0)
            {
                comboLabel = comboShatter;
            }
        }

        /// <summary>
        /// Wipes the active square back to 0, the outside code, bursting every coloured cell, with
        /// a single shatter sound for the whole wipe. Because cells become 0 rather than 100, a
        /// later board setup must mark the field empty again, which SetUpGridForTaskTwo and
        /// SetUpGridForTaskThree do.
        /// </summary>
        private void ClearGrid()
        {
            Vector3 bmPos = Vector3.Zero;

            int bo = (GridSize - this.playFieldSize) / 2;

            for (int x = bo; x < GridSize - bo; x++)
            {
                for (int y = bo; y < GridSize - bo; y++)
                {
                    bmPos = new Vector3(this.playFieldPosition.X + x * 32 + 16, this.playFieldPosition.Y + y * 32 + 16, 0);

                    this.pBlockClearSystem.InitialProperties.StartColorMin = new Color(255, 255, 255);
                    this.pBlockClearSystem.InitialProperties.StartColorMax = new Color(255, 255, 255);

                    switch (blockArray[x, y])
                    {
                        case 1:
                            this.pBlockClearSystem.InitialProperties.EndColorMin = new Color(92, 28, 28);
                            this.pBlockClearSystem.InitialProperties.EndColorMax = new Color(255, 0, 0);
                            break;
                        case 2:
                            this.pBlockClearSystem.InitialProperties.EndColorMin = new Color(156, 125, 75);
                            this.pBlockClearSystem.InitialProperties.EndColorMax = new Color(245, 255, 0);
                            break;
                        case 3:
                            this.pBlockClearSystem.InitialProperties.EndColorMin = new Color(27, 98, 27);
                            this.pBlockClearSystem.InitialProperties.EndColorMax = new Color(0, 192, 0);
                            break;
                        case 4:
                            this.pBlockClearSystem.InitialProperties.EndColorMin = new Color(2, 54, 114);
                            this.pBlockClearSystem.InitialProperties.EndColorMax = new Color(0, 0, 192);
                            break;
                        case 5:
                            this.pBlockClearSystem.InitialProperties.EndColorMin = new Color(181, 63, 0);
                            this.pBlockClearSystem.InitialProperties.EndColorMax = new Color(255, 105, 5);
                            break;
                        case 6:
                            this.pBlockClearSystem.InitialProperties.EndColorMin = new Color(159, 88, 140);
                            this.pBlockClearSystem.InitialProperties.EndColorMax = new Color(218, 94, 171);
                            break;
                        case 7:
                            this.pBlockClearSystem.InitialProperties.EndColorMin = new Color(100, 104, 105);
                            this.pBlockClearSystem.InitialProperties.EndColorMax = new Color(140, 140, 140);
                            break;
                    }

                    if (this.blockArray[x, y] > 0 && this.blockArray[x, y] < 8)
                    {
                        this.pBlockClearSystem.Emitter.PositionData.Position = bmPos;
                        this.pBlockClearSystem.AddParticles(35);
                    }

                    this.blockArray[x, y] = 0;
                }
            }
            this.PlayBlockShatter();
        }

        /// <summary>
        /// Removes blocks marked for removal
        /// </summary>
        private void RemoveMatchesSilently()
        {
            foreach (List<Point> mtch in Matches)
            {
                
                foreach (Point Pt in mtch)
                {
                    // No score, particles or combo change: used while building boards, where
                    // ready-made groups should just vanish.
                    blockArray[Pt.X, Pt.Y] = 100;
                }
            }
        }



        #endregion

       


        #region Update and Draw Related
        /// <summary>
        /// Add to score
        /// </summary>      
        private void AddScore(int scr)
        {
            this._score += scr;
        }

        /// <summary>
        /// Go the the next level
        /// </summary>
        private void NextLevel()
        {
            if (ScreenManager.gameSettings.gameMode == 0)
            {
                // Mode 0 timer grows with the level and is capped at 99: level 1 gets 63 seconds,
                // level 13 and later 99.
                this._timer = MathHelper.Clamp(60 + (3 * this._level), 0, 99);
            }

            if (ScreenManager.gameSettings.gameMode == 1)
            {
                this._timer = 180;
            }

            this._totalMatches = 0;
            // Groups to clear this level: level 1 gives 3, level 5 gives 11.
            this._blocks = 1 + this._level * 2;
            this._blocklist.Clear();

            // Drops any combo label and the level-complete sweep state left from the previous
            // level.
            this.labelPlaying = false;
            this.comboLabel = 0;
            this.comboShatter = 0;
            this.comboAlpha = 255;
            this.comboRotation = 0f;
            this.comboScale = 0.05f;

            this._popBlockX = 0;
            this._popBlockY = 0;
            this._popDelay = false;
            this._popBlocksDone = false;
            this._popBlocks = false;

            // Field size by level: 4 up to level 3, 6 for levels 4 to 7, and 4 again from level 8.
            if (this._level <= 3)
            {
                this.playFieldSize = 4;
            }
            else if (this._level <= 7 && this._level >= 4)
            {
                this.playFieldSize = 6;
            }
            else if (this._level >= 8)
            {
                this.playFieldSize = 4;
            }

            this.InitializePlayField();



            // A new track starts only after the previous one has faded out, because FadeOutTrack
            // is what clears gameTrackPlaying; the old instance is disposed first.
            if (!this.gameTrackPlaying)
            {
                if (this.gameTrackInstance != null)
                {
                    this.gameTrackInstance.Dispose();
                }

                this.PlayGameTrack();
                this.gameTrackPlaying = true;
            }
        }

        /// <summary>
        /// adds a new, moving block to the screen
        /// </summary>
        private void AddNewBlock()
        {
            int blockType = (int)this.ScreenManager.RandomBetween(0, 100);
            // Special-block threshold: 105 minus the level, kept within 85 to 100, so it is 100 up
            // to level 5 and falls to 85 by level 20; a draw at or above it makes a special block.
            int specialBlockThreshold = (105 - this._level);

            specialBlockThreshold = MathHelper.Clamp(specialBlockThreshold, 85, 100);

            bool specialBlock = false;
            if (blockType >= specialBlockThreshold)
            {
                specialBlock = true;
            }

            int indexDir = NextRand.Next(4);
            int clr = NextRand.Next(7) + 1;
            float v = 0f;


            if (ScreenManager.gameSettings.gameMode == 0)
            {
                // Mode 0 speed: level / 3 is integer division, so levels 1 and 2 give 0, raised to
                // 0.65; level 6 gives 1.0; level 15 gives 2.5, lowered to 2.35.
                v = 0.5f * (this._level / 3);

                if (v < 0.65f)
                {
                    v = 0.65f;
                }

                if (v > 2.35)
                {
                    v = 2.35f;
                }
            }
            else
            {
                // Other modes: _totalMatches / GridSize is also integer division, so the speed is
                // 0.65 below 18 groups, 1.0 from 18, 2.0 from 36, and 2.25 from 54.
                v = this._totalMatches / GridSize;

                if (v < 0.65f)
                {
                    v = 0.65f;
                }

                if (v > 2.25)
                {
                    v = 2.25f;
                }
            }

            // Random column (ts) and row (tx) inside the active square.
            int ts = this.random.Next(playFieldSize) + (GridSize - playFieldSize) / 2;
            int tx = this.random.Next(playFieldSize) + (GridSize - playFieldSize) / 2;

            // At most six moving blocks at once; the draws are discarded when the list is full.
            if (this._blocklist.Count < 6)
            {
                // Direction 0 enters at the left edge moving right along row tx, 1 at the top
                // moving down column ts, 2 at the right edge moving left, 3 at the bottom moving
                // up; the negative velocities give the leftward and upward moves.
                switch (indexDir)
                {
                    case 0:
                        if (!specialBlock)
                            this._blocklist.Add(new Block(new Vector2(this.playFieldPosition.X, this.playFieldPosition.Y + 32 * tx), v, 0f, clr));
                        else
                            this._blocklist.Add(new Block(new Vector2(this.playFieldPosition.X, this.playFieldPosition.Y + 32 * tx), v, 0f, true));
                        break;
                    case 1:
                        if (!specialBlock)
                            this._blocklist.Add(new Block(new Vector2(this.playFieldPosition.X + 32 * ts, this.playFieldPosition.Y), 0f, v, clr));
                        else
                            this._blocklist.Add(new Block(new Vector2(this.playFieldPosition.X + 32 * ts, this.playFieldPosition.Y), 0f, v, true));
                        break;
                    case 2:
                        if (!specialBlock)
                            this._blocklist.Add(new Block(new Vector2(this.playFieldPosition.X + (32 * (GridSize - 1)), this.playFieldPosition.Y + 32 * tx), -v, 0f, clr));
                        else
                            this._blocklist.Add(new Block(new Vector2(this.playFieldPosition.X + (32 * (GridSize - 1)), this.playFieldPosition.Y + 32 * tx), -v, 0f, true));
                        break;
                    case 3:
                        if (!specialBlock)
                            this._blocklist.Add(new Block(new Vector2(this.playFieldPosition.X + 32 * ts, this.playFieldPosition.Y + (32 * (GridSize - 1))), 0f, -v, clr));
                        else
                            this._blocklist.Add(new Block(new Vector2(this.playFieldPosition.X + 32 * ts, this.playFieldPosition.Y + (32 * (GridSize - 1))), 0f, -v, true));
                        break;
                }
            }
        }

        /// <summary>
        /// Shrinks the field by one ring when every cell of its outer ring is empty (100), then
        /// moves stray moving blocks inward and kills those past fixed pixel limits.
        /// </summary>
        private void DecreasePlayFieldSize()
        {
            int LX = (GridSize - playFieldSize) / 2;
            int RX = LX + playFieldSize - 1;
            int TY = (GridSize - playFieldSize) / 2;
            int BY = TY + playFieldSize - 1;

            int cellT;
            int cellB;

            bool testshrink = true;

            // Any ring cell that is not 100, such as a block that landed there or a special block,
            // prevents the shrink.
            for (int xT = LX; xT <= RX; xT++)
            {
                cellT = this.blockArray[xT, TY];
                cellB = this.blockArray[xT, BY];

                if (cellT != 100 || cellB != 100)
                {
                    testshrink = false;
                }
            }

            for (int yT = TY; yT <= BY; yT++)
            {
                cellT = this.blockArray[LX, yT];
                cellB = this.blockArray[RX, yT];

                if (cellT != 100 || cellB != 100)
                {
                    testshrink = false;
                }
            }

            if (testshrink)
            {
                // A field of 4 never shrinks; 6 becomes 4 and 12 becomes 10. The old ring goes
                // back to 0, the outside code.
                if (playFieldSize > 5)
                {
                    playFieldSize -= 2;

                    for (int xT = LX; xT <= RX; xT++)
                    {
                        this.blockArray[xT, TY] = 0;
                        this.blockArray[xT, BY] = 0;
                    }

                    for (int yT = TY; yT <= BY; yT++)
                    {
                        this.blockArray[LX, yT] = 0;
                        this.blockArray[RX, yT] = 0;
                    }
                }

                // Cleared whenever the ring is empty, even when the field stays at 4, so the
                // outline is rebuilt for the current size.
                this.SelectionLineEnabled = false;
            }

            _blocklist.ForEach(delegate(Block b)
            {
                this.px = (int)b.GetBlockPosition().X;
                this.py = (int)b.GetBlockPosition().Y;

                this.testx = this.px - (int)this.playFieldPosition.X;
                this.testy = this.py - (int)this.playFieldPosition.Y;

                this.testx = this.testx / 32;
                this.testy = this.testy / 32;

                // Blocks travelling horizontally on a row outside the old bounds move one row
                // inward, and blocks travelling vertically on a column outside them one column
                // inward.
                if (b.GetBlockVelocityX() > 0 || b.GetBlockVelocityX() < 0)
                {
                    if (this.testy < TY)
                    {
                        b.SetBlockPositionY(b.GetBlockPosition().Y + 32);
                    }

                    if (this.testy > BY)
                    {
                        b.SetBlockPositionY(b.GetBlockPosition().Y - 32);
                    }
                }

                if (b.GetBlockVelocityY() > 0 || b.GetBlockVelocityY() < 0)
                {
                    if (this.testx < LX)
                    {
                        b.SetBlockPositionX(b.GetBlockPosition().X + 32);
                    }

                    if (this.testx > RX)
                    {
                        b.SetBlockPositionX(b.GetBlockPosition().X - 32);
                    }
                }

                // Blocks that have moved past these pixel limits in their direction of travel are
                // killed.
                if (b.GetBlockVelocityX() < 0 && b.GetBlockPosition().X < 47)
                {
                    b.KillBlock();
                }

                if (b.GetBlockVelocityX() > 0 && b.GetBlockPosition().X > 558)
                {
                    b.KillBlock();
                }

                if (b.GetBlockVelocityY() < 0 && b.GetBlockPosition().Y < 45)
                {
                    b.KillBlock();
                }

                if (b.GetBlockVelocityY() > 0 && b.GetBlockPosition().Y > 556)
                {
                    b.KillBlock();
                }
            });
        }

        /// <summary>
        /// Grows the field by one ring of cells, 2 in size; reaching 16 or more switches to game
        /// over instead.
        /// </summary>
        private void IncreasePlayFieldSize()
        {
            playFieldSize += 2;

            if (playFieldSize >= 16)
            {
                currentState = GameState.StateGameOver;
                return;
            }
            

            // Here RX and BY are one past the last cell: growing from 10 to 12 gives LX = 3 and RX
            // = 15, so cells 3 to 14 are checked.
            int LX = (GridSize - playFieldSize) / 2;
            int RX = LX + playFieldSize;
            int TY = (GridSize - playFieldSize) / 2;
            int BY = TY + playFieldSize;

            for (int x = LX; x < RX; x++)
            {
                for (int y = TY; y < BY; y++)
                {
                    // Only outside cells (0) become empty field cells; a block that landed outside
                    // the old field keeps its colour and is now inside.
                    if (blockArray[x, y] == 0)
                    {
                        blockArray[x, y] = 100;
                    }
                }
            }

            SelectionLineEnabled = false;
        }

        /// <summary>
        /// Rotates row y one cell left across the field: with size 4, a, b, c, d becomes b, c, d,
        /// a. bx must be the field's first column and ex its last. A code 14 anywhere in the row
        /// cancels the slide with the error sound. The match pass runs straight after, so a slide
        /// that forms a group clears it at once.
        /// </summary>
        private void moveBlocksLeft(int bx, int ex, int y)
        {
            for (int x = 0; x < playFieldSize; x++)
            {
                if (blockArray[bx + x, y] == 14)
                {
                    this.ScreenManager.PlayError();
                    return;
                }
            }

            slideBlockSoundPlaying = slideBlockSound.Play(ScreenManager.gameSettings.fxVolume, 0f, 0f);

            int[] xa = new int[playFieldSize];

            for (int x = 0; x < playFieldSize; x++)
            {
                xa[x] = blockArray[bx + x, y];
            }

            // The first value wraps to the far end and the rest shift down, all read from the copy
            // so nothing is overwritten before it is read.
            this.blockArray[ex, y] = xa[0];

            for (int x = 0; x < playFieldSize - 1; x++)
            {
                this.blockArray[bx + x, y] = xa[x + 1];
            }

            this.TestBlocks(false);
        }

        /// <summary>
        /// Rotates row y one cell right: a, b, c, d becomes d, a, b, c, written into columns bx to
        /// bx + playFieldSize - 1. It shares the code 14 check and the match pass with the other
        /// slides.
        /// </summary>
        private void moveBlocksRight(int bx, int ex, int y)
        {
            for (int x = 0; x < playFieldSize; x++)
            {
                if (blockArray[bx + x, y] == 14)
                {
                    this.ScreenManager.PlayError();
                    return;
                }
            }

            slideBlockSoundPlaying = slideBlockSound.Play(ScreenManager.gameSettings.fxVolume, 0f, 0f);

            int[] xa = new int[playFieldSize];

            for (int x = 0; x < playFieldSize; x++)
            {
                xa[x] = blockArray[bx + x, y];
            }

            this.blockArray[bx, y] = xa[playFieldSize - 1];

            for (int x = 0; x < playFieldSize - 1; x++)
            {
                this.blockArray[bx + x + 1, y] = xa[x];
            }

            this.TestBlocks(false);
        }

        /// <summary>
        /// Rotates column x one cell up: rows by to ey holding a, b, c, d become b, c, d, a, with
        /// the same code 14 check and match pass.
        /// </summary>
        private void moveBlocksUp(int x, int by, int ey)
        {
            for (int y = 0; y < playFieldSize; y++)
            {
                if (blockArray[x, by + y] == 14)
                {
                    this.ScreenManager.PlayError();
                    return;
                }
            }

            slideBlockSoundPlaying = slideBlockSound.Play(ScreenManager.gameSettings.fxVolume, 0f, 0f);

            int[] xa = new int[playFieldSize];

            for (int y = 0; y < playFieldSize; y++)
            {
                xa[y] = blockArray[x, by + y];
            }

            this.blockArray[x, ey] = xa[0];

            for (int y = 0; y < playFieldSize - 1; y++)
            {
                this.blockArray[x, by + y] = xa[y + 1];
            }

            this.TestBlocks(false);
        }

        /// <summary>
        /// Rotates column x one cell down: a, b, c, d becomes d, a, b, c, written from row by for
        /// playFieldSize rows.
        /// </summary>
        private void moveBlocksDown(int x, int by, int ey)
        {
            for (int y = 0; y < playFieldSize; y++)
            {
                if (blockArray[x, by + y] == 14)
                {
                    this.ScreenManager.PlayError();
                    return;
                }
            }

            slideBlockSoundPlaying = slideBlockSound.Play(ScreenManager.gameSettings.fxVolume, 0f, 0f);

            int[] xa = new int[playFieldSize];

            for (int y = 0; y < playFieldSize; y++)
            {
                xa[y] = blockArray[x, by + y];
            }

            this.blockArray[x, by] = xa[playFieldSize - 1];

            for (int y = 1; y < playFieldSize; y++)
            {
                this.blockArray[x, by + y] = xa[y - 1];
            }

            this.TestBlocks(false);
        }

        /// <summary>
        /// Maps the level onto the 16 backgrounds: levels 1 to 16 give 0 to 15, 17 to 31 give 1 to
        /// 15, 32 to 47 give 0 to 15, and above 48 the level divided by 10, so level 50 gives 5.
        /// Level 48 leaves currentBg unchanged.
        /// </summary>
        private void setBackgroundImage()
        {
            if (this._level < 17)
            {
                currentBg = this._level - 1;
            }

            if (this._level >= 17 && this._level < 32)
            {
                currentBg = this._level - 16;
            }

            if (this._level >= 32 && this._level < 48)
            {
                currentBg = this._level - 32;
            }

            if (this._level > 48)
            {
                currentBg = this._level / 10;
            }
        }

        /// <summary>
        /// While an outline exists, moves two emitters round it and adds five particles at each;
        /// otherwise it builds a new outline when a drag lock is active.
        /// </summary>
        private void updateSelectionLine()
        {
            if (SelectionLineEnabled)
            {
                // Each step skips 3 points, so the emitters cover 3 pixels of outline per frame,
                // and an index past the end restarts at 0.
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

                where.X = pointsList[pointsPositionOne].X;
                where.Y = pointsList[pointsPositionOne].Y;

                this.pLineSelectionSystem.Emitter.PositionData.Position = new Vector3(where.X, where.Y, 0f);
                this.pLineSelectionSystem.AddParticles(5);

                where.X = pointsList[pointsPositionTwo].X;
                where.Y = pointsList[pointsPositionTwo].Y;

                this.pLineSelectionSystem.Emitter.PositionData.Position = new Vector3(where.X, where.Y, 0f);
                this.pLineSelectionSystem.AddParticles(5);
            }

            if (!SelectionLineEnabled)
            {
                // Row outline, traced clockwise one pixel at a time: top edge left to right, right
                // edge down, bottom edge right to left, left edge up. For a field of 4 that is 128
                // + 32 + 128 + 32 = 320 points, and the second emitter starts at 160, on the
                // opposite side.
                if (mouseDragXLock && lineLockingEnabled)
                {
                    pointsList.Clear();

                    int row = msy;

                    int bX = (GridSize - playFieldSize) / 2;
                    int eX = bX + playFieldSize - 1;

                    int bXX = (int)playFieldPosition.X + 32 * bX;
                    int eXX = (int)playFieldPosition.X + 32 * eX + 32;

                    int yPos = (int)playFieldPosition.Y + 32 * row;
                    int yyPos = yPos + 32;

                    for (int xT = bXX; xT < eXX; xT++)
                    {
                        pointsList.Add(new Vector2(xT, yPos));
                    }

                    for (int yT = yPos; yT < yyPos; yT++)
                    {
                        pointsList.Add(new Vector2(eXX, yT));
                    }

                    for (int xT = eXX; xT > bXX; xT--)
                    {
                        pointsList.Add(new Vector2(xT, yyPos));
                    }

                    for (int yT = yyPos; yT > yPos; yT--)
                    {
                        pointsList.Add(new Vector2(bXX, yT));
                    }

                    pointsPositionOne = 0;
                    pointsPositionTwo = pointsList.Count / 2;

                    SelectionLineEnabled = true;
                }

                // Column outline: the same clockwise trace round a 32-pixel-wide column spanning
                // the field's height.
                if (mouseDragYLock && lineLockingEnabled)
                {
                    pointsList.Clear();

                    int xPos = msx;

                    int bY = (GridSize - playFieldSize) / 2;
                    int eY = bY + (playFieldSize - 1);

                    int xxPos = (int)playFieldPosition.X + 32 * xPos;
                    int xxxPos = xxPos + 32;

                    int yPos = (int)playFieldPosition.Y + 32 * bY;
                    int yyPos = (int)playFieldPosition.Y + 32 * eY + 32;

                    for (int xT = xxPos; xT < xxxPos; xT++)
                    {
                        pointsList.Add(new Vector2(xT, yPos));
                    }

                    for (int yT = yPos; yT < yyPos; yT++)
                    {
                        pointsList.Add(new Vector2(xxxPos, yT));
                    }

                    for (int xT = xxxPos; xT > xxPos; xT--)
                    {
                        pointsList.Add(new Vector2(xT, yyPos));
                    }

                    for (int yT = yyPos; yT > yPos; yT--)
                    {
                        pointsList.Add(new Vector2(xxPos, yT));
                    }

                    pointsPositionOne = 0;
                    pointsPositionTwo = pointsList.Count / 2;

                    SelectionLineEnabled = true;
                }
            }
        }

        /// <summary>
        /// Plays one of the six shatter sounds at the effects volume.
        /// </summary>
        private void PlayBlockShatter()
        {
            int shatterIndex = (int)RandomBetween(0, 6f);
            blockShatterPlaying = blockShatter[shatterIndex].Play(ScreenManager.gameSettings.fxVolume, 0f, 0f);
        }

        /// <summary>
        /// Picks a track from 0 to 4 other than the previous one by redrawing until they differ,
        /// starts it looped at volume 0, and asks Update to fade it in. currentTrackPlaying starts
        /// at 0, so the first track chosen on a new screen is never track 0.
        /// </summary>
        private void PlayGameTrack()
        {
            previousTrackPlaying = currentTrackPlaying;

            do
            {
                currentTrackPlaying = (int)RandomBetween(0, 5f);
            }
            while (currentTrackPlaying == previousTrackPlaying);

            gameTrackInstance = gameTrack[currentTrackPlaying].CreateInstance();
            gameTrackInstance.IsLooped = true;
            gameTrackInstance.Volume = 0.0f;
            gameTrackInstance.Play();

            FadeInMusic = true;
        }

        /// <summary>
        /// Raises the volume by 0.005 per active frame up to the music volume setting; a setting of
        /// 1.0 is reached after 200 frames.
        /// </summary>
        private void FadeInTrack()
        {
            currentGameTrackVolume += 0.005f;

            if (currentGameTrackVolume >= ScreenManager.gameSettings.musicVolume)
            {
                currentGameTrackVolume = ScreenManager.gameSettings.musicVolume;
                FadeInMusic = false;
            }

            gameTrackInstance.Volume = currentGameTrackVolume;
        }

        /// <summary>
        /// Lowers the volume by 0.0075 per active frame; at zero it stops the instance and clears
        /// gameTrackPlaying, so NextLevel will start a fresh track.
        /// </summary>
        private void FadeOutTrack()
        {
            currentGameTrackVolume -= 0.0075f;

            if (currentGameTrackVolume <= 0.0f)
            {
                currentGameTrackVolume = 0f;
                gameTrackInstance.Stop();
                FadeOutMusic = false;
                gameTrackPlaying = false;
            }

            gameTrackInstance.Volume = currentGameTrackVolume;
        }

        #endregion

        /// <summary>
        /// Updates the state of the game. This method checks the GameScreen.IsActive
        /// property, so the game will stop updating when the pause menu is active.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // The state machine only advances while this screen is active, so a popup or pause
            // screen on top freezes the tutorial, its timers and its particles.
            if (IsActive)
            {
                #region Control Music
                // Music fades run first, whatever the state.
                if (FadeInMusic)
                {
                    FadeInTrack();
                }

                if (FadeOutMusic)
                {
                    FadeOutTrack();
                }
                #endregion

                switch (currentState)
                {
                    #region Tutorial Temp Pause
                    // TempPause: waits tempPauseDelay seconds, restores the default delay and
                    // returns to Tutorial. While currentTask is 2 it also lays out the task 2
                    // board on each exit, so the board is fresh after the pause from task 1 and is
                    // laid out again after each task 2 pause.
                    case GameState.TempPause:
                        this.tempPauseCounter += elapsedTime;
                        if (this.tempPauseCounter > this.tempPauseDelay)
                        {
                            this.tempPauseCounter = 0f;
                            this.tempPauseDelay = 0.85f;

                            if (this.currentTask == 2)
                            {
                                this.SetUpGridForTaskTwo();
                            }

                            currentState = GameState.Tutorial;
                        }
                        break;
                    #endregion

                    #region Game Ready
                    // Ready: the banner fades in and out over readyDelay.
                    case GameState.StateReady:
                        setBackgroundImage();

                        timeElapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

                        readyDelay -= timeElapsed;

                        if (readyDelay > 1.5f)
                        {
                            readyAlpha = (int)MathHelper.Clamp(readyAlpha + (150 * timeElapsed), 0, 255);
                        }
                        else
                        {
                            readyAlpha = (int)MathHelper.Clamp(readyAlpha - (255 * timeElapsed), 0, 255);
                        }

                        // The cast truncates toward zero, so this fires once readyDelay falls
                        // below 1, about 4.4 seconds after the initial 5.4; the begin voice plays
                        // and the tutorial starts.
                        if ((int)readyDelay <= 0)
                        {
                            this.beginSoundPlaying = beginSound.Play(ScreenManager.gameSettings.voiceVolume, 0f, 0f);

                            readyDelay = 1.9f;
                            currentState = GameState.Tutorial;
                        }
                        break;
                    #endregion

                    #region Game Over
                    // Game over: stops and disposes the alarm, fades the music, plays the
                    // game-over voice once, and after 3 seconds goes to the trial-over state or to
                    // the menus with a high-score screen carrying the score and mode.
                    case GameState.StateGameOver:
                        if (alarmSoundPlaying)
                        {
                            alarmWarningSoundInstance.Stop();
                            alarmWarningSoundInstance.Dispose();
                            alarmSoundPlaying = false;
                        }

                        if (gameTrackPlaying)
                        {
                            this.FadeOutMusic = true;
                        }

                        if (!gameOverPlaying)
                        {
                            gameOverPlaying = true;
                            gameOverSoundPlaying = gameOverSound.Play(ScreenManager.gameSettings.voiceVolume, 0f, 0f);
                        }

                        // Copies the mode for the high-score screen; any value other than 0 to 2
                        // stays 0.
                        int gameMode = 0;

                        if (ScreenManager.gameSettings.gameMode == 0)
                            gameMode = 0;

                        if (ScreenManager.gameSettings.gameMode == 1)
                            gameMode = 1;

                        if (ScreenManager.gameSettings.gameMode == 2)
                            gameMode = 2;

                        gameOverDelay += (float)gameTime.ElapsedGameTime.TotalSeconds;

                        if (gameOverDelay > 3.0f)
                        {
                            gameOverPlaying = false;
                            gameOverDelay = 0.0f;

                            if (this.ScreenManager.IsTrialMode())
                            {
                                currentState = GameState.TrialOver;
                            }
                            else
                            {
                                this.ScreenManager.AddScreen(new BackgroundScreen(), (PlayerIndex)ScreenManager.gameSettings.selPlayerIndex);
                                this.ScreenManager.AddScreen(new MainMenuScreen(), (PlayerIndex)ScreenManager.gameSettings.selPlayerIndex);
                                this.ScreenManager.AddScreen(new HighScoresScreen(false, this._score, gameMode, true), (PlayerIndex)ScreenManager.gameSettings.selPlayerIndex);

                                this.ScreenManager.RemoveScreen(this);
                            }
                        }
                        break;
                    #endregion

                    #region Level Complete
                    case GameState.StateLevelComplete:
                        // Level complete: every frame of the sweep requests the music fade and
                        // stops the alarm, and the moving blocks are discarded.
                        FadeOutMusic = true;

                        if (alarmSoundPlaying)
                        {
                            alarmWarningSoundInstance.Stop();
                            alarmSoundPlaying = false;
                            playFieldAlarm = false;
                        }

                        this.setBackgroundImage();

                        _blocklist.Clear();

                        bX = (GridSize - this.playFieldSize) / 2;
                        eX = bX + this.playFieldSize;

                        bY = (GridSize - this.playFieldSize) / 2;
                        eY = bY + this.playFieldSize;

                        // The first frame starts the sweep at the top-left field cell;
                        // _popBlocksDone keeps it from restarting.
                        if (!_popBlocks && !_popBlocksDone)
                        {
                            this._blocksPopped = 0;
                            this._popBlockX = bX;
                            this._popBlockY = bY;
                            this._popBlocks = true;
                        }

                        // Pops one field cell per frame in row order, counting non-empty ones in
                        // _blocksPopped, so a field of 4 takes 16 frames.
                        if (_popBlocks && !_popBlocksDone)
                        {
                            if (!this.pEndLevelBlockClearSystem.Visible)
                            {
                                this.pEndLevelBlockClearSystem.Enabled = true;
                                this.pEndLevelBlockClearSystem.Visible = true;
                            }

                            this.pEndLevelBlockClearSystem.Emitter.PositionData.Position = new Vector3(this.playFieldPosition.X + this._popBlockX * 32 + 16, this.playFieldPosition.Y + this._popBlockY * 32 + 16, 0);
                            this.pEndLevelBlockClearSystem.AddParticles(25);

                            if (this.blockArray[_popBlockX, _popBlockY] != 100 && this.blockArray[_popBlockX, _popBlockY] != 0)
                            {
                                this._blocksPopped += 1;
                            }

                            this.blockArray[_popBlockX, _popBlockY] = 100;

                            this._popBlockX++;

                            if (this._popBlockX >= eX)
                            {
                                this._popBlockX = bX;
                                this._popBlockY++;

                                if (this._popBlockY >= eY)
                                {
                                    _popBlocksDone = true;
                                    _popBlocks = false;
                                    this._popDelay = true;
                                }
                            }
                        }

                        // After the sweep, the burst system is switched off once 2.15 more seconds
                        // have passed, and the tally begins.
                        if (this._popDelay)
                        {
                            counter += (float)gameTime.ElapsedGameTime.TotalSeconds;

                            if (counter > 2.15)
                            {
                                this.pEndLevelBlockClearSystem.Enabled = false;
                                this.pEndLevelBlockClearSystem.Visible = false;

                                counter = 0f;

                                currentState = GameState.StateEndOfLevel;
                            }
                        }
                        break;
                    #endregion

                    #region End of Level
                    // End of level: after one second, each popped block is taken with a ping and
                    // 10 points, 0.05 seconds apart; then curLevelTimer counts down one per frame
                    // at 5 points each; after 5 more seconds the next level starts. Three popped
                    // blocks give 30 points.
                    case GameState.StateEndOfLevel:
                        {
                            setBackgroundImage();

                            counter += (float)gameTime.ElapsedGameTime.TotalSeconds;

                            if (counter > 1.0f && endoflevelstate == 0)
                            {
                                endoflevelstate = 1;
                                counter = 0f;
                            }

                            if (endoflevelstate == 1 && _blocksPopped > 0)
                            {
                                _blocksPopped--;
                                this.ScreenManager.PlayMenuPing();
                                _score += 10;
                                endoflevelstate = 2;
                            }

                            if (endoflevelstate == 1 && _blocksPopped == 0)
                            {
                                endoflevelstate = 3;
                            }

                            if (endoflevelstate == 2 && counter > 0.05)
                            {
                                counter = 0f;
                                endoflevelstate = 1;
                            }

                            if (endoflevelstate == 3 && curLevelTimer > 0)
                            {
                                curLevelTimer--;
                                this.ScreenManager.PlayMenuPing();
                                _score += 5;
                            }

                            // counter still holds time from the block tally, since its last reset
                            // was when state 2 returned to 1.
                            if (endoflevelstate == 3 && curLevelTimer == 0)
                            {
                                counter += (float)gameTime.ElapsedGameTime.TotalSeconds;

                                if (counter > 5.0f)
                                {
                                    endoflevelstate = 4;
                                }
                            }

                            if (endoflevelstate == 4)
                            {
                                endoflevelstate = 0;
                                _blocksPopped = 0;
                                curLevelTimer = 0;
                                counter = 0f;

                                this._level++;
                                this.NextLevel();

                                // In trial mode, play stops once the level passes 4.
                                if (this.ScreenManager.IsTrialMode() && this._level > 4)
                                {
                                    currentState = GameState.TrialOver;
                                }
                                else
                                {
                                    currentState = GameState.StateReady;
                                }
                            }
                            break;
                        }
                    #endregion

                    #region Game Pause Processing (for screen swapping)
                    // Pausing works together with Draw: Draw captures and blurs the frame and sets
                    // pausePass; the first Update after that pauses the audio and adds the pause
                    // screen; a later active Update resumes the audio and returns to Tutorial.
                    case GameState.StatePausing:

                        setBackgroundImage();

                        // this is scrappy, but it works.... hehe
                        if (!paused && pausePass)
                        {
                            if (alarmSoundPlaying)
                            {
                                alarmWarningSoundInstance.Pause();
                            }

                            gameTrackInstance.Pause();
                            paused = true;
                            this.ScreenManager.AddScreen(new KollectivPauseScreen(), (PlayerIndex)ScreenManager.gameSettings.selPlayerIndex);
                        }
                        else if (paused && pausePass)
                        {
                            if (alarmSoundPlaying)
                            {
                                alarmWarningSoundInstance.Resume();
                            }

                            gameTrackInstance.Resume();
                            paused = false;
                            pausePass = false;
                            this.AlreadyBlurred = false;
                            currentState = GameState.Tutorial;
                        }
                        break;
                    #endregion

                    #region Game Loading (initialisation)
                    // Loading: once content is in, builds the field, sets up level values and
                    // music, and shows the ready banner.
                    case GameState.StateLoading:

                        if (initialContentLoad)
                        {
                            InitializePlayField();
                            NextLevel();
                            currentState = GameState.StateReady;
                        }
                        break;
                    #endregion

                    #region Tutorial Mode (test stuff)
                    // Tutorial, the interactive state. Each frame runs in order: popup, cursor
                    // movement, cell lookup, drag slides, alarm, combo label, moving blocks, field
                    // shrink, match pass, special blocks, cursor clamps, outline, effects, then
                    // the step logic of the current task.
                    case GameState.Tutorial:
                    {
                        elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

                        // display a new popup
                        if (!this.taskPopupShown[this.currentTask])
                        {
                            this.ScreenManager.AddScreen(new TutorialPopupScreen(this.currentTask), (PlayerIndex)ScreenManager.gameSettings.selPlayerIndex);
                            this.taskPopupShown[this.currentTask] = true;
                        }
                        
                        // Keeps the cursor over the 18-by-18 grid, 576 pixels on each side from
                        // playFieldPosition.
                        mousePosition.X = MathHelper.Clamp(mousePosition.X, 133f, 708f);
                        mousePosition.Y = MathHelper.Clamp(mousePosition.Y, 72f, 647f);

                        float gamepad_x = 0f;
                        float gamepad_y = 0f;

                        gamepad_x = GamePad.GetState((PlayerIndex)ScreenManager.gameSettings.selPlayerIndex).ThumbSticks.Left.X;

                        // Stick dead zone 0.30; beyond 0.95 the cursor moves at the full 4 pixels
                        // per frame, otherwise at half that. The speed is stored even while a
                        // button is held, because the drag code below uses it.
                        if (gamepad_x < -0.30 || gamepad_x > 0.30)
                        {
                            if (gamepad_x < -0.95 || gamepad_x > 0.95)
                            {
                                thumbXSpeed = gamepad_x * gamePadCursorSpeed;

                                if (!gamePadButtonOnePressed && !gamePadButtonTwoPressed)
                                {
                                    mousePosition.X += thumbXSpeed;
                                }
                            }
                            else
                            {
                                thumbXSpeed = gamepad_x * (gamePadCursorSpeed / 2);

                                if (!gamePadButtonOnePressed && !gamePadButtonTwoPressed)
                                {
                                    mousePosition.X += thumbXSpeed;
                                }
                            }
                        }

                        gamepad_y = GamePad.GetState((PlayerIndex)ScreenManager.gameSettings.selPlayerIndex).ThumbSticks.Left.Y;

                        if (gamepad_y < -0.30 || gamepad_y > 0.30)
                        {
                            if (gamepad_y < -0.95 || gamepad_y > 0.95)
                            {
                                // Stick up is positive but screen y grows downward, hence the
                                // factor of minus one.
                                thumbYSpeed = gamepad_y * -1 * gamePadCursorSpeed;

                                if (!gamePadButtonOnePressed && !gamePadButtonTwoPressed)
                                {
                                    mousePosition.Y += thumbYSpeed;
                                }
                            }
                            else
                            {
                                thumbYSpeed = gamepad_y * -1 * (gamePadCursorSpeed / 2);

                                if (!gamePadButtonOnePressed && !gamePadButtonTwoPressed)
                                {
                                    mousePosition.Y += thumbYSpeed;
                                }
                            }
                        }

                        if (mousePosition.X >= playFieldPosition.X && mousePosition.X <= playFieldPosition.X + (32 * GridSize) - 1 && mousePosition.Y >= playFieldPosition.Y && mousePosition.Y <= playFieldPosition.Y + (32 * GridSize) - 1)
                        {
                            msx = (int)mousePosition.X - (int)playFieldPosition.X;
                            msy = (int)mousePosition.Y - (int)playFieldPosition.Y;

                            // Converts the pixel offset to a cell, rounding up within the last 3
                            // pixels of a cell: an offset of 60 gives cell 1, and 61 (remainder
                            // 29) gives cell 2.
                            if (msx % 32 > 28)
                                msx = (msx / 32) + 1;
                            else
                                msx /= 32;

                            if (msy % 32 > 28)
                                msy = (msy / 32) + 1;
                            else
                                msy /= 32;
                        }

                        // Task 0 only teaches cursor movement, so buttons and slides start from
                        // task 1.
                        if (this.currentTask > 0)
                        {
                            // A press starts a drag with fresh counts and no lock; the pressed
                            // flag keeps a held button from restarting it.
                            if (GamePad.GetState((PlayerIndex)ScreenManager.gameSettings.selPlayerIndex).Buttons.A == ButtonState.Pressed &&
                                !gamePadButtonOnePressed)
                            {
                                mouseDragX = 0;
                                mouseDragY = 0;

                                mouseDragXLock = false;
                                mouseDragYLock = false;

                                gamePadButtonOnePressed = true;
                                dragging = true;
                            }

                            if (GamePad.GetState((PlayerIndex)ScreenManager.gameSettings.selPlayerIndex).Buttons.X == ButtonState.Pressed &&
                                !gamePadButtonTwoPressed)
                            {
                                mouseDragX = 0;
                                mouseDragY = 0;

                                mouseDragXLock = false;
                                mouseDragYLock = false;

                                gamePadButtonTwoPressed = true;
                                dragging = true;
                            }

                            // Release ends the drag, clears the locks and lock positions, and
                            // drops the outline.
                            if (GamePad.GetState((PlayerIndex)ScreenManager.gameSettings.selPlayerIndex).Buttons.A == ButtonState.Released &&
                                 gamePadButtonOnePressed)
                            {
                                mouseDragX = 0;
                                mouseDragY = 0;

                                mouseDragXLock = false;
                                mouseDragYLock = false;

                                gamePadButtonOnePressed = false;
                                dragging = false;
                                SelectionLineEnabled = false;

                                lockXPos = 0;
                                lockYPos = 0;
                            }

                            if (GamePad.GetState((PlayerIndex)ScreenManager.gameSettings.selPlayerIndex).Buttons.X == ButtonState.Released &&
                                 gamePadButtonTwoPressed)
                            {
                                mouseDragX = 0;
                                mouseDragY = 0;

                                mouseDragXLock = false;
                                mouseDragYLock = false;

                                gamePadButtonTwoPressed = false;
                                dragging = false;
                                SelectionLineEnabled = false;

                                lockXPos = 0;
                                lockYPos = 0;
                            }

                            // While dragging, stick speed divided by 1.3 and truncated is added to
                            // both the drag count and the cursor. Full deflection gives 4 / 1.3,
                            // truncated to 3 per frame, so a slide fires on the 9th frame (27 >
                            // 24); a deflection below about 0.65 adds nothing.
                            if (gamePadButtonOnePressed || gamePadButtonTwoPressed)
                            {
                                mouseDragX += (int)(thumbXSpeed / 1.3);
                                mouseDragY += (int)(thumbYSpeed / 1.3);

                                mousePosition.X += (int)(thumbXSpeed / 1.3);
                                mousePosition.Y += (int)(thumbYSpeed / 1.3);

                                thumbXSpeed = 0;
                                thumbYSpeed = 0;

                                // Leftward drag on a row: uses the locked row if one is set, else
                                // the cursor row, and slides only when that row is inside the
                                // field.
                                if (mouseDragX < slideSensitivity * -1 && !mouseDragYLock)
                                {
                                    int bX;
                                    int eX;
                                    int yP;

                                    mouseDragX = 0;

                                    bX = (GridSize - this.playFieldSize) / 2;
                                    eX = bX + (this.playFieldSize - 1);

                                    yP = (GridSize - this.playFieldSize) / 2;
                                    int lastRow = yP + (this.playFieldSize - 1);

                                    int yPos = 0;

                                    if (lockYPos != 0)
                                    {
                                        yPos = lockYPos;
                                    }
                                    else
                                    {
                                        yPos = msy;
                                    }

                                    if (yPos >= yP && yPos <= lastRow)
                                    {
                                        // Rows each task allows: any in task 1, row 8 in task 2,
                                        // row 4 in task 5, any from task 6; tasks 3 and 4 allow
                                        // none. The lock is still set when the task refuses the
                                        // slide.
                                        if (this.currentTask == 1)
                                        {
                                            moveBlocksLeft(bX, eX, yPos);
                                        }
                                        else if (this.currentTask == 2 && yPos == 8)
                                        {
                                            moveBlocksLeft(bX, eX, yPos);
                                        }
                                        else if (this.currentTask == 5 && yPos == 4)
                                        {
                                            moveBlocksLeft(bX, eX, yPos);
                                        }
                                        else if (this.currentTask >= 6)
                                        {
                                            moveBlocksLeft(bX, eX, yPos);
                                        }
                                        
                                        if (currentTask == 1)
                                        {
                                            this.slideBlocksCompleted = true;
                                        }

                                        // The lock keeps the rest of the drag on this row and
                                        // blocks vertical slides until release.
                                        if (lineLockingEnabled)
                                        {
                                            mouseDragXLock = true;
                                            lockYPos = yPos;
                                        }
                                    }
                                }

                                if (mouseDragX > slideSensitivity && !mouseDragYLock)
                                {
                                    int bX;
                                    int eX;
                                    int yP;

                                    mouseDragX = 0;

                                    bX = (GridSize - this.playFieldSize) / 2;
                                    eX = bX + (this.playFieldSize - 1);

                                    yP = (GridSize - this.playFieldSize) / 2;
                                    int lastRow = yP + (this.playFieldSize - 1);

                                    int yPos = 0;

                                    if (lockYPos != 0)
                                    {
                                        yPos = lockYPos;
                                    }
                                    else
                                    {
                                        yPos = msy;
                                    }

                                    if (yPos >= yP && yPos <= lastRow)
                                    {
                                        if (this.currentTask == 1)
                                        {
                                            moveBlocksRight(bX, eX, yPos);
                                        }
                                        else if (this.currentTask == 2 && yPos == 8)
                                        {
                                            moveBlocksRight(bX, eX, yPos);
                                        }
                                        else if (this.currentTask == 5 && yPos == 4)
                                        {
                                            moveBlocksRight(bX, eX, yPos);
                                        }
                                        else if (this.currentTask >= 6)
                                        {
                                            moveBlocksRight(bX, eX, yPos);
                                        }

                                        if (currentTask == 1)
                                        {
                                            this.slideBlocksCompleted = true;
                                        }

                                        if (lineLockingEnabled)
                                        {
                                            mouseDragXLock = true;
                                            lockYPos = yPos;
                                        }
                                    }
                                }

                                // Upward drag on a column, mirroring the row case; columns may
                                // slide in task 1, column 7 in task 3, and any from task 6.
                                if (mouseDragY < slideSensitivity * -1 && !mouseDragXLock)
                                {
                                    int bY;
                                    int eY;
                                    int xP;

                                    mouseDragY = 0;

                                    bY = (GridSize - this.playFieldSize) / 2;
                                    eY = bY + (this.playFieldSize - 1);

                                    xP = (GridSize - this.playFieldSize) / 2;
                                    int lastCol = xP + (this.playFieldSize - 1);

                                    int xPos = 0;

                                    if (lockXPos != 0)
                                    {
                                        xPos = lockXPos;
                                    }
                                    else
                                    {
                                        xPos = msx;
                                    }

                                    if (xPos >= xP && xPos <= lastCol)
                                    {
                                        if (this.currentTask == 1)
                                        {
                                            moveBlocksUp(xPos, bY, eY);
                                        }
                                        else if (this.currentTask == 3 && xPos == 7)
                                        {
                                            moveBlocksUp(xPos, bY, eY);
                                        }
                                        else if (this.currentTask >= 6)
                                        {
                                            moveBlocksUp(xPos, bY, eY);
                                        }

                                        if (currentTask == 1)
                                        {
                                            this.slideBlocksCompleted = true;
                                        }

                                        if (lineLockingEnabled)
                                        {
                                            mouseDragYLock = true;
                                            lockXPos = xPos;
                                        }
                                    }
                                }

                                if (mouseDragY > slideSensitivity && !mouseDragXLock)
                                {
                                    int bY;
                                    int eY;
                                    int xP;

                                    mouseDragY = 0;

                                    bY = (GridSize - this.playFieldSize) / 2;
                                    eY = bY + (this.playFieldSize - 1);

                                    xP = (GridSize - this.playFieldSize) / 2;
                                    int lastCol = xP + (this.playFieldSize - 1);

                                    int xPos = 0;

                                    if (lockXPos != 0)
                                    {
                                        xPos = lockXPos;
                                    }
                                    else
                                    {
                                        xPos = msx;
                                    }

                                    if (xPos >= xP && xPos <= lastCol)
                                    {
                                        if (this.currentTask == 1)
                                        {
                                            moveBlocksDown(xPos, bY, eY);
                                        }
                                        else if (this.currentTask == 3 && xPos == 7)
                                        {
                                            moveBlocksDown(xPos, bY, eY);
                                        }
                                        else if (this.currentTask >= 6)
                                        {
                                            moveBlocksDown(xPos, bY, eY);
                                        }

                                        if (currentTask == 1)
                                        {
                                            this.slideBlocksCompleted = true;
                                        }

                                        if (lineLockingEnabled)
                                        {
                                            mouseDragYLock = true;
                                            lockXPos = xPos;
                                        }
                                    }
                                }
                            }
                        }

                        // Alarm on from a field of 12 cells: the looped sound starts once, and
                        // dropping below 12 stops it.
                        if (playFieldSize >= 12)
                        {
                            playFieldAlarm = true;

                            if (!alarmSoundPlaying)
                            {
                                alarmWarningSoundInstance.Play();
                                alarmSoundPlaying = true;
                            }
                        }
                        else
                        {
                            playFieldAlarm = false;

                            if (alarmSoundPlaying)
                            {
                                alarmWarningSoundInstance.Stop();
                                alarmSoundPlaying = false;
                            }
                        }

                        // Process Combos etc Here
                        if (!labelPlaying && comboLabel >= 2)
                        {
                            labelPlaying = true;

                            switch (comboLabel)
                            {
                                case 2:
                                    this.comboSoundsPlayed = this.comboSounds[0].Play(ScreenManager.gameSettings.voiceVolume, 0f, 0f);
                                    this.AddScore(100 * this._level);
                                    break;
                                case 3:
                                    this.comboSoundsPlayed = this.comboSounds[1].Play(ScreenManager.gameSettings.voiceVolume, 0f, 0f);
                                    this.AddScore(150 * this._level);
                                    break;
                                case 4:
                                    this.comboSoundsPlayed = this.comboSounds[2].Play(ScreenManager.gameSettings.voiceVolume, 0f, 0f);
                                    this.AddScore(250 * this._level);
                                    break;
                            }

                            if (comboLabel >= 5)
                            {
                                this.comboSoundsPlayed = this.comboSounds[3].Play(ScreenManager.gameSettings.voiceVolume, 0f, 0f);
                                this.AddScore(500 * this._level);
                            }
                        }

                        // Label animation: alpha drops 3 per frame from 255, so it runs 82 frames
                        // before alpha falls below 10; once alpha is below 127, scale and rotation
                        // grow faster. Then the label resets, ready for the next combo.
                        if (comboLabel > 0 && comboAlpha >= 10)
                        {
                            if (comboAlpha >= 127)
                            {
                                comboScale += 0.035f;
                            }

                            if (comboAlpha < 127)
                            {
                                comboScale += 0.08f;
                            }

                            if (comboAlpha >= 127)
                            {
                                comboRotation += 0.25f;
                            }

                            if (comboAlpha < 127)
                            {
                                comboRotation += 0.4f;
                            }

                            comboAlpha -= 3;
                        }
                        else
                        {
                            comboLabel = 0;

                            comboScale = 0f;
                            comboAlpha = 255;
                            comboRotation = 0f;

                            labelPlaying = false;
                        }

                        // Iterates over a copy of the list so blocks can be removed from
                        // _blocklist inside the loop.
                        this._blocklist.ToList().ForEach(delegate(Block b)
                        {
                            bool killer = false;

                            this.px = (int)b.GetBlockPosition().X;
                            this.py = (int)b.GetBlockPosition().Y;

                            // Cell under the block's top-left pixel: integer division by 32 turns
                            // the pixel offset into a cell index.
                            this.testx = this.px - (int)this.playFieldPosition.X;
                            this.testy = this.py - (int)this.playFieldPosition.Y;

                            this.testx /= 32;
                            this.testy /= 32;

                            // Moving right: killed once past the grid. Otherwise it settles in its
                            // cell when that cell is an empty field cell (100) and the next is
                            // not, or when its cell is outside (0) and the next holds a colour or
                            // special block; in that second case the field also grows by a ring.
                            if (b.GetBlockVelocityX() > 0)
                            {
                                if (this.testx + 1 > GridSize)
                                {
                                    b.KillBlock();
                                    killer = true;
                                }

                                if (!killer)
                                {
                                    this.landingCell = this.blockArray[this.testx, this.testy];
                                    this.cellAhead = this.blockArray[this.testx + 1, this.testy];

                                    bool testplaced = false;

                                    if (this.landingCell == 100 && this.cellAhead != 100 && !testplaced)
                                    {
                                        this.blockArray[this.testx, this.testy] = b.GetBlockColor();
                                        this._blocklist.Remove(b);
                                        testplaced = true;
                                    }

                                    if (this.landingCell == 0 && this.cellAhead >= 1 && this.cellAhead <= 99 && !testplaced)
                                    {
                                        this.blockArray[this.testx, this.testy] = b.GetBlockColor();
                                        this._blocklist.Remove(b);
                                        testplaced = true;

                                        this.IncreasePlayFieldSize();
                                    }
                                }
                            }

                            if (b.GetBlockVelocityY() > 0)
                            {
                                if (this.testy + 1 > GridSize)
                                {
                                    b.KillBlock();
                                    killer = true;
                                }

                                if (!killer)
                                {
                                    this.landingCell = this.blockArray[this.testx, this.testy];
                                    this.cellAhead = this.blockArray[this.testx, this.testy + 1];

                                    bool testplaced = false;

                                    if (this.landingCell == 100 && this.cellAhead != 100 && !testplaced)
                                    {
                                        this.blockArray[this.testx, this.testy] = b.GetBlockColor();
                                        this._blocklist.Remove(b);
                                        testplaced = true;
                                    }

                                    if (this.landingCell == 0 && this.cellAhead >= 1 && this.cellAhead <= 99 && !testplaced)
                                    {
                                        this.blockArray[this.testx, this.testy] = b.GetBlockColor();
                                        this._blocklist.Remove(b);
                                        testplaced = true;
                                        this.IncreasePlayFieldSize();
                                    }
                                }
                            }

                            // Moving left or up, the block is checked one cell behind its top-left
                            // cell: testx + 1 is where it settles and testx is the cell ahead.
                            if (b.GetBlockVelocityX() < 0)
                            {
                                if (this.testx < 0)
                                {
                                    b.KillBlock();
                                    killer = true;
                                }

                                if (!killer)
                                {
                                    this.landingCell = this.blockArray[this.testx + 1, this.testy];
                                    this.cellAhead = this.blockArray[this.testx, this.testy];

                                    bool testplaced = false;

                                    if (this.landingCell == 100 && this.cellAhead != 100 && !testplaced)
                                    {
                                        this.blockArray[this.testx + 1, this.testy] = b.GetBlockColor();
                                        this._blocklist.Remove(b);
                                        testplaced = true;
                                    }

                                    if (this.landingCell == 0 && this.cellAhead >= 1 && this.cellAhead <= 99 && !testplaced)
                                    {
                                        this.blockArray[this.testx + 1, this.testy] = b.GetBlockColor();
                                        this._blocklist.Remove(b);
                                        testplaced = true;
                                        this.IncreasePlayFieldSize();
                                    }
                                }
                            }

                            if (b.GetBlockVelocityY() < 0)
                            {
                                if (this.testy < 0)
                                {
                                    b.KillBlock();
                                    killer = true;
                                }

                                if (!killer)
                                {
                                    this.landingCell = this.blockArray[this.testx, this.testy + 1];
                                    this.cellAhead = this.blockArray[this.testx, this.testy];

                                    bool testplaced = false;

                                    if (this.landingCell == 100 && this.cellAhead != 100 && !testplaced)
                                    {
                                        this.blockArray[this.testx, this.testy + 1] = b.GetBlockColor();
                                        this._blocklist.Remove(b);
                                        testplaced = true;
                                    }

                                    if (this.landingCell == 0 && this.cellAhead >= 1 && this.cellAhead <= 99 && !testplaced)
                                    {
                                        this.blockArray[this.testx, this.testy + 1] = b.GetBlockColor();
                                        this._blocklist.Remove(b);
                                        testplaced = true;
                                        this.IncreasePlayFieldSize();
                                    }
                                }
                            }

                            // Blocks move with the alarm variant of their update while the alarm
                            // is on.
                            if (playFieldAlarm)
                            {
                                b.UpdateBlockInAlarm();
                            }
                            else
                            {
                                b.UpdateBlock();
                            }

                        });

                        // The field only shrinks while no drag is in progress, so rows and columns
                        // stay put under a held button.
                        if (!dragging)
                        {
                            this.DecreasePlayFieldSize();
                        }

                        // Runs every frame so groups formed by landings or bombs clear without a
                        // slide; special blocks fire after the match pass.
                        this.TestBlocks(false);
                        this.CheckForNewlyDroppedBombs();

                        if (mousePosition.X < 0)
                        {
                            mousePosition.X = 0;
                        }

                        // Keeps the cursor sprite inside the back buffer.
                        if (mousePosition.X > this.ScreenManager.GraphicsDevice.PresentationParameters.BackBufferWidth - Cursor.Width)
                        {
                            mousePosition.X = this.ScreenManager.GraphicsDevice.PresentationParameters.BackBufferWidth - Cursor.Width;
                        }

                        if (mousePosition.Y < 0)
                        {
                            mousePosition.Y = 0;
                        }

                        if (mousePosition.Y > this.ScreenManager.GraphicsDevice.PresentationParameters.BackBufferHeight - Cursor.Height)
                        {
                            mousePosition.Y = this.ScreenManager.GraphicsDevice.PresentationParameters.BackBufferHeight - Cursor.Height;
                        }

                        // Keeps the cell indices valid even when the cursor was last outside the
                        // grid.
                        msx = MathHelper.Clamp(msx, 0, GridSize - 1);
                        msy = MathHelper.Clamp(msy, 0, GridSize - 1);

                        updateSelectionLine();

                        // About one turn per second; subtracting 6.27 keeps the angle small.
                        cursorRotation = cursorRotation + (6.27f * elapsedTime);

                        if (cursorRotation > 6.27)
                        {
                            cursorRotation -= 6.27f;
                        }

                        if (playFieldAlarm)
                        {
                            // A quarter of the cursor's rate, about one turn every four seconds,
                            // and only while the alarm is on.
                            warningBlockAlarmRotation = warningBlockAlarmRotation + (1.57f * elapsedTime);

                            if (warningBlockAlarmRotation > 6.275)
                            {
                                warningBlockAlarmRotation -= 6.27f;
                            }
                        }

                        this.pCursorSystem.Emitter.PositionData.Position = new Vector3(mousePosition.X, mousePosition.Y, 0f);

                        addCursorParticles = !addCursorParticles;

                        if (addCursorParticles)
                        {
                            this.pCursorSystem.AddParticles(1);
                        }

                        #region Tutorial Processing

                        // Task 0: adds this frame's absolute stick speeds to totalCursorMovement,
                        // then zeroes them so a resting stick adds nothing. Full deflection on one
                        // axis adds 4 per frame and passes 250 after 63 frames.
                        if (this.currentTask == 0)
                        {
                            if (thumbXSpeed < 0)
                            {
                                thumbXSpeed *= -1;
                            }

                            if (thumbYSpeed < 0)
                            {
                                thumbYSpeed *= -1;
                            }

                            this.totalCursorMovement += thumbXSpeed;
                            this.totalCursorMovement += thumbYSpeed;

                            thumbXSpeed = 0;
                            thumbYSpeed = 0;

                            if (this.totalCursorMovement > 250)
                            {
                                this.currentTask++;
                                currentState = GameState.TempPause;
                            }
                        }

                        // Task 1: after the first slide, a 0.4 second pause; then the board is
                        // wiped and task 2 begins after a 1.2 second pause, at the end of which
                        // TempPause lays out the task 2 board.
                        if (this.currentTask == 1 && task1StepCounter == 0)
                        {
                            if (this.slideBlocksCompleted)
                            {
                                this.task1StepCounter++;
                                this.tempPauseDelay = 0.4f;
                                currentState = GameState.TempPause;
                            }
                        }
                        else if (this.currentTask == 1 && task1StepCounter == 1)
                        {
                            this.ClearGrid();
                            this.currentTask++;

                            this.tempPauseDelay = 1.2f;
                            currentState = GameState.TempPause;
                        }

                        // Task 2: step 1 waits for a clear, then a pause lays the board out again;
                        // step 2 wipes it and pauses; step 100 moves to task 3 within the same
                        // frame, so task 3's setup replaces the board at once.
                        if (this.currentTask == 2)
                        {
                            if (this.task2StepCounter == 0)
                            {
                                this.task2StepCounter++;
                            }
                            else if (this.task2StepCounter == 1)
                            {
                                if (this.task2BlocksCleared)
                                {
                                    currentState = GameState.TempPause;
                                    this.task2StepCounter++;
                                }
                            }
                            else if (this.task2StepCounter == 2)
                            {
                                this.ClearGrid();
                                currentState = GameState.TempPause;
                                this.task2StepCounter = 100;
                            }
                            else if (this.task2StepCounter == 100)
                            {
                                this.currentTask++;
                            }
                        }

                        // Task 3: lay out its board, wait for two groups cleared together plus 2
                        // seconds, wipe and pause, then build the 10-cell task 4 board and move
                        // on.
                        if (this.currentTask == 3)
                        {
                            if (this.task3StepCounter == 0)
                            {
                                this.SetUpGridForTaskThree();
                                this.task3StepCounter++;
                            }
                            else if (this.task3StepCounter == 1)
                            {
                                if (this.task3BlocksCleared)
                                {
                                    this.taskDelayCounter += elapsedTime;

                                    if (this.taskDelayCounter > 2f)
                                    {
                                        this.task3StepCounter++;
                                        this.taskDelayCounter = 0f;
                                    }
                                }
                            }
                            else if (this.task3StepCounter == 2)
                            {
                                this.ClearGrid();
                                currentState = GameState.TempPause;
                                this.task3StepCounter = 100;
                            }
                            else if (this.task3StepCounter == 100)
                            {
                                this.SetUpGridForTaskFour();
                                this.currentTask++;
                            }
                        }

                        // Task 4: half a second after its popup, one block is sent along row 4;
                        // once it lands and the field reaches 12, a further 0.75 seconds pass
                        // before popup 41, then a pause and task 5.
                        if (this.currentTask == 4)
                        {
                            if (this.task4StepCounter == 0)
                            {
                                if (this.taskPopupShown[this.currentTask] &&
                                     this.taskDelayCounter > 0.5f)
                                {
                                    this.task4StepCounter++;
                                    this.taskDelayCounter = 0f;
                                }
                                else
                                {
                                    this.taskDelayCounter += elapsedTime;
                                }
                            }
                            else if (this.task4StepCounter == 1)
                            {
                                if (this.taskPopupShown[this.currentTask])
                                {
                                    this.TaskFourAddBlock();
                                    this.task4StepCounter++;
                                }
                            }
                            else if (this.task4StepCounter == 2)
                            {
                                if (this.playFieldSize == 12)
                                {
                                    if (this.taskDelayCounter > 0.75f)
                                    {
                                        this.ScreenManager.AddScreen(new TutorialPopupScreen(41), (PlayerIndex)ScreenManager.gameSettings.selPlayerIndex);

                                        this.task4StepCounter++;
                                        this.taskDelayCounter = 0f;
                                    }
                                    else
                                    {
                                        this.taskDelayCounter += elapsedTime;
                                    }
                                }
                            }
                            else if (this.task4StepCounter == 3)
                            {
                                currentState = GameState.TempPause;
                                this.task4StepCounter = 100;
                            }
                            else if (this.task4StepCounter == 100)
                            {
                                this.currentTask++;
                            }
                        }

                        // Task 5: waits until the field has shrunk below 12 for 0.35 seconds,
                        // shows popup 51 and moves to task 6.
                        if (this.currentTask == 5)
                        {
                            if (this.task5StepCounter == 0)
                            {
                                if (this.playFieldSize < 12)
                                {
                                    this.taskDelayCounter += elapsedTime;

                                    if (this.taskDelayCounter > 0.35f)
                                    {
                                        this.taskDelayCounter = 0f;
                                        this.task5StepCounter++;
                                    }
                                }
                            }
                            else if (this.task5StepCounter == 1)
                            {
                                this.ScreenManager.AddScreen(new TutorialPopupScreen(51), (PlayerIndex)ScreenManager.gameSettings.selPlayerIndex);

                                this.task5StepCounter++;
                            }
                            else if (this.task5StepCounter == 2)
                            {
                                this.currentTask++;
                            }
                        }

                        // Task 6: a 0.35 second wait, clearing exitToMenu before task 7.
                        if (this.currentTask == 6)
                        {
                            this.taskDelayCounter += elapsedTime;

                            if (this.taskDelayCounter > 0.35f)
                            {
                                this.currentTask++;
                                this.taskDelayCounter = 0f;
                                exitToMenu = false;
                            }
                        }

                        // Task 7: records that the tutorial was played and saves it once, then
                        // after 0.25 seconds goes to the main menu if exitToMenu is set, or loads
                        // a gameplay screen otherwise.
                        if (this.currentTask == 7)
                        {
                            if (!configSaved)
                            {
                                ScreenManager.gameSettings.playedTutorialMode = true;
                                SaveConfigFile();
                                configSaved = true;    
                            }

                            this.taskDelayCounter += elapsedTime;

                            if (this.taskDelayCounter > 0.25f)
                            {
                                if (exitToMenu)
                                {
                                    ExitScreen();
                                    LoadingScreen.Load(this.ScreenManager, false, null, new GameScreen[] { new BackgroundScreen(), new MainMenuScreen() });
                                }
                                else
                                {
                                    ExitScreen();
                                    LoadingScreen.Load(this.ScreenManager, true, (PlayerIndex)ScreenManager.gameSettings.selPlayerIndex, new GameScreen[] { new GameplayScreen() });
                                }

                            }
                        }
                        #endregion

                        break;
                    }
                    #endregion

                    #region Trial Is Over
                    case GameState.TrialOver:
                        break;
                    #endregion
                }

                // Particle Systems Processing here
               this.pSystemManager.UpdateAllParticleSystems(elapsedTime);
            }
        }

        /// <summary>
        /// Lets the game respond to player input. Unlike the Update method,
        /// this will only be called when the gameplay screen is active.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }

            // Look up inputs for the active player profile.
            int selindex = ScreenManager.gameSettings.selPlayerIndex;

            KeyboardState keyboardState = input.CurrentKeyboardStates[selindex];
            PlayerIndex playerIndex;
            GamePadState gamePadState = input.CurrentGamePadStates[selindex];
            bool controllerYank = !gamePadState.IsConnected && input.GamePadWasConnected[selindex];

            // The game pauses either if the user presses the pause button, or if
            // they unplug the active gamepad. This requires us to keep track of
            // whether a gamepad was ever plugged in, because we don't want to pause
            // on PC if they are playing with a keyboard and have no gamepad at all!
            if (input.IsPauseGame((PlayerIndex)ScreenManager.gameSettings.selPlayerIndex) && currentState == GameState.Tutorial || controllerYank)
            {
                // Because && binds tighter than ||, the pause button counts only in the Tutorial
                // state, while a pulled-out pad pauses from any state.
                currentState = GameState.StatePausing;
            }
            else
            {
                // Trial over: back or select returns to the main menu.
                if (currentState == GameState.TrialOver)
                {
                    if (input.IsMenuCancel((PlayerIndex)ScreenManager.gameSettings.selPlayerIndex, out playerIndex) || input.IsMenuSelect((PlayerIndex)ScreenManager.gameSettings.selPlayerIndex, out playerIndex))
                    {
                        this.ScreenManager.AddScreen(new BackgroundScreen(), (PlayerIndex)ScreenManager.gameSettings.selPlayerIndex);
                        this.ScreenManager.AddScreen(new MainMenuScreen(), (PlayerIndex)ScreenManager.gameSettings.selPlayerIndex);

                        this.ExitScreen();
                    }
                }
                else if (currentState == GameState.Tutorial)
                {
                    // Arrow keys act on one call in keyDelay, so a held key repeats at that rate.
                    keyCounter--;

                    if (keyCounter <= 0)
                    {
                        keyCounter = keyDelay;

                        // Row mode: the row is the field offset plus minus arrowPosition, so 0
                        // selects the top row and, for a field of 4, minus 3 the bottom one. Down
                        // past the bottom wraps to the last column; Up moves toward the top and
                        // from 0 into column mode. Left and Right slide the row. Keyboard slides
                        // skip the per-task limits that pad drags follow.
                        if (arrowPosition <= 0)
                        {
                            int bX;
                            int eX;
                            int yP;

                            bX = (GridSize - this.playFieldSize) / 2;
                            eX = bX + (this.playFieldSize - 1);

                            yP = (GridSize - this.playFieldSize) / 2 + (arrowPosition * -1);

                            KeyboardState keyboard = Keyboard.GetState();

                            if (keyboard.IsKeyDown(Keys.Down))
                            {
                                arrowPosition--;

                                if (arrowPosition < -playFieldSize + 1)
                                {
                                    arrowPosition = playFieldSize;
                                }
                            }

                            keyboard = Keyboard.GetState();

                            if (keyboard.IsKeyDown(Keys.Up))
                            {
                                arrowPosition++;
                            }

                            keyboard = Keyboard.GetState();

                            if (keyboard.IsKeyDown(Keys.Left))
                            {
                                moveBlocksLeft(bX, eX, yP);
                            }

                            keyboard = Keyboard.GetState();

                            if (keyboard.IsKeyDown(Keys.Right))
                            {
                                moveBlocksRight(bX, eX, yP);
                            }
                        }
                        else
                        {
                            // Column mode: arrowPosition 1 to playFieldSize selects the column at
                            // offset plus arrowPosition minus 1. Right past the last column wraps
                            // to the bottom row; Left from the first column returns to the top
                            // row. Up and Down slide the column, using the field's first and last
                            // row.
                            int xP;
                            int bX;
                            int eX;

                            xP = (GridSize - this.playFieldSize) / 2 + (arrowPosition - 1);

                            bX = (GridSize - this.playFieldSize) / 2;
                            eX = bX + (this.playFieldSize - 1);

                            KeyboardState keyboard = Keyboard.GetState();

                            if (keyboard.IsKeyDown(Keys.Left))
                            {
                                arrowPosition--;
                            }

                            keyboard = Keyboard.GetState();

                            if (keyboard.IsKeyDown(Keys.Right))
                            {
                                arrowPosition++;

                                if (arrowPosition > playFieldSize)
                                {
                                    arrowPosition = playFieldSize * -1 + 1;
                                }
                            }

                            keyboard = Keyboard.GetState();

                            if (keyboard.IsKeyDown(Keys.Down))
                            {
                                moveBlocksDown(xP, bX, eX);
                            }

                            if (Keyboard.GetState().IsKeyDown(Keys.Up))
                            {
                                moveBlocksUp(xP, bX, eX);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws the gameplay screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            int bX;
            int eX;
            int yP;

            // Clears to white; when a pause frame still has to be captured, everything up to the
            // blur step goes into rTarg instead of the back buffer.
            this.ScreenManager.GraphicsDevice.Clear(ClearOptions.Target, Color.White, 0, 0);

            SpriteBatch spriteBatch = this.ScreenManager.SpriteBatch;

            if (currentState == GameState.StatePausing && !AlreadyBlurred)
            {
                this.ScreenManager.GraphicsDevice.SetRenderTarget(rTarg);
            }

            spriteBatch.Begin();

            // Layer order: main background, field and border, level background at 160 alpha, the
            // field again over it, then the HUD frame.
            spriteBatch.Draw(this.mainGameBackground, Vector2.Zero, Color.White);

            if (!playFieldAlarm)
            {
                spriteBatch.Draw(PlayField, playFieldPosition, new Color((byte)255, (byte)255, (byte)255, (byte)165));
                spriteBatch.Draw(PlayFieldBorder, new Vector2(0f, 0f), new Color((byte)255, (byte)255, (byte)255, (byte)255));
            }
            else
            {
                spriteBatch.Draw(PlayFieldAlarm, playFieldPosition, new Color((byte)255, (byte)255, (byte)255, (byte)165));
                spriteBatch.Draw(PlayFieldBorderAlarm, new Vector2(0f, 0f), new Color((byte)255, (byte)255, (byte)255, (byte)255));
            }

            spriteBatch.Draw(this.gameBackgrounds[currentBg], backgroundPosition, new Color(Color.White, 160));

            if (!playFieldAlarm)
            {
                spriteBatch.Draw(PlayField, playFieldPosition, new Color((byte)255, (byte)255, (byte)255, (byte)165));
            }
            else
            {
                spriteBatch.Draw(PlayFieldAlarm, playFieldPosition, new Color((byte)255, (byte)255, (byte)255, (byte)165));
            }

            spriteBatch.Draw(HUD, Vector2.Zero, Color.White);

            // Whole seconds of the play timer for the HUD.
            int disTimer = (int)_timer;

            switch (currentState)
            {
                // Full game view for StatePlaying; the Tutorial state is drawn in the section
                // after this switch.
                case GameState.StatePlaying:
                    #region Draw the game in progress.

                    // cool alarm animation

                    bX = (GridSize - this.playFieldSize) / 2;
                    eX = bX + playFieldSize - 1;

                    yP = (GridSize - this.playFieldSize) / 2;
                    int lastRow = yP + (playFieldSize - 1);


                    // During the alarm, a rotating warning block is drawn under each non-empty
                    // cell of the field's outer ring.
                    if (playFieldAlarm)
                    {
                        for (int x = bX; x < eX + 1; x++)
                        {
                            for (int y = yP; y < lastRow + 1; y++)
                            {
                                if (this.blockArray[x, y] != 100)
                                {
                                    if (x == bX ||
                                        x == eX ||
                                        y == yP ||
                                        y == lastRow)
                                    {
                                        spriteBatch.Draw(warningBlock, new Vector2(this.playFieldPosition.X + 32 * x + 16, this.playFieldPosition.Y + 32 * y + 16), new Rectangle(0, 0, 32, 32), Color.White, this.warningBlockAlarmRotation, new Vector2(16f, 16f), 1.5f, SpriteEffects.None, 0.5f);
                                    }
                                }
                            }
                        }
                    }

                    #region Draw Blocks
                    for (int x = 0; x < GridSize; x++)
                    {
                        for (int y = 0; y < GridSize; y++)
                        {
                            this.DrawBlockPiece(this.blockArray[x, y], spriteBatch, x, y);
                        }
                    }
                    #endregion

                    #region Draw HUD
                    spriteBatch.DrawString(gameMiramonte26, "Score", new Vector2(850, 70), Color.Black);
                    output = string.Format("{0:N0}", _score);
                    HUDOrigin = gameMiramonte26.MeasureString(output) / 2;
                    HUDPos = new Vector2(900 + 10, 100 + 23);
                    spriteBatch.DrawString(gameMiramonte26, output, HUDPos, new Color((byte)99, (byte)156, (byte)99), 0.0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);

                    if (ScreenManager.gameSettings.gameMode == 0)
                    {  
                        spriteBatch.DrawString(gameMiramonte26, "Remaining", new Vector2(840, 163), Color.Black);
                        if (_blocks < 0) { _blocks = 0; }
                        output = _blocks.ToString();
                        HUDOrigin = gameStentiga54.MeasureString(output) / 2;
                        HUDPos = new Vector2(850 + 60, 235);
                        spriteBatch.DrawString(gameStentiga54, output, HUDPos, new Color((byte)202, (byte)82, (byte)82), 0.0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);

                        spriteBatch.DrawString(gameMiramonte26, "Time", new Vector2(938, 266), Color.Black);
                        output = disTimer.ToString();
                        HUDOrigin = gameMiramonte34.MeasureString(output) / 2;
                        HUDPos = new Vector2(935 + 35, 325);

                        if (curLevelTimer <= 10)
                        {
                            spriteBatch.DrawString(gameMiramonte34, output, HUDPos, Color.Red, 0.0f, HUDOrigin, 1.25f, SpriteEffects.None, 0.5f);
                        }
                        else
                        {
                            spriteBatch.DrawString(gameMiramonte34, output, HUDPos, new Color((byte)81, (byte)130, (byte)163), 0.0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);
                        }

                        spriteBatch.DrawString(gameMiramonte26, "Level", new Vector2(810, 266), Color.Black);
                        output = _level.ToString();
                        HUDOrigin = gameMiramonte34.MeasureString(output) / 2;
                        HUDPos = new Vector2(780 + 65, 325);
                        spriteBatch.DrawString(gameMiramonte34, output, HUDPos, new Color((byte)144, (byte)125, (byte)18), 0.0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);
                    }

                    if (ScreenManager.gameSettings.gameMode == 1)
                    {
                        spriteBatch.DrawString(gameMiramonte26, "Time", new Vector2(880, 163), Color.Black);
                        output = disTimer.ToString();
                        HUDOrigin = gameFont.MeasureString(output) / 2;
                        HUDPos = new Vector2(850 + 60, 235);
                        if (curLevelTimer <= 10)
                        {
                            spriteBatch.DrawString(gameFont, output, HUDPos, Color.Red, 0.0f, HUDOrigin, 1.3f, SpriteEffects.None, 0.5f);
                        }
                        else
                        {
                            spriteBatch.DrawString(gameFont, output, HUDPos, new Color((byte)202, (byte)82, (byte)82), 0.0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);
                        }
                    }
                    #endregion

                    this._blocklist.ForEach(delegate(Block b)
                    {
                        b.DrawBlock(spriteBatch);
                    });

                    bX = (GridSize - this.playFieldSize) / 2;
                    eX = bX + playFieldSize - 1;

                    yP = (GridSize - this.playFieldSize) / 2;
                    lastRow = yP + (playFieldSize - 1);

                    #region Draw Cursor Box
                    // Cursor box only while the cursor cell is inside the field.
                    if (msx >= bX && msx <= eX && msy >= yP && msy <= lastRow)
                    {
                        spriteBatch.Draw(Box, new Vector2(this.playFieldPosition.X + 32 * msx, this.playFieldPosition.Y + 32 * msy), Color.White);
                    }
                    #endregion

                    // Combo art chosen by the latest clear count or the showing label, drawn
                    // centred with the label's alpha, rotation and scale.
                    if (comboShatter == 2 || comboLabel == 2)
                    {
                        HUDOrigin = new Vector2(combo.Width / 2, combo.Height / 2);
                        HUDPos = new Vector2(433f, 370f);
                        spriteBatch.Draw(combo, HUDPos, new Rectangle(0, 0, combo.Width, combo.Height), new Color((byte)255, (byte)255, (byte)255, (byte)comboAlpha), comboRotation, HUDOrigin, comboScale, SpriteEffects.None, 0);
                    }

                    if (comboShatter == 3 || comboLabel == 3)
                    {
                        HUDOrigin = new Vector2(excellent.Width / 2, excellent.Height / 2);
                        HUDPos = new Vector2(433f, 370f);
                        spriteBatch.Draw(excellent, HUDPos, new Rectangle(0, 0, excellent.Width, excellent.Height), new Color((byte)255, (byte)255, (byte)255, (byte)comboAlpha), comboRotation, HUDOrigin, comboScale, SpriteEffects.None, 0);
                    }

                    if (comboShatter == 4 || comboLabel == 4)
                    {
                        HUDOrigin = new Vector2(spectacular.Width / 2, spectacular.Height / 2);
                        HUDPos = new Vector2(433f, 370f);
                        spriteBatch.Draw(spectacular, HUDPos, new Rectangle(0, 0, spectacular.Width, spectacular.Height), new Color((byte)255, (byte)255, (byte)255, (byte)comboAlpha), comboRotation, HUDOrigin, comboScale, SpriteEffects.None, 0);
                    }

                    if (comboShatter >= 5 || comboLabel >= 5)
                    {
                        HUDOrigin = new Vector2(kollectiv.Width / 2, kollectiv.Height / 2);
                        HUDPos = new Vector2(433f, 370f);
                        spriteBatch.Draw(kollectiv, HUDPos, new Rectangle(0, 0, kollectiv.Width, kollectiv.Height), new Color((byte)255, (byte)255, (byte)255, (byte)comboAlpha), comboRotation, HUDOrigin, comboScale, SpriteEffects.None, 0);
                    }


                    #endregion
                    break;
                // Ready banner at the alpha Update fades.
                case GameState.StateReady:
                    spriteBatch.Draw(ready, new Vector2(293f, 280f), new Color(Color.White, (byte)readyAlpha));
                    break;
                case GameState.StateGameOver:
                    #region Draw the game in progress without the cursor, etc.

                    #region Draw Blocks
                    for (int x = 0; x < GridSize; x++)
                    {
                        for (int y = 0; y < GridSize; y++)
                        {
                            this.DrawBlockPiece(this.blockArray[x, y], spriteBatch, x, y);
                        }
                    }
                    #endregion

                    #endregion
                    break;
                case GameState.StateLevelComplete:
                    #region level complete

                    #region Draw Blocks
                    for (int x = 0; x < GridSize; x++)
                    {
                        for (int y = 0; y < GridSize; y++)
                        {
                            this.DrawBlockPiece(this.blockArray[x, y], spriteBatch, x, y);
                        }
                    }
                    #endregion

                    #region Draw HUD
                    spriteBatch.DrawString(gameMiramonte26, "Score", new Vector2(850, 70), Color.Black);
                    output = string.Format("{0:N0}", _score);
                    HUDOrigin = gameMiramonte26.MeasureString(output) / 2;
                    HUDPos = new Vector2(900 + 10, 100 + 23);
                    spriteBatch.DrawString(gameMiramonte26, output, HUDPos, new Color((byte)99, (byte)156, (byte)99), 0.0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);

                    if (ScreenManager.gameSettings.gameMode == 0)
                    {
                        spriteBatch.DrawString(gameMiramonte26, "Remaining", new Vector2(840, 163), Color.Black);
                        if (_blocks < 0) { _blocks = 0; }
                        output = _blocks.ToString();
                        HUDOrigin = gameStentiga54.MeasureString(output) / 2;
                        HUDPos = new Vector2(850 + 60, 235);
                        spriteBatch.DrawString(gameStentiga54, output, HUDPos, new Color((byte)202, (byte)82, (byte)82), 0.0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);

                        spriteBatch.DrawString(gameMiramonte26, "Time", new Vector2(938, 266), Color.Black);
                        output = disTimer.ToString();
                        HUDOrigin = gameMiramonte34.MeasureString(output) / 2;
                        HUDPos = new Vector2(935 + 35, 325);

                        if (curLevelTimer <= 10)
                        {
                            spriteBatch.DrawString(gameMiramonte34, output, HUDPos, Color.Red, 0.0f, HUDOrigin, 1.25f, SpriteEffects.None, 0.5f);
                        }
                        else
                        {
                            spriteBatch.DrawString(gameMiramonte34, output, HUDPos, new Color((byte)81, (byte)130, (byte)163), 0.0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);
                        }

                        spriteBatch.DrawString(gameMiramonte26, "Level", new Vector2(810, 266), Color.Black);
                        output = _level.ToString();
                        HUDOrigin = gameMiramonte34.MeasureString(output) / 2;
                        HUDPos = new Vector2(780 + 65, 325);
                        spriteBatch.DrawString(gameMiramonte34, output, HUDPos, new Color((byte)144, (byte)125, (byte)18), 0.0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);
                    }

                    if (ScreenManager.gameSettings.gameMode == 1)
                    {
                        spriteBatch.DrawString(gameMiramonte26, "Time", new Vector2(880, 163), Color.Black);
                        output = disTimer.ToString();
                        HUDOrigin = gameFont.MeasureString(output) / 2;
                        HUDPos = new Vector2(850 + 60, 235);
                        if (curLevelTimer <= 10)
                        {
                            spriteBatch.DrawString(gameFont, output, HUDPos, Color.Red, 0.0f, HUDOrigin, 1.3f, SpriteEffects.None, 0.5f);
                        }
                        else
                        {
                            spriteBatch.DrawString(gameFont, output, HUDPos, new Color((byte)202, (byte)82, (byte)82), 0.0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);
                        }
                    }
                    #endregion

                    #endregion
                    break;
                // Level tally: blocks popped and time left, counting down as Update scores them.
                case GameState.StateEndOfLevel:
                    #region End Of Level

                    spriteBatch.Draw(levelComplete, new Vector2(175, 105), Color.White);

                    spriteBatch.Draw(blocksremainingimage, new Vector2(278, 240), Color.White);
                    spriteBatch.Draw(timeremainingimage, new Vector2(298, 445), Color.White);

                    output = _blocksPopped.ToString();
                    HUDOrigin = new Vector2(this.scoreFontLarge.MeasureString(output).X / 2, 0f);
                    HUDPos = new Vector2(425f, 275f);
                    spriteBatch.DrawString(scoreFontLarge, output, HUDPos, Color.White, 0.0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);

                    output = curLevelTimer.ToString();
                    HUDOrigin = new Vector2(this.scoreFontLarge.MeasureString(output).X / 2, 0f);
                    HUDPos = new Vector2(425f, 480f);
                    spriteBatch.DrawString(scoreFontLarge, output, HUDPos, Color.White, 0.0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);

                    #region Draw HUD
                    spriteBatch.DrawString(gameMiramonte26, "Score", new Vector2(850, 70), Color.Black);
                    output = string.Format("{0:N0}", _score);
                    HUDOrigin = gameMiramonte26.MeasureString(output) / 2;
                    HUDPos = new Vector2(900 + 10, 100 + 23);
                    spriteBatch.DrawString(gameMiramonte26, output, HUDPos, new Color((byte)99, (byte)156, (byte)99), 0.0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);

                    if (ScreenManager.gameSettings.gameMode == 0)
                    {
                        spriteBatch.DrawString(gameMiramonte26, "Remaining", new Vector2(840, 163), Color.Black);
                        if (_blocks < 0) { _blocks = 0; }
                        output = _blocks.ToString();
                        HUDOrigin = gameStentiga54.MeasureString(output) / 2;
                        HUDPos = new Vector2(850 + 60, 235);
                        spriteBatch.DrawString(gameStentiga54, output, HUDPos, new Color((byte)202, (byte)82, (byte)82), 0.0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);

                        spriteBatch.DrawString(gameMiramonte26, "Time", new Vector2(938, 266), Color.Black);
                        output = curLevelTimer.ToString();
                        HUDOrigin = gameMiramonte34.MeasureString(output) / 2;
                        HUDPos = new Vector2(935 + 35, 325);
                        spriteBatch.DrawString(gameMiramonte34, output, HUDPos, new Color((byte)81, (byte)130, (byte)163), 0.0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);

                        spriteBatch.DrawString(gameMiramonte26, "Level", new Vector2(810, 266), Color.Black);
                        output = _level.ToString();
                        HUDOrigin = gameMiramonte34.MeasureString(output) / 2;
                        HUDPos = new Vector2(780 + 65, 325);
                        spriteBatch.DrawString(gameMiramonte34, output, HUDPos, new Color((byte)144, (byte)125, (byte)18), 0.0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);
                    }

                    if (ScreenManager.gameSettings.gameMode == 1)
                    {
                        spriteBatch.DrawString(gameMiramonte26, "Time", new Vector2(880, 163), Color.Black);
                        output = disTimer.ToString();
                        HUDOrigin = gameFont.MeasureString(output) / 2;
                        HUDPos = new Vector2(850 + 60, 235);
                        if (curLevelTimer <= 10)
                        {
                            spriteBatch.DrawString(gameFont, output, HUDPos, Color.Red, 0.0f, HUDOrigin, 1.3f, SpriteEffects.None, 0.5f);
                        }
                        else
                        {
                            spriteBatch.DrawString(gameFont, output, HUDPos, new Color((byte)202, (byte)82, (byte)82), 0.0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);
                        }
                    }
                    #endregion

                    #endregion
                    break;
                case GameState.StatePausing:
                    #region Paused

                    // First paused frame: redraw the game into rTarg, blur it into bloomTarg, show
                    // both on the back buffer, and signal Update through pausePass that the pause
                    // screen can be added.
                    if (!AlreadyBlurred)
                    {
                        #region Draw the game in progress.

                        #region Draw Blocks
                        for (int x = 0; x < GridSize; x++)
                        {
                            for (int y = 0; y < GridSize; y++)
                            {
                                this.DrawBlockPiece(this.blockArray[x, y], spriteBatch, x, y);
                            }
                        }
                        #endregion

                        #region Draw HUD
                        spriteBatch.DrawString(gameMiramonte26, "Score", new Vector2(850, 70), Color.Black);
                        output = string.Format("{0:N0}", _score);
                        HUDOrigin = gameMiramonte26.MeasureString(output) / 2;
                        HUDPos = new Vector2(900 + 10, 100 + 23);
                        spriteBatch.DrawString(gameMiramonte26, output, HUDPos, new Color((byte)99, (byte)156, (byte)99), 0.0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);

                        if (ScreenManager.gameSettings.gameMode == 0)
                        {
                            spriteBatch.DrawString(gameMiramonte26, "Remaining", new Vector2(840, 163), Color.Black);
                            if (_blocks < 0) { _blocks = 0; }
                            output = _blocks.ToString();
                            HUDOrigin = gameStentiga54.MeasureString(output) / 2;
                            HUDPos = new Vector2(850 + 60, 235);
                            spriteBatch.DrawString(gameStentiga54, output, HUDPos, new Color((byte)202, (byte)82, (byte)82), 0.0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);

                            spriteBatch.DrawString(gameMiramonte26, "Time", new Vector2(938, 266), Color.Black);
                            output = disTimer.ToString();
                            HUDOrigin = gameMiramonte34.MeasureString(output) / 2;
                            HUDPos = new Vector2(935 + 35, 325);

                            if (curLevelTimer <= 10)
                            {
                                spriteBatch.DrawString(gameMiramonte34, output, HUDPos, Color.Red, 0.0f, HUDOrigin, 1.25f, SpriteEffects.None, 0.5f);
                            }
                            else
                            {
                                spriteBatch.DrawString(gameMiramonte34, output, HUDPos, new Color((byte)81, (byte)130, (byte)163), 0.0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);
                            }

                            spriteBatch.DrawString(gameMiramonte26, "Level", new Vector2(810, 266), Color.Black);
                            output = _level.ToString();
                            HUDOrigin = gameMiramonte34.MeasureString(output) / 2;
                            HUDPos = new Vector2(780 + 65, 325);
                            spriteBatch.DrawString(gameMiramonte34, output, HUDPos, new Color((byte)144, (byte)125, (byte)18), 0.0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);
                        }

                        if (ScreenManager.gameSettings.gameMode == 1)
                        {
                            spriteBatch.DrawString(gameMiramonte26, "Time", new Vector2(880, 163), Color.Black);
                            output = disTimer.ToString();
                            HUDOrigin = gameFont.MeasureString(output) / 2;
                            HUDPos = new Vector2(850 + 60, 235);
                            if (curLevelTimer <= 10)
                            {
                                spriteBatch.DrawString(gameFont, output, HUDPos, Color.Red, 0.0f, HUDOrigin, 1.3f, SpriteEffects.None, 0.5f);
                            }
                            else
                            {
                                spriteBatch.DrawString(gameFont, output, HUDPos, new Color((byte)202, (byte)82, (byte)82), 0.0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);
                            }
                        }
                        #endregion

                        this._blocklist.ForEach(delegate(Block b)
                        {
                            b.DrawBlock(spriteBatch);
                        });
                        #endregion

                        #region Cursor Box
                        spriteBatch.Draw(Box, new Vector2(this.playFieldPosition.X + 32 * msx, this.playFieldPosition.Y + 32 * msy), Color.White);
                        #endregion

                        #region Selection Line and / or box selection
                        if (SelectionLineEnabled)
                        {
                            foreach (Vector2 v in pointsList)
                            {
                                spriteBatch.Draw(Point, new Vector2(v.X, v.Y), Color.Yellow);
                            }
                        }
                        #endregion

                        spriteBatch.Draw(Cursor, new Rectangle((int)this.mousePosition.X, (int)this.mousePosition.Y, 32, 32), new Rectangle(0, 0, 32, 32), Color.White, 0.0f, new Vector2(16f, 16f), SpriteEffects.None, 1f);

                        if (comboShatter == 2 || comboLabel == 2)
                        {
                            HUDOrigin = new Vector2(combo.Width / 2, combo.Height / 2);
                            HUDPos = new Vector2(300f, 300f);
                            spriteBatch.Draw(combo, HUDPos, new Rectangle(0, 0, combo.Width, combo.Height), new Color((byte)255, (byte)255, (byte)255, (byte)comboAlpha), comboRotation, HUDOrigin, comboScale, SpriteEffects.None, 0);
                        }

                        if (comboShatter == 3 || comboLabel == 3)
                        {
                            HUDOrigin = new Vector2(excellent.Width / 2, excellent.Height / 2);
                            HUDPos = new Vector2(300f, 300f);
                            spriteBatch.Draw(excellent, HUDPos, new Rectangle(0, 0, excellent.Width, excellent.Height), new Color((byte)255, (byte)255, (byte)255, (byte)comboAlpha), comboRotation, HUDOrigin, comboScale, SpriteEffects.None, 0);
                        }

                        if (comboShatter == 4 || comboLabel == 4)
                        {
                            HUDOrigin = new Vector2(spectacular.Width / 2, spectacular.Height / 2);
                            HUDPos = new Vector2(300f, 300f);
                            spriteBatch.Draw(spectacular, HUDPos, new Rectangle(0, 0, spectacular.Width, spectacular.Height), new Color((byte)255, (byte)255, (byte)255, (byte)comboAlpha), comboRotation, HUDOrigin, comboScale, SpriteEffects.None, 0);
                        }

                        if (comboShatter >= 5 || comboLabel >= 5)
                        {
                            HUDOrigin = new Vector2(kollectiv.Width / 2, kollectiv.Height / 2);
                            HUDPos = new Vector2(300f, 300f);
                            spriteBatch.Draw(kollectiv, HUDPos, new Rectangle(0, 0, kollectiv.Width, kollectiv.Height), new Color((byte)255, (byte)255, (byte)255, (byte)comboAlpha), comboRotation, HUDOrigin, comboScale, SpriteEffects.None, 0);
                        }

                        // Ends the batch drawn into rTarg, so the capture is complete before it is
                        // read.
                        spriteBatch.End();

                        #region pause overlay methods
                        this.ScreenManager.GraphicsDevice.SetRenderTarget(bloomTarg);
                        this.ScreenManager.GraphicsDevice.Clear(Color.Black);
                        // Effect settings for the downsample; Math.Cos(0) * 0.5 + 0.5 is 1, so
                        // alpha is 1.
                        this.bloomatic.Parameters["mag"].SetValue(0.0069f);
                        this.bloomatic.Parameters["alpha"].SetValue((float)(Math.Cos(0) * 0.5 + 0.5));
                        this.bloomatic.Parameters["hirange"].SetValue(false);


                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, null, null, null, this.bloomatic);

                        EffectPass currentPass = this.bloomatic.CurrentTechnique.Passes[0];
                        currentPass.Apply();

                        // Shrinks the 1280-by-720 region of the capture into the 256-by-256 target
                        // through the effect.
                        spriteBatch.Draw(this.rTarg, new Rectangle(0, 0, 256, 256), new Rectangle(0, 0, 1280, 720), Color.White);

                        spriteBatch.End();

                        // Back on the back buffer: the sharp capture is drawn first, then the
                        // blurred image stretched over it with alpha blending. This last batch
                        // stays open and is ended after the tutorial section.
                        this.ScreenManager.GraphicsDevice.SetRenderTarget(null);
                        spriteBatch.Begin();
                        spriteBatch.Draw(this.rTarg, new Rectangle(0, 0, 1280, 720), new Rectangle(0, 0, 1280, 720), Color.White);

                        spriteBatch.End();
                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
                        spriteBatch.Draw(this.bloomTarg, new Rectangle(0, 0, 1280, 720), Color.White);

                        this.pausePass = true;
                        this.AlreadyBlurred = true;
                        // Keeps the blurred target for the later frames of this pause.
                        blurredPausePage = this.bloomTarg;
                        #endregion
                    }
                    else
                    {
                        // Later paused frames draw the stored blur stretched to the screen, with
                        // the shared pause overlay on top.
                        spriteBatch.Draw(blurredPausePage, new Rectangle(0, 0, 1280, 720), new Rectangle(0, 0, 256, 256), Color.White);
                        spriteBatch.Draw(KollectivXbox360.ScreenManager.pausePage, Vector2.Zero, Color.White);
                    }

                    #endregion
                    break;
                case GameState.TrialOver:
                    // Trial over requests a music fade from Draw, then shows the trial-over image.
                    this.FadeOutMusic = true;

                    spriteBatch.Draw(trialOver, Vector2.Zero, Color.White);
                    break;
            }

            #region Draw Tutorial Stuff

            // Tutorial drawing, also used during TempPause: captions, the Task N Of 8 counter,
            // alarm warnings, the board for tasks 1 to 5, moving blocks, the cursor box and combo
            // art.
            if (currentState == GameState.Tutorial || currentState == GameState.TempPause)
            {
                output = this.taskTitleLine1[this.currentTask];

                HUDOrigin = gameMiramonte26.MeasureString(output) / 2;
                HUDPos = new Vector2(900 + 25, 88);
                spriteBatch.DrawString(gameMiramonte26, output, HUDPos, new Color((byte)99, (byte)156, (byte)99), 0.0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);

                output = this.taskTitleLine2[this.currentTask];

                HUDOrigin = gameMiramonte26.MeasureString(output) / 2;
                HUDPos = new Vector2(900 + 10, 100 + 23);
                spriteBatch.DrawString(gameMiramonte26, output, HUDPos, new Color((byte)99, (byte)156, (byte)99), 0.0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);

                spriteBatch.DrawString(gameMiramonte26, "Task", new Vector2(840 + 40, 160 + 3), Color.Black);

                spriteBatch.DrawString(gameMiramonte26, "Of", new Vector2(935 + 20, 261 + 5), Color.Black);

                // Shown as 1 to 8 for task indices 0 to 7.
                output = (this.currentTask + 1).ToString();
                HUDOrigin = gameStentiga54.MeasureString(output) / 2;
                HUDPos = new Vector2(900 + 10, 223 + 12);
                spriteBatch.DrawString(gameStentiga54, output, HUDPos, new Color((byte)202, (byte)82, (byte)82), 0.0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);

                output = this.totalTasks.ToString();
                HUDOrigin = gameMiramonte34.MeasureString(output) / 2;
                HUDPos = new Vector2(950 + 20, 315 + 10);
                spriteBatch.DrawString(gameMiramonte34, output, HUDPos, new Color((byte)81, (byte)130, (byte)163), 0.0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);

                if (playFieldAlarm)
                {
                    bX = (GridSize - this.playFieldSize) / 2;
                    eX = bX + playFieldSize - 1;

                    yP = (GridSize - this.playFieldSize) / 2;
                    int lastRow = yP + (playFieldSize - 1);


                    for (int x = bX; x < eX + 1; x++)
                    {
                        for (int y = yP; y < lastRow + 1; y++)
                        {
                            if (this.blockArray[x, y] != 100)
                            {
                                if (x == bX ||
                                    x == eX ||
                                    y == yP ||
                                    y == lastRow)
                                {
                                    spriteBatch.Draw(warningBlock, new Vector2(this.playFieldPosition.X + 32 * x + 16, this.playFieldPosition.Y + 32 * y + 16), new Rectangle(0, 0, 32, 32), Color.White, this.warningBlockAlarmRotation, new Vector2(16f, 16f), 1.5f, SpriteEffects.None, 0.5f);
                                }
                            }
                        }
                    }
                }
                #region Draw Blocks

                // The board is drawn only for tasks 1 to 5; task 0 and the last two tasks show no
                // blocks.
                if (currentTask > 0 && currentTask < 6)
                {
                    for (int x = 0; x < GridSize; x++)
                    {
                        for (int y = 0; y < GridSize; y++)
                        {
                            this.DrawBlockPiece(this.blockArray[x, y], spriteBatch, x, y);
                        }
                    }
                }

                this._blocklist.ForEach(delegate(Block b)
                {
                    b.DrawBlock(spriteBatch);
                });

                if (currentTask > 0)
                {
                    bX = (GridSize - this.playFieldSize) / 2;
                    eX = bX + playFieldSize - 1;

                    yP = (GridSize - this.playFieldSize) / 2;
                    int lastRow = yP + (playFieldSize - 1);

                    if (msx >= bX && msx <= eX && msy >= yP && msy <= lastRow)
                    {
                        spriteBatch.Draw(Box, new Vector2(this.playFieldPosition.X + 32 * msx, this.playFieldPosition.Y + 32 * msy), Color.White);
                    }
                }
                #endregion

                #region Remaining Bits

                if (comboShatter == 2 || comboLabel == 2)
                {
                    HUDOrigin = new Vector2(combo.Width / 2, combo.Height / 2);
                    HUDPos = new Vector2(433f, 370f);
                    spriteBatch.Draw(combo, HUDPos, new Rectangle(0, 0, combo.Width, combo.Height), new Color((byte)255, (byte)255, (byte)255, (byte)comboAlpha), comboRotation, HUDOrigin, comboScale, SpriteEffects.None, 0);
                }

                if (comboShatter == 3 || comboLabel == 3)
                {
                    HUDOrigin = new Vector2(excellent.Width / 2, excellent.Height / 2);
                    HUDPos = new Vector2(433f, 370f);
                    spriteBatch.Draw(excellent, HUDPos, new Rectangle(0, 0, excellent.Width, excellent.Height), new Color((byte)255, (byte)255, (byte)255, (byte)comboAlpha), comboRotation, HUDOrigin, comboScale, SpriteEffects.None, 0);
                }

                if (comboShatter == 4 || comboLabel == 4)
                {
                    HUDOrigin = new Vector2(spectacular.Width / 2, spectacular.Height / 2);
                    HUDPos = new Vector2(433f, 370f);
                    spriteBatch.Draw(spectacular, HUDPos, new Rectangle(0, 0, spectacular.Width, spectacular.Height), new Color((byte)255, (byte)255, (byte)255, (byte)comboAlpha), comboRotation, HUDOrigin, comboScale, SpriteEffects.None, 0);
                }

                if (comboShatter >= 5 || comboLabel >= 5)
                {
                    HUDOrigin = new Vector2(kollectiv.Width / 2, kollectiv.Height / 2);
                    HUDPos = new Vector2(433f, 370f);
                    spriteBatch.Draw(kollectiv, HUDPos, new Rectangle(0, 0, kollectiv.Width, kollectiv.Height), new Color((byte)255, (byte)255, (byte)255, (byte)comboAlpha), comboRotation, HUDOrigin, comboScale, SpriteEffects.None, 0);
                }

                #endregion

                output = "Total Movement: " + this.totalCursorMovement.ToString();
                HUDOrigin = gameMiramonte26.MeasureString(output) / 2;
                HUDPos = new Vector2(10f, 10f);
            }

             // Closes whichever batch is still open: the main one, or on the first paused frame
             // the blend batch begun during the capture.
             spriteBatch.End();

             // Particles and the spinning cursor are drawn after the sprite batch so they appear
             // above it, and only for tasks 0 to 5; the cursor only in the Tutorial state.
             if (this.currentTask < 6)
             {
                 this.pSystemManager.DrawAllParticleSystems();
                 spriteBatch.Begin();
                 if (currentState == GameState.Tutorial)
                 {
                     spriteBatch.Draw(Cursor, new Rectangle((int)this.mousePosition.X, (int)this.mousePosition.Y, 32, 32), new Rectangle(0, 0, 32, 32), Color.White, this.cursorRotation, new Vector2(16f, 16f), SpriteEffects.None, 1f);
                 }
                 spriteBatch.End();
             }
            #endregion

            // If the game is transitioning on or off, fade it out to black.
            if (TransitionPosition > 0.0f)
            {
                this.ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
            }
        }

        /// <summary>
        /// Draws one cell at its top-left pixel: codes 1 to 7 use block images 0 to 6, codes 10 to
        /// 14 the special images, and 100 a faint field tile at alpha 65. Codes 0, 8, 9 and any
        /// other value draw nothing.
        /// </summary>
        public void DrawBlockPiece(int typ, SpriteBatch spriteBatch, int x, int y)
        {
            switch (typ)
            {
                case 1:
                    spriteBatch.Draw(KollectivXbox360.ScreenManager.block[0], new Vector2(this.playFieldPosition.X + 32 * x, this.playFieldPosition.Y + 32 * y), Color.White);
                    break;
                case 2:
                    spriteBatch.Draw(KollectivXbox360.ScreenManager.block[1], new Vector2(this.playFieldPosition.X + 32 * x, this.playFieldPosition.Y + 32 * y), Color.White);
                    break;
                case 3:
                    spriteBatch.Draw(KollectivXbox360.ScreenManager.block[2], new Vector2(this.playFieldPosition.X + 32 * x, this.playFieldPosition.Y + 32 * y), Color.White);
                    break;
                case 4:
                    spriteBatch.Draw(KollectivXbox360.ScreenManager.block[3], new Vector2(this.playFieldPosition.X + 32 * x, this.playFieldPosition.Y + 32 * y), Color.White);
                    break;
                case 5:
                    spriteBatch.Draw(KollectivXbox360.ScreenManager.block[4], new Vector2(this.playFieldPosition.X + 32 * x, this.playFieldPosition.Y + 32 * y), Color.White);
                    break;
                case 6:
                    spriteBatch.Draw(KollectivXbox360.ScreenManager.block[5], new Vector2(this.playFieldPosition.X + 32 * x, this.playFieldPosition.Y + 32 * y), Color.White);
                    break;
                case 7:
                    spriteBatch.Draw(KollectivXbox360.ScreenManager.block[6], new Vector2(this.playFieldPosition.X + 32 * x, this.playFieldPosition.Y + 32 * y), Color.White);
                    break;
                case 10:
                    spriteBatch.Draw(KollectivXbox360.ScreenManager.Torpedo, new Vector2(this.playFieldPosition.X + 32 * x, this.playFieldPosition.Y + 32 * y), Color.White);
                    break;
                case 11:
                    spriteBatch.Draw(KollectivXbox360.ScreenManager.ColorBomb, new Vector2(this.playFieldPosition.X + 32 * x, this.playFieldPosition.Y + 32 * y), Color.White);
                    break;
                case 12:
                    spriteBatch.Draw(KollectivXbox360.ScreenManager.ClusterBomb, new Vector2(this.playFieldPosition.X + 32 * x, this.playFieldPosition.Y + 32 * y), Color.White);
                    break;
                case 13:
                    spriteBatch.Draw(KollectivXbox360.ScreenManager.Randomizer, new Vector2(this.playFieldPosition.X + 32 * x, this.playFieldPosition.Y + 32 * y), Color.White);
                    break;
                case 14:
                    spriteBatch.Draw(KollectivXbox360.ScreenManager.StickyBomb, new Vector2(this.playFieldPosition.X + 32 * x, this.playFieldPosition.Y + 32 * y), Color.White);
                    break;
                case 100:
                    spriteBatch.Draw(PlayArea, new Vector2(this.playFieldPosition.X + 32 * x, this.playFieldPosition.Y + 32 * y), new Color((byte)255, (byte)255, (byte)255, (byte)65));
                    break;
                case 8:
                case 9:
                    break;
            }
        }
        
#endregion
    }
}
