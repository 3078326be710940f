using System;
using System.Threading;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;


namespace KollectivXbox360
{
    /// <summary>
    /// This screen implements the actual game logic.
    /// </summary>
    class GameplayScreen : GameScreen
    {        
        /// <summary>
        /// Update, HandleInput and Draw all read these states through the static currentState, and
        /// Update's switch decides each move from one to the next.
        /// </summary>
        public enum GameState
        {
            /// <summary>
            /// Fades the ready image in and out over readyDelay, then plays the begin sound and
            /// switches to StatePlaying.
            /// </summary>
            StateReady,
            /// <summary>
            /// The only state in which blocks spawn and move, the timer runs, the gamepad and
            /// keyboard slide lines and matches are scored.
            /// </summary>
            StatePlaying,
            StateTimeOut,
            /// <summary>
            /// Entered from StatePlaying when _blocks reaches zero in mode 0; clears the play
            /// square one cell per frame, then waits 2.15 seconds before StateEndOfLevel.
            /// </summary>
            StateLevelComplete,
            /// <summary>
            /// Adds popped blocks and leftover seconds to the score, then raises _level, builds the
            /// next level and returns to StateReady, or ends a trial.
            /// </summary>
            StateEndOfLevel,
            /// <summary>
            /// Reached when the timer runs out or the play area grows to 16; waits three seconds,
            /// then opens the high-score screen or, in a trial, the trial screen.
            /// </summary>
            StateGameOver,
            /// <summary>
            /// Set by HandleInput on the pause button or a lost controller; Draw blurs the frame
            /// once, then Update pushes the pause screen and later resumes play.
            /// </summary>
            StatePausing,
            StateAddScore,
            /// <summary>
            /// Set by the constructor; Update leaves it only after LoadContent has raised
            /// initialContentLoad.
            /// </summary>
            StateLoading,
            /// <summary>
            /// Does nothing in Update or Draw.
            /// </summary>
            Test,
            /// <summary>
            /// Shows the trial image, and HandleInput waits for a menu select or cancel before
            /// going back to the main menu.
            /// </summary>
            TrialOver
        }

        /// <summary>
        /// Created on the first LoadContent from the game's services, rooted at Content;
        /// UnloadContent releases everything loaded through it.
        /// </summary>
        ContentManager content;
        /// <summary>
        /// Font for the timer digits in mode 1.
        /// </summary>
        SpriteFont gameFont;

        /// <summary>
        /// Owns every particle system added in LoadContent. Update advances them only while the
        /// screen is active, Draw renders them after the main sprite batch ends, and UnloadContent
        /// destroys them all.
        /// </summary>
        DPSF.ParticleSystemManager pSystemManager = new DPSF.ParticleSystemManager();
        /// <summary>
        /// Burst for each matched block or colour-bomb target that is cleared; its colour
        /// properties are rewritten before each use to suit the cleared colour and the effects
        /// setting.
        /// </summary>
        DPSF.ParticleSystems.BlockClearSystem pBlockClearSystem;
        /// <summary>
        /// Switched on only while StateLevelComplete empties the play square.
        /// </summary>
        DPSF.ParticleSystems.EndLevelBlockClear pEndLevelBlockClearSystem;
        /// <summary>
        /// Sparks that run around the locked row or column, placed from pointsList by
        /// updateSelectionLine.
        /// </summary>
        DPSF.ParticleSystems.LineSelectionSystem pLineSelectionSystem;
        /// <summary>
        /// Emits a trail at the cursor on every second playing frame.
        /// </summary>
        DPSF.ParticleSystems.CursorSystem pCursorSystem;
        /// <summary>
        /// Marks cells whose colour a randomizer special is about to change.
        /// </summary>
        DPSF.ParticleSystems.BlockTransformSystem pBlockTransformSystem;
        /// <summary>
        /// Emitted on each cell cleared by a code-10 bomb.
        /// </summary>
        DPSF.ParticleSystems.BlockExplosionSystem pBlockExplosionSystem;
        /// <summary>
        /// Smoke over the nine cells around a code-12 bomb.
        /// </summary>
        DPSF.ParticleSystems.SmokeSystem pSmokeSystem;
                
        /// <summary>
        /// Raised at the end of LoadContent; StateLoading waits for it before building the first
        /// level.
        /// </summary>
        bool initialContentLoad = false;

        //Font names
        SpriteFont scoreFontLarge;
        //Textures
        Texture2D trialOver;
        //Textures
        Texture2D[] gameBackgrounds = new Texture2D[16];

        #region bloom
        /// <summary>
        /// Shader used only in the one-time pause blur pass in Draw.
        /// </summary>
        Effect bloomatic;
        /// <summary>
        /// rTarg receives the whole frame on the first pause frame and keeps its contents across
        /// target switches; bloomTarg is the 256x256 downsampled, shaded copy that becomes the
        /// blurred pause backdrop.
        /// </summary>
        RenderTarget2D rTarg, bloomTarg;
        #endregion
        
        //Positioning and Scaling
        int pointsPositionOne = 0;
        /// <summary>
        /// pointsPositionOne and pointsPositionTwo index pointsList. They start half the outline
        /// apart and each advances pointsListSkip points per frame, so two sparks chase each other
        /// around the selected line.
        /// </summary>
        int pointsPositionTwo = 0;        
        /// <summary>
        /// Picks the row or column for each incoming block in AddNewBlock.
        /// </summary>
        Random random = new Random();
        /// <summary>
        /// Pixel points around the locked row or column, one per pixel, built clockwise by
        /// updateSelectionLine.
        /// </summary>
        List<Vector2> pointsList = new List<Vector2>();
        /// <summary>
        /// Points both spark indices skip per frame; a larger value makes the sparks circle faster.
        /// </summary>
        int pointsListSkip = 3;
        /// <summary>
        /// Alpha of the combo label. It drops by 3 each playing frame from 255 and the label resets
        /// once it falls below 10, so one label lasts about 82 frames.
        /// </summary>
        int comboAlpha = 255;
        /// <summary>
        /// Scale of the combo label; it and comboRotation grow faster once the label is less than
        /// half opaque.
        /// </summary>
        float comboScale = 0.05f;        
        float comboRotation = 0.05f;
        /// <summary>
        /// Same pixel origin as playFieldPosition, so the level backdrop lines up with the grid.
        /// </summary>
        Vector2 backgroundPosition = new Vector2(133, 72);
        Vector2 where = Vector2.Zero;
        /// <summary>
        /// True while the outline in pointsList is current. It is cleared whenever the play area
        /// changes size or the drag button is released, so updateSelectionLine rebuilds the outline
        /// for the new geometry.
        /// </summary>
        bool SelectionLineEnabled = false;

        //Game vars
        int keyDelay = 5;
        /// <summary>
        /// Running score; matches, combos and the end-of-level tally add to it, and game over
        /// passes it to the high-score screen.
        /// </summary>
        int _score = 0;
        /// <summary>
        /// Current level, starting at 1; it sets the timer, target count, block speed, spawn
        /// interval, play-area size, backdrop and trial limit.
        /// </summary>
        int _level = 1;
        /// <summary>
        /// Matched groups still needed to finish a mode 0 level. NextLevel sets it to 1 + 2 * level
        /// (3 on level 1), and RemoveMatches subtracts one per group, not one per block.
        /// </summary>
        int _blocks = 0;
        /// <summary>
        /// Whole seconds of _timer, refreshed each playing frame; StateEndOfLevel then counts it
        /// down one per frame for the time bonus.
        /// </summary>
        int curLevelTimer = 100;
        /// <summary>
        /// Seconds until the next incoming block; when it reaches zero Update refills it from the
        /// level or the match count.
        /// </summary>
        double _blocktimer = 3.00;
        /// <summary>
        /// Level countdown in seconds. Frame time reduces it and matches refill it, up to 100 in
        /// mode 0 and 180 in mode 1.
        /// </summary>
        double _timer = 0;        
        /// <summary>
        /// _popBlockX and _popBlockY give the next cell StateLevelComplete clears; the flags below
        /// record whether popping has started, finished and reached its closing delay.
        /// </summary>
        int _popBlockX = 0;
        int _popBlockY = 0;
        bool _popBlocks = false;
        bool _popBlocksDone = false;
        bool _popDelay = false;
        /// <summary>
        /// Cells that still held a block when the level-complete pop reached them; the tally pays
        /// 10 points for each.
        /// </summary>
        int _blocksPopped = 0;
        /// <summary>
        /// Groups cleared this level. NextLevel resets it, and it drives mode 1 scoring, the mode 1
        /// block speed and the spawn interval outside mode 0.
        /// </summary>
        int _totalMatches = 0;
        /// <summary>
        /// Virtual cursor in screen pixels. The left thumbstick moves it, and it is clamped to the
        /// grid's pixel area every playing frame.
        /// </summary>
        Vector2 mousePosition = new Vector2(420, 360);
        /// <summary>
        /// Pixels per frame at full stick tilt; reset to 4 each frame and changed to 3 or 5 by the
        /// cursor-speed setting.
        /// </summary>
        float gamePadCursorSpeed = 4.0f;
        /// <summary>
        /// Copied from the settings in the constructor; while it is false no slide locks a line and
        /// no outline is built.
        /// </summary>
        bool lineLockingEnabled = true;
        /// <summary>
        /// Static, so every instance sees the same phase; the constructor sets it back to
        /// StateLoading.
        /// </summary>
        public static GameState currentState = GameState.StatePlaying;
        /// <summary>
        /// paused records that the pause screen has been pushed; pausePass is set by Draw once the
        /// blurred frame exists, and Update waits for it before pushing the pause screen.
        /// </summary>
        bool paused = false;
        bool pausePass = false;
        /// <summary>
        /// Seconds spent in StateGameOver; the session ends once it passes 3.
        /// </summary>
        float gameOverDelay = 0.0f;
        /// <summary>
        /// Static guard so the game-over sound starts only once; cleared when the game-over delay
        /// ends.
        /// </summary>
        public static bool gameOverPlaying = false;     
        /// <summary>
        /// Static flag that mirrors whether the looped alarm instance is playing, so Play and Stop
        /// are called once per change.
        /// </summary>
        public static bool alarmSoundPlaying = false;
      
        /// <summary>
        /// Grid column and row under the cursor, kept within 0 to 17; a slide with no locked line
        /// acts on this cell's row or column.
        /// </summary>
        int msx, msy;
        /// <summary>
        /// Stick movement added up since the drag button was pressed or since the last slide; a
        /// slide fires once the total passes slideSensitivity in either direction.
        /// </summary>
        int mouseDragX = 0;
        int mouseDragY = 0;
        /// <summary>
        /// Whether A is held (this field) or X is held (next); while either is held, the stick
        /// feeds the drag totals instead of moving the cursor freely.
        /// </summary>
        bool gamePadButtonOnePressed = false;
        bool gamePadButtonTwoPressed = false;
        /// <summary>
        /// Stick offset for the current frame; the drag step uses it and then sets it to zero.
        /// </summary>
        float thumbXSpeed = 0;
        float thumbYSpeed = 0;
        /// <summary>
        /// True while A or X is held; Update skips DecreasePlayFieldSize during a drag so the play
        /// area does not shrink under the player's line.
        /// </summary>
        bool dragging = false;      
        /// <summary>
        /// Set after a horizontal slide (X lock) or a vertical slide (Y lock) when line locking is
        /// on; each one blocks slides along the other axis until the button is released.
        /// </summary>
        bool mouseDragXLock = false;
        bool mouseDragYLock = false;
        /// <summary>
        /// Row (lockYPos) or column (lockXPos) that a locked drag keeps acting on; 0 means no lock.
        /// The play area never reaches index 0, because its start index stays at least 1 while the
        /// size is below 16.
        /// </summary>
        int lockXPos = 0;
        int lockYPos = 0;
        /// <summary>
        /// Seconds left in StateReady; set back to 3.9 each time play starts.
        /// </summary>
        float readyDelay = 3.9f;
        
        //CONST VARIABLES
        const int GridSize = 18;        
        
        //Coordinates    
        Vector2 cursorPosition = new Vector2(0, 0);
        /// <summary>
        /// Screen pixel of grid cell (0,0). Cell (x,y) is drawn at this point plus (32x, 32y), and
        /// every pixel-to-cell conversion subtracts it.
        /// </summary>
        Vector2 playFieldPosition = new Vector2(133, 72);
        /// <summary>
        /// Side of the centred play square in cells. It only changes by two, so it stays even, and
        /// the square spans (18 - size) / 2 up to that plus size - 1, for example 7 to 10 at size
        /// 4.
        /// </summary>
        int playFieldSize = 4;
        /// <summary>
        /// End-exclusive bounds of the play square, computed in StateLevelComplete for the pop
        /// pattern.
        /// </summary>
        int bX = 0;
        int eX = 0;
        int bY = 0;
        int eY = 0;

        //Timer
        float timeElapsed = 0;

        //Block Debug
        int[] blockDebug = new int[6];
        /// <summary>
        /// Scratch values written inside the per-block lambdas: testx and testy are the cell that a
        /// block's top-left pixel falls in, px and py are its pixel position, and ta and tb are the
        /// two cells compared for landing.
        /// </summary>
        int testx = 0;
        int testy = 0;
        int px = 0;
        int py = 0;
        int ta = 0;
        int tb = 0;

        //HUD        
        int arrowPosition = 0;
        /// <summary>
        /// Group count copied from comboShatter for the combo label and its bonus. It is only
        /// written while it is 0, so a running label is not replaced.
        /// </summary>
        int comboLabel = 0;
        /// <summary>
        /// Groups cleared by the latest RemoveMatches call; reset at the start of each call.
        /// </summary>
        int comboShatter = 0;
        /// <summary>
        /// Set once the combo sound and bonus for comboLabel have been applied, so each happens
        /// once per label.
        /// </summary>
        bool labelPlaying = false;

        //Triggers
        bool playFieldAlarm = false;

        //Timer alarm
        bool triggerTimerAlarm = false;
        /// <summary>
        /// Last whole second that sounded a tick; while the alarm is armed, a tick plays each time
        /// curLevelTimer drops below it.
        /// </summary>
        int previousTimer = 0;
    
        /// <summary>
        /// Step of the end-of-level tally: 0 waits through the intro, 1 is ready to count a popped
        /// block, 2 pauses between pings, 3 counts down seconds, and 4 means finished.
        /// </summary>
        int endoflevelstate = 0;

        //Background Scaling
        int currentBg = 0;
        /// <summary>
        /// Seconds accumulator shared by the level-complete delay and the tally steps; each step
        /// resets it when it changes.
        /// </summary>
        float counter = 0f;    

        //Array
        public static Random rand = new Random();    
        /// <summary>
        /// Static generators: rand feeds RandomBetween, and NextRand feeds the initial grid and the
        /// edge and colour of incoming blocks.
        /// </summary>
        public static Random NextRand = new Random();
        /// <summary>
        /// Main grid: 0 outside the play area, 100 empty inside it, 1–7 colours, 10–14 specials.
        /// Loops cover 0 to 17; the 19-wide array also admits index 18, which the bomb bound test
        /// allows.
        /// </summary>
        int[,] blockArray = new int[19,19];                
        /// <summary>
        /// Copy of blockArray taken by InitializeTestGrid, so the static match search works on one
        /// snapshot.
        /// </summary>
        static int[,] Colors = new int[GridSize, GridSize];
        /// <summary>
        /// Cells already claimed by a search; cleared together with Match at the start of each
        /// FindMatches.
        /// </summary>
        static bool[,] Visited = new bool[GridSize, GridSize];
        static bool[,] Match = new bool[GridSize, GridSize];
        /// <summary>
        /// Groups found by the last FindMatches that were large enough to clear; SetMatches and
        /// both remove methods read them.
        /// </summary>
        static List<List<Point>> Matches = new List<List<Point>>();
        
        //Keyboard input
        int keyCounter = 0;
        /// <summary>
        /// Blocks in flight toward the play area. AddNewBlock adds only while fewer than 6 are
        /// listed, and landing or leaving the screen removes them.
        /// </summary>
        List<Block> _blocklist = new List<Block>();
        
        //Score
        string output;
        /// <summary>
        /// Scratch origin and position for centred HUD text and images.
        /// </summary>
        Vector2 HUDOrigin;
        Vector2 HUDPos;

        //Textures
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

        //Sounds
        SoundEffect[] blockShatter = new SoundEffect[6];
        /// <summary>
        /// blockShatter holds six variants that PlayBlockShatter picks from at random.
        /// </summary>
        bool blockShatterPlaying = false;
        SoundEffect[] gameTrack = new SoundEffect[5];
        bool gameTrackPlaying = false;
        int currentTrackPlaying = 0;
        int previousTrackPlaying = 0;
        /// <summary>
        /// Looping music instance made by PlayGameTrack; NextLevel disposes the previous one before
        /// starting a new track.
        /// </summary>
        SoundEffectInstance gameTrackInstance;
        /// <summary>
        /// Volume ramped by FadeInTrack and FadeOutTrack. A finished fade-out leaves it at 0, which
        /// is where the next fade-in starts.
        /// </summary>
        float currentGameTrackVolume;        
        SoundEffect levelCompleteSound;
        bool levelCompleteSoundPlaying = false;
        /// <summary>
        /// Flags checked at the top of every active Update; each runs its fade step once per frame
        /// until the fade completes and clears the flag.
        /// </summary>
        bool FadeOutMusic = false;
        bool FadeInMusic = false;              
        SoundEffect gameOverSound;
        bool gameOverSoundPlaying = false;
       
        SoundEffect slideBlockSound;
        bool slideBlockSoundPlaying = false;
        SoundEffect beginSound;
        bool beginSoundPlaying = false;
        SoundEffect[] comboSounds = new SoundEffect[4];
        bool comboSoundsPlayed = false;
        SoundEffect alarmWarningSound;
        /// <summary>
        /// Single looped instance for the play-area alarm, started and stopped as playFieldSize
        /// crosses 12.
        /// </summary>
        SoundEffectInstance alarmWarningSoundInstance;
        SoundEffect timerAlarmSound;
        bool timerAlarmSoundPlaying = false;

        //Fade
        int readyAlpha = 0;
        /// <summary>
        /// Cursor spin in radians, advanced about one turn per second and wrapped.
        /// </summary>
        float cursorRotation = 0.0f;
        /// <summary>
        /// Spin of the warning overlays, a quarter turn per second while the alarm is on.
        /// </summary>
        float warningBlockAlarmRotation = 0.0f;

        //In-game Backgrounds
        Texture2D mainGameBackground;
        /// <summary>
        /// Placeholder texture until the first pause, when Draw points this field at bloomTarg;
        /// later pause frames draw it instead of rendering the scene again.
        /// </summary>
        Texture2D blurredPausePage;
        /// <summary>
        /// Overlay drawn on occupied border cells while the alarm is on.
        /// </summary>
        Texture2D warningBlock;

        //Font names
        SpriteFont gameMiramonte26;
        SpriteFont gameStentiga54;
        SpriteFont gameMiramonte34;
        SpriteFont debugFont;

        /// <summary>
        /// True once the pause blur has been rendered for the current pause; cleared when play
        /// resumes, so the next pause captures a fresh frame.
        /// </summary>
        bool AlreadyBlurred = false;

        /// <summary>
        /// Drag distance needed per slide: 24 by default, 14 for sensitivity setting 0 and 34 for
        /// setting 2, applied again each playing frame.
        /// </summary>
        int slideSensitivity = 24;

        /// <summary>
        /// Flipped each playing frame, so the cursor system gets one particle every second frame.
        /// </summary>
        bool addCursorParticles = true;
        
        /// <summary>
        /// Constructor.
        /// </summary>
        public GameplayScreen()
        {
            // The screen fades in over 1.5 seconds and out over 0.5 seconds.
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
                        
            // Read only here, so a change to the line-locking setting takes effect from the next
            // game.
            lineLockingEnabled = ScreenManager.gameSettings.lineLocking;
            
            // Sets the shared static state back, so a new game begins by waiting for LoadContent.
            currentState = GameState.StateLoading;

        }

        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {                               
        
            // The content manager is created once, so a repeated LoadContent reuses it. Everything
            // below must finish before Update leaves StateLoading.
            if (content == null)
            {
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            }

            debugFont = content.Load<SpriteFont>("spritefonts/miramonte18");

            warningBlock = content.Load<Texture2D>("textures/game/warningblock");

            // Every particle system follows the same order: create it, register it with the
            // manager so it is updated and drawn, AutoInitialize it with the device and content,
            // then park its emitter at the origin. Emitters are moved to a cell centre right
            // before each AddParticles call.
            pBlockClearSystem = new DPSF.ParticleSystems.BlockClearSystem(ScreenManager.Game);
            pSystemManager.AddParticleSystem(pBlockClearSystem);
            pBlockClearSystem.AutoInitialize(ScreenManager.GraphicsDevice, content);
            pBlockClearSystem.Emitter.PositionData.Position = new Vector3(0, 0, 0);
            pBlockClearSystem.Enabled = true;
            pBlockClearSystem.Visible = true;           

            pSmokeSystem = new DPSF.ParticleSystems.SmokeSystem(ScreenManager.Game);
            pSystemManager.AddParticleSystem(pSmokeSystem);
            pSmokeSystem.AutoInitialize(ScreenManager.GraphicsDevice, content);
            pSmokeSystem.Emitter.PositionData.Position = new Vector3(0, 0, 0);
            pSmokeSystem.Enabled = true;
            pSmokeSystem.Visible = true;

            pBlockExplosionSystem = new DPSF.ParticleSystems.BlockExplosionSystem(ScreenManager.Game);
            pSystemManager.AddParticleSystem(pBlockExplosionSystem);
            pBlockExplosionSystem.AutoInitialize(ScreenManager.GraphicsDevice, content);
            pBlockExplosionSystem.Emitter.PositionData.Position = new Vector3(0, 0, 0);
            pBlockExplosionSystem.Enabled = true;
            pBlockExplosionSystem.Visible = true;

            pBlockTransformSystem = new DPSF.ParticleSystems.BlockTransformSystem(ScreenManager.Game);
            pSystemManager.AddParticleSystem(pBlockTransformSystem);
            pBlockTransformSystem.AutoInitialize(ScreenManager.GraphicsDevice, content);
            pBlockTransformSystem.Emitter.PositionData.Position = new Vector3(0, 0, 0);
            pBlockTransformSystem.Enabled = true;
            pBlockTransformSystem.Visible = true;

            pEndLevelBlockClearSystem = new DPSF.ParticleSystems.EndLevelBlockClear(ScreenManager.Game);
            pSystemManager.AddParticleSystem(pEndLevelBlockClearSystem);
            pEndLevelBlockClearSystem.AutoInitialize(ScreenManager.GraphicsDevice, content);
            // Starts disabled and hidden; StateLevelComplete switches it on for the pop and off
            // again before the tally.
            pEndLevelBlockClearSystem.Enabled = false;
            pEndLevelBlockClearSystem.Visible = false;
            pEndLevelBlockClearSystem.Emitter.PositionData.Position = new Vector3(0, 0, 0);

            pLineSelectionSystem = new DPSF.ParticleSystems.LineSelectionSystem(ScreenManager.Game);
            pSystemManager.AddParticleSystem(pLineSelectionSystem);
            pLineSelectionSystem.AutoInitialize(ScreenManager.GraphicsDevice, content);
            pLineSelectionSystem.Visible = true;
            pLineSelectionSystem.Enabled = true;
            pLineSelectionSystem.Emitter.PositionData.Position = Vector3.Zero;

            pCursorSystem = new DPSF.ParticleSystems.CursorSystem(ScreenManager.Game);
            pSystemManager.AddParticleSystem(pCursorSystem);
            pCursorSystem.AutoInitialize(ScreenManager.GraphicsDevice, content);
            pCursorSystem.Visible = true;
            pCursorSystem.Enabled = true;
            pCursorSystem.Emitter.PositionData.Position = Vector3.Zero;

            //shader//                            
            rTarg = new RenderTarget2D(ScreenManager.GraphicsDevice, 2048, 2048, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8, 0, RenderTargetUsage.PreserveContents);
            // rTarg (above) is 2048 pixels square, so it can hold a 1280x720 frame, and it
            // preserves its contents; bloomTarg is the small target the blur shader draws into.
            bloomTarg = new RenderTarget2D(ScreenManager.GraphicsDevice, 256, 256, false, SurfaceFormat.Color, DepthFormat.None);
            bloomatic = content.Load<Effect>("Effects/bloomatic");
            // Blank 256x256 texture; after the first pause blur this field refers to bloomTarg
            // instead.
            blurredPausePage = new Texture2D(ScreenManager.GraphicsDevice, 256, 256);

            trialOver = content.Load<Texture2D>("textures/backgrounds/trialover");

            gameFont = content.Load<SpriteFont>("SpriteFonts/gamefont");
            scoreFontLarge = content.Load<SpriteFont>("SpriteFonts/scorefontlarge");
            gameMiramonte26 = content.Load<SpriteFont>("SpriteFonts/gameMiramonte26");
            gameStentiga54 = content.Load<SpriteFont>("SpriteFonts/gameStentiga54");
            gameMiramonte34 = content.Load<SpriteFont>("SpriteFonts/gameMiramonte34");

            // Sixteen level backdrops named background0 to background15; setBackgroundImage picks
            // the index.
            for (int i = 0; i < 16; i++)
            {
                gameBackgrounds[i] = content.Load<Texture2D>("textures/game/backgrounds/background" + i.ToString());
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
            ready = content.Load<Texture2D>("Textures/game/ready");
            mainGameBackground = content.Load<Texture2D>("textures/game/backgrounds/maingamebackground");


            // Six shatter variants; PlayBlockShatter picks index 0 to 5 at random.
            blockShatter[0] = content.Load<SoundEffect>("audio/sfx/blockshatter");
            blockShatter[1] = content.Load<SoundEffect>("audio/sfx/glass1");
            blockShatter[2] = content.Load<SoundEffect>("audio/sfx/glass2");
            blockShatter[3] = content.Load<SoundEffect>("audio/sfx/glass3");
            blockShatter[4] = content.Load<SoundEffect>("audio/sfx/glass4");
            blockShatter[5] = content.Load<SoundEffect>("audio/sfx/glass5");
        
            // Five music tracks; PlayGameTrack never picks the same one twice in a row.
            gameTrack[0] = content.Load<SoundEffect>("audio/music/track1");
            gameTrack[1] = content.Load<SoundEffect>("audio/music/track2");
            gameTrack[2] = content.Load<SoundEffect>("audio/music/track3");
            gameTrack[3] = content.Load<SoundEffect>("audio/music/track4");
            gameTrack[4] = content.Load<SoundEffect>("audio/music/track5");
            levelCompleteSound = content.Load<SoundEffect>("audio/sfx/levelcomplete");            
            gameOverSound = content.Load<SoundEffect>("audio/sfx/gameover");
            slideBlockSound = content.Load<SoundEffect>("audio/sfx/slide");
            beginSound = content.Load<SoundEffect>("audio/sfx/begin");

            // Voice lines for combos of 2, 3, 4 and 5 or more groups, in that order.
            comboSounds[0] = content.Load<SoundEffect>("audio/sfx/combo");
            comboSounds[1] = content.Load<SoundEffect>("audio/sfx/excellent");
            comboSounds[2] = content.Load<SoundEffect>("audio/sfx/spectacular");
            comboSounds[3] = content.Load<SoundEffect>("audio/sfx/kollectiv");

            alarmWarningSound = content.Load<SoundEffect>("audio/sfx/alarm");
            // One reusable looped instance, so the alarm can be paused, resumed and stopped.
            alarmWarningSoundInstance = alarmWarningSound.CreateInstance();
            alarmWarningSoundInstance.IsLooped = true;
            alarmWarningSoundInstance.Volume = ScreenManager.gameSettings.fxVolume;
        
            timerAlarmSound = content.Load<SoundEffect>("audio/sfx/timeralarm");

            // Blocks the loading thread for half a second before the load is marked complete.
            Thread.Sleep(500);

            // Lets StateLoading build the first level on its next Update.
            initialContentLoad = true;

            // Resets the game's elapsed-time counter, so the next Update does not treat the time
            // spent loading as one long frame.
            ScreenManager.Game.ResetElapsedTime();
            
        }

        /// <summary>
        /// Disposes the sound instances and effects, the render targets and the pause texture, then
        /// destroys the particle systems and unloads all content. The music instance is created by
        /// the first NextLevel, so this runs after a level has been built.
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

            // Loop bounds match the 6, 5 and 4 entries filled in LoadContent.
            for (int i = 0; i < 6; i++)
            {
                blockShatter[i].Dispose();
            }

            for (int i = 0; i < 5; i++)
            {
                gameTrack[i].Dispose();
            }

            for (int i = 0; i < 4; i++)
            {
                comboSounds[i].Dispose();
            }

            rTarg.Dispose();
            bloomTarg.Dispose();
            blurredPausePage.Dispose();

            pSystemManager.DestroyAllParticleSystems();

            content.Unload();
        }

        /// <summary>
        /// Returns a uniform float in [min, max). Callers cast the result to int, which truncates,
        /// so RandomBetween(1, 8) yields 1 to 7; for example, NextDouble 0.5 gives 4.5, which
        /// becomes 4.
        /// </summary>
        public static float RandomBetween(float min, float max)
        {
            return min + (float)rand.NextDouble() * (max - min);
        }

        #region PlayField     
        /// <summary>
        /// Builds a fresh level grid with no ready-made matches: clear the grid, fill the play
        /// square partly at random, silently remove matches, fill the holes, then silently remove
        /// matches again.
        /// </summary>
        void InitializePlayField()
        {
            // Clears indices 0 to 17; index 18 of the 19-wide array is left alone.
            for (int i = 0; i < GridSize; i++)
            {
                for (int j = 0; j < GridSize; j++)
                {
                    blockArray[i, j] = 0;
                }
            }

            // Offset of the centred square: (18 - 4) / 2 = 7 gives cells 7 to 10.
            int startPosition = (GridSize - playFieldSize) / 2;

            // A cell gets a colour when Next(100) exceeds 18 - 2 * size and otherwise starts
            // empty. Size 4 gives a threshold of 10, so 89 of 100 values colour the cell; size 6
            // gives 6, so 93 of 100 do.
            for (int y = startPosition; y < GridSize - startPosition; y++)
            {
                for (int x = startPosition; x < GridSize - startPosition; x++)

                    if (NextRand.Next(100) > GridSize - (playFieldSize * 2))
                    {
                        blockArray[x, y] = NextRand.Next(7) + 1;
                    }
                    else
                    {
                        blockArray[x, y] = 100;
                    }
            }

            // The first silent pass empties any groups the random fill created, with no score,
            // sound or particles.
            TestBlocks(true);

            // Every hole, whether from the fill or from the silent pass, gets a random colour from
            // 1 to 7.
            for (int y = startPosition; y < GridSize - startPosition; y++)
            {
                for (int x = startPosition; x < GridSize - startPosition; x++)
                {
                    if (blockArray[x, y] == 100)
                    {
                        blockArray[x, y] = NextRand.Next(7) + 1;
                    }
                }
            }

            // Second silent pass; any cells it clears stay empty (100) when the level starts.
            TestBlocks(true);           
        
        }

        /// <summary>
        /// Copies blockArray into Colors, so the search runs on a static snapshot.
        /// </summary>
        void InitializeTestGrid()
        {
            for (int i = 0; i < GridSize; i++)
                for (int j = 0; j < GridSize; j++)
                    Colors[i, j] = blockArray[i, j];
        }

        /// <summary>
        /// The match pipeline, used after every slide, on every playing frame and when building a
        /// level: snapshot, find groups, mark them, then clear them. silently picks a bare clear
        /// (no score, time, sound or effects) over the scored one.
        /// </summary>
        void TestBlocks(bool silently)
        {
            InitializeTestGrid();
            FindMatches();
            SetMatches();
            if (silently)
            {
                RemoveMatchesSilently();
            }
            else
            {
                RemoveMatches();
            }
        }

        /// <summary>
        /// Scans the whole grid every playing frame for codes 10 to 14 and triggers codes 10 to 13
        /// where they lie. A triggered cell is overwritten, so the same special does not fire
        /// twice. Code 14 is inside the scanned range but has no branch here and stays on the grid.
        /// </summary>
        void CheckForNewlyDroppedBombs()
        {     
            for (int x = 0; x < GridSize; x++)
            {
                for (int y = 0; y < GridSize; y++) 
                {
                    if (blockArray[x, y] >= 10 && blockArray[x, y] <= 14)
                    {
                        //bomb passes validation
                        if (blockArray[x, y] == 10)
                        {
                            // Code 10 empties every occupied cell in the square of nine around it,
                            // its own cell included. The bound test keeps indices from going below
                            // 0; index 18 still lies inside the 19-wide array.
                            ScreenManager.PlayExplosion();
                            //explosion clears a 3x3 area
                            for (int rx = x -1; rx < x + 2; rx++)
                            {
                                for (int ry = y -1; ry < y + 2; ry++)
                                {
                                    if (rx >= 0 && rx <= GridSize && ry >= 0 && ry <= GridSize)
                                    {
                                        // Only cells that hold something are cleared, so outside
                                        // cells (0) stay outside and empty cells get no particles.
                                        if (blockArray[rx, ry] != 0 && blockArray[rx, ry] != 100)
                                        {
                                            pBlockExplosionSystem.Emitter.PositionData.Position = new Vector3(playFieldPosition.X + (rx * 32) + 16, playFieldPosition.Y + (ry * 32) + 16, 0);
                                            pBlockExplosionSystem.AddParticles(15);
                                            blockArray[rx, ry] = 100;
                                        }
                                    }
                                }
                            }
                        }               
                        
                        if (blockArray[x, y] == 11)
                        {
                            //color bomb removes itself and all blocks of a random color in play area
                            PlayBlockShatter();
                            // The bomb cell is emptied before the colour draw, and the clear
                            // awards no score, time or group count.
                            blockArray[x, y] = 100;
                            //Random color selection for effects.
                            int randomBlock = (int)RandomBetween(1, 8);                          
                            
                            // With effects setting 0 the burst starts white; with setting 1 the
                            // switch below gives it an end-colour range for the chosen colour. All
                            // other burst properties keep whatever the last burst set.
                            if (KollectivXbox360.ScreenManager.gameSettings.blockVisualEffects == 0)
                            {
                                pBlockClearSystem.InitialProperties.StartColorMin = new Color(255, 255, 255);
                                pBlockClearSystem.InitialProperties.StartColorMax = new Color(255, 255, 255);
                            }

                            switch (randomBlock)
                            {
                                case 1:
                                    if (KollectivXbox360.ScreenManager.gameSettings.blockVisualEffects == 1)
                                    {
                                        pBlockClearSystem.InitialProperties.EndColorMin = new Color(92, 28, 28);
                                        pBlockClearSystem.InitialProperties.EndColorMax = new Color(255, 0, 0);
                                    }
                                    break;
                                case 2:
                                    if (KollectivXbox360.ScreenManager.gameSettings.blockVisualEffects == 1)
                                    {
                                        pBlockClearSystem.InitialProperties.EndColorMin = new Color(156, 125, 75);
                                        pBlockClearSystem.InitialProperties.EndColorMax = new Color(245, 255, 0);
                                    }
                                    break;
                                case 3:
                                    if (KollectivXbox360.ScreenManager.gameSettings.blockVisualEffects == 1)
                                    {
                                        pBlockClearSystem.InitialProperties.EndColorMin = new Color(27, 98, 27);
                                        pBlockClearSystem.InitialProperties.EndColorMax = new Color(0, 192, 0);
                                    }
                                    break;
                                case 4:
                                    if (KollectivXbox360.ScreenManager.gameSettings.blockVisualEffects == 1)
                                    {
                                        pBlockClearSystem.InitialProperties.EndColorMin = new Color(2, 54, 114);
                                        pBlockClearSystem.InitialProperties.EndColorMax = new Color(0, 0, 192);
                                    }
                                    break;
                                case 5:
                                    if (KollectivXbox360.ScreenManager.gameSettings.blockVisualEffects == 1)
                                    {
                                        pBlockClearSystem.InitialProperties.EndColorMin = new Color(181, 63, 0);
                                        pBlockClearSystem.InitialProperties.EndColorMax = new Color(255, 105, 05);
                                    }
                                    break;
                                case 6:
                                    if (KollectivXbox360.ScreenManager.gameSettings.blockVisualEffects == 1)
                                    {
                                        pBlockClearSystem.InitialProperties.EndColorMin = new Color(159, 88, 140);
                                        pBlockClearSystem.InitialProperties.EndColorMax = new Color(218, 94, 171);
                                    }
                                    break;
                                case 7:
                                    if (KollectivXbox360.ScreenManager.gameSettings.blockVisualEffects == 1)
                                    {
                                        pBlockClearSystem.InitialProperties.EndColorMin = new Color(100, 104, 105);
                                        pBlockClearSystem.InitialProperties.EndColorMax = new Color(140, 140, 140);
                                    }
                                    break;
                            }

                            // Each cell of the chosen colour gets 35 particles at its centre, (32x
                            // + 16, 32y + 16) from the grid origin, and is emptied.
                            Vector3 pPos = Vector3.Zero;

                            //Destroy all blocks of that color in play field.
                            for (int i = 0; i < GridSize; i++)
                            {
                                for (int j = 0; j < GridSize; j++)
                                {
                                    pPos = new Vector3(playFieldPosition.X + (i * 32) + 16, playFieldPosition.Y + (j * 32) + 16, 0);
                                    if (blockArray[i, j] == randomBlock)
                                    {                                      
                                        pBlockClearSystem.Emitter.PositionData.Position = pPos;
                                        pBlockClearSystem.AddParticles(35);
                                        blockArray[i, j] = 100;                                        
                                    }
                                }
                            }  
                        }

                        // Two growths widen the square by four cells; if the size reaches 16, the
                        // game-over state is set.
                        if (blockArray[x, y] == 12)
                        {
                            ScreenManager.PlayClusterExplosion();
                            IncreasePlayFieldSize();
                            IncreasePlayFieldSize();

                            //cluster bomb grows the play field and fills one of three preset patterns around it with random blocks
                            int clusterPattern = (int)RandomBetween(0, 3);                    

                            // Smoke is emitted on all nine cells, even those outside the play
                            // area.
                            Vector3 pPos = Vector3.Zero;
                            //Smoke over 3x3 block area
                            for (int rx = x - 1; rx < x + 2; rx++)
                            {
                                for (int ry = y - 1; ry < y + 2; ry++)
                                {                                    
                                    pPos = new Vector3(playFieldPosition.X + (rx * 32) + 16, playFieldPosition.Y + (ry * 32) + 16, 0);

                                    pSmokeSystem.Emitter.PositionData.Position = pPos;
                                    pSmokeSystem.AddParticles(45);
                                }
                            } 
                        
                            // Pattern 0 fills the orthogonal neighbours, pattern 1 the diagonal
                            // ones and pattern 2 all eight. Only empty neighbours (100) are
                            // filled, and only when the bomb is at least one cell from every edge,
                            // so every neighbour index is valid.
                            if (clusterPattern == 0)
                            {
                                if (x > 0 && x < 17 && y > 0 && y < 17)
                                {
                                    // The bomb cell always gets a colour, which also removes code
                                    // 12 from the grid.
                                    blockArray[x, y] = (int)RandomBetween(1, 8);
                                    if (blockArray[x, y - 1] == 100)
                                    {
                                        blockArray[x, y - 1] = (int)RandomBetween(1, 8);
                                    }
                                    if (blockArray[x, y + 1] == 100)
                                    {
                                        blockArray[x, y + 1] = (int)RandomBetween(1, 8);
                                    }
                                    if (blockArray[x - 1, y] == 100)
                                    {
                                        blockArray[x - 1, y] = (int)RandomBetween(1, 8);
                                    }
                                    if (blockArray[x +1, y] == 100)
                                    {
                                        blockArray[x + 1, y] = (int)RandomBetween(1, 8);
                                    }
                                }   
                            }
                            
                            if (clusterPattern == 1)
                            {
                                if (x > 0 && x < 17 && y > 0 && y < 17)
                                {
                                    blockArray[x, y] = (int)RandomBetween(1, 8);
                                    if(blockArray[x - 1, y - 1] == 100)
                                    {
                                        blockArray[x - 1, y - 1] = (int)RandomBetween(1, 8);
                                    }
                                    if(blockArray[x + 1, y - 1] == 100)
                                    {
                                       blockArray[x + 1, y - 1] = (int)RandomBetween(1, 8);
                                    }
                                    if (blockArray[x - 1, y + 1] == 100)
                                    {
                                        blockArray[x - 1, y + 1] = (int)RandomBetween(1, 8);
                                    }
                                    if (blockArray[x + 1, y + 1] == 100)
                                    {
                                        blockArray[x + 1, y + 1] = (int)RandomBetween(1, 8);
                                    }
                                }                               
                            }
                            
                            if (clusterPattern == 2)
                            {
                                if (x > 0 && x < 17 && y > 0 && y < 17)
                                {
                                    blockArray[x, y] = (int)RandomBetween(1, 8);

                                if (blockArray[x, y - 1] == 100)
                                    {
                                        blockArray[x, y - 1] = (int)RandomBetween(1, 8);
                                    }
                                    if (blockArray[x, y + 1] == 100)
                                    {
                                        blockArray[x, y + 1] = (int)RandomBetween(1, 8);
                                    }
                                    if (blockArray[x - 1, y] == 100)
                                    {
                                        blockArray[x - 1, y] = (int)RandomBetween(1, 8);
                                    }
                                    if (blockArray[x + 1, y] == 100)
                                    {
                                        blockArray[x + 1, y] = (int)RandomBetween(1, 8);
                                    }
                                    if (blockArray[x - 1, y - 1] == 100)
                                    {
                                        blockArray[x - 1, y - 1] = (int)RandomBetween(1, 8);
                                    }
                                    if (blockArray[x + 1, y - 1] == 100)
                                    {
                                        blockArray[x + 1, y - 1] = (int)RandomBetween(1, 8);
                                    }
                                    if (blockArray[x - 1, y + 1] == 100)
                                    {
                                        blockArray[x - 1, y + 1] = (int)RandomBetween(1, 8);
                                    }
                                    if (blockArray[x + 1, y + 1] == 100)
                                    {
                                        blockArray[x + 1, y + 1] = (int)RandomBetween(1, 8);
                                    }
                                }
                            }

                            // One shrink attempt after the fill; it only removes a ring if that
                            // ring is completely empty.
                            DecreasePlayFieldSize();
                        }
                        
                        if (blockArray[x, y] == 13)
                        {
                            //randomizer removes itself and randomly changes the color of the most common blocks or of all blocks in play field
                            int chance = (int)RandomBetween(1, 100);

                            // The draw gives 1 to 99, so values below 70 (69 of them) recolour
                            // only the most common colour and the rest recolour every coloured
                            // block. The randomizer cell is emptied first in both branches, so it
                            // is not counted.
                            if (chance < 70)
                            {                       
                                blockArray[x, y] = 100;
                                ChangeOnlyACertainColor();
                                ScreenManager.PlayShimmer();
                            }
                            else
                            {
                                blockArray[x, y] = 100;
                                ChangeAllBlockColors();
                                ScreenManager.PlayShimmer();
                            }                            
                        }
                    }                                    
                }
            }
        }

        /// <summary>
        /// Finds the colour with the most blocks and gives each of those blocks a new random
        /// colour, which may turn out the same.
        /// </summary>
        void ChangeOnlyACertainColor()
        {
            // One count per colour, at index code - 1.
            int[] colorArray = new int[7];

            for (int i = 0; i < GridSize; i++)
            {
                for (int j = 0; j < GridSize; j++)
                {
                    // Skips outside cells (0), specials and empty cells (100).
                    if (blockArray[i, j] != 0 && blockArray[i, j] < 9)
                    {
                        int chk = blockArray[i, j];
                        colorArray[chk - 1]++;
                    }
                }
            }

            int biggest = 0;
            int location = 0;

            // Strict > keeps the lowest code on a tie: counts of 5 for codes 1 and 3 leave
            // location at 1.
            for (int z = 0; z < 7; z++)
            {
                if (colorArray[z] > biggest)
                {
                    biggest = colorArray[z];
                    location = z + 1;
                }
            }

            // no coloured block in the play field: nothing to change
            if (location == 0)
                return;

            // Particles are placed on every cell of that colour before any recolouring, so the
            // effect marks the old positions.
            for (int i = 0; i < GridSize; i++)
            {
                for (int j = 0; j < GridSize; j++)
                {
                    if (blockArray[i, j] == location)
                    {
                        pBlockTransformSystem.Emitter.PositionData.Position = new Vector3(playFieldPosition.X + (i * 32) + 16, playFieldPosition.Y + (j * 32) + 16, 0);
                        pBlockTransformSystem.AddParticles(30);
                    }
                }
            }
           
            for (int i = 0; i < GridSize; i++)
            {
                for (int j = 0; j < GridSize; j++)
                {
                    if (blockArray[i, j] == location)
                    {
                        blockArray[i, j] = (int)RandomBetween(1, 8);
                    }
                }
            }
        }

        /// <summary>
        /// Rerolls every colour block on the grid. The particle pass covers every non-zero cell,
        /// including empty play-area cells and specials, while the recolour only touches codes 1 to
        /// 7.
        /// </summary>
        void ChangeAllBlockColors()
        {
            for (int i = 0; i < GridSize; i++)
            {
                for (int j = 0; j < GridSize; j++)
                {
                    if (blockArray[i, j] != 0)
                    {
                        pBlockTransformSystem.Emitter.PositionData.Position = new Vector3(playFieldPosition.X + (i * 32) + 16, playFieldPosition.Y + (j * 32) + 16, 0);
                        pBlockTransformSystem.AddParticles(30);                        
                    }
                }
            }

            for (int i = 0; i < GridSize; i++)
            {
                for (int j = 0; j < GridSize; j++)
                {
                    if (blockArray[i, j] > 0 && blockArray[i, j] < 8)
                    {
                        blockArray[i, j] = (int)RandomBetween(1, 8);
                    }
                }
            }     
        }

        /// <summary>
        /// Marks every cell of every found group in Match.
        /// </summary>
        static void SetMatches()
        {
            foreach (var item in Matches)
                foreach (var point in item)
                    Match[point.X, point.Y] = true;
        }

        /// <summary>
        /// Walks every cell; each cell not yet visited that holds a code from 1 to 99 starts a
        /// flood fill, so specials with the same code also group together. A group is kept only if
        /// it has more than 1 + gameDifficulty cells: difficulty 0 keeps pairs and larger,
        /// difficulty 1 keeps three or more.
        /// </summary>
        static void FindMatches()
        {
            ClearVisitedMatch();
            Matches.Clear();
            for (int x = 0; x < GridSize; x++)
            {
                for (int y = 0; y < GridSize; y++)
                {
                    if (!Visited[x, y])
                    {
                        // Marked before the code test, so outside and empty cells are only looked
                        // at once.
                        Visited[x, y] = true;
                        List<Point> matchingSet = new List<Point>();
                        if (Colors[x, y] > 0 && Colors[x, y] < 100)
                        {
                            Search(x, y, Colors[x, y], matchingSet);
                            if (matchingSet.Count > (1 + KollectivXbox360.ScreenManager.gameSettings.gameDifficulty))
                                Matches.Add(matchingSet);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recursive four-way flood fill over Colors. A neighbour of another colour is not marked
        /// visited, so the outer loop can still start its own group there; recursion depth is at
        /// most the size of the group.
        /// </summary>
        static void Search(int x, int y, int color, List<Point> matchingSet)
        {
            if (Colors[x, y] == color)
            {
                matchingSet.Add(new Point(x, y));
                Visited[x, y] = true;
                // Limits of 0 and 17 keep the fill on the 18x18 snapshot.
                if (x < 17 && !Visited[x + 1, y])
                {
                    Search(x + 1, y, color, matchingSet);
                }
                if (y < 17 && !Visited[x, y + 1])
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
            }
        }
    
        /// <summary>
        /// Resets both flag grids before a new search.
        /// </summary>
        static void ClearVisitedMatch()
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
        /// Clears each found group with effects and adds score and time. Per block, mode 0 adds 5 *
        /// level (four blocks on level 3 = 60), and other modes add 5 * _totalMatches capped at 250
        /// (third group of three = 45). Per group, _blocks drops by one and the timer gains 5 *
        /// comboShatter, so three groups in one call add 5 + 10 + 15 = 30 seconds.
        /// </summary>
        void RemoveMatches()
        {
            // Update calls this every playing frame through TestBlocks, so the count is cleared
            // every frame and only describes the latest call.
            comboShatter = 0;                       
            Vector3 pPos = Vector3.Zero;
            foreach (var item in Matches)
            {
                _blocks--;
                comboShatter++;
                _totalMatches++;
                foreach (var point in item)
                {
                    if (KollectivXbox360.ScreenManager.gameSettings.gameMode == 0)
                    {
                        AddScore(5 * _level);
                    }
                    else
                    {
                        if ((_totalMatches * 5) > 250)
                        {
                            AddScore(250);
                        }
                        else
                        {
                            AddScore(5 * _totalMatches);
                        }
                    }

                    pPos = new Vector3(playFieldPosition.X + (point.X * 32) + 16, playFieldPosition.Y + (point.Y * 32) + 16, 0);

                    // Setting 0 forces a white start colour, and setting 1 sets an end-colour
                    // range for each block colour. Specials have no case and reuse the previous
                    // burst colours.
                    if (ScreenManager.gameSettings.blockVisualEffects == 0)
                    {
                        pBlockClearSystem.InitialProperties.StartColorMin = new Color(255, 255, 255);
                        pBlockClearSystem.InitialProperties.StartColorMax = new Color(255, 255, 255);
                    }

                    switch (blockArray[point.X, point.Y])
                    {                       
                        case 1:
                            if (KollectivXbox360.ScreenManager.gameSettings.blockVisualEffects == 1)
                            {
                                pBlockClearSystem.InitialProperties.EndColorMin = new Color(92, 28, 28);
                                pBlockClearSystem.InitialProperties.EndColorMax = new Color(255, 0, 0);
                            }

                            break;
                        case 2:
                            if (KollectivXbox360.ScreenManager.gameSettings.blockVisualEffects == 1)
                            {
                                pBlockClearSystem.InitialProperties.EndColorMin = new Color(156, 125, 75);
                                pBlockClearSystem.InitialProperties.EndColorMax = new Color(245, 255, 0);
                            }

                            break;
                        case 3:
                            if (KollectivXbox360.ScreenManager.gameSettings.blockVisualEffects == 1)
                            {
                                pBlockClearSystem.InitialProperties.EndColorMin = new Color(27, 98, 27);
                                pBlockClearSystem.InitialProperties.EndColorMax = new Color(0, 192, 0);
                            }

                            break;
                        case 4:
                            if (KollectivXbox360.ScreenManager.gameSettings.blockVisualEffects == 1)
                            {
                                pBlockClearSystem.InitialProperties.EndColorMin = new Color(2, 54, 114);
                                pBlockClearSystem.InitialProperties.EndColorMax = new Color(0, 0, 192);
                            }

                            break;
                        case 5:
                            if (KollectivXbox360.ScreenManager.gameSettings.blockVisualEffects == 1)
                            {
                                pBlockClearSystem.InitialProperties.EndColorMin = new Color(181, 63, 0);
                                pBlockClearSystem.InitialProperties.EndColorMax = new Color(255, 105, 05);
                            }

                                break;
                        case 6:
                                if (KollectivXbox360.ScreenManager.gameSettings.blockVisualEffects == 1)
                                {
                                    pBlockClearSystem.InitialProperties.EndColorMin = new Color(159, 88, 140);
                                    pBlockClearSystem.InitialProperties.EndColorMax = new Color(218, 94, 171);
                                }

                            break;
                        case 7:
                            if (KollectivXbox360.ScreenManager.gameSettings.blockVisualEffects == 1)
                            {
                                pBlockClearSystem.InitialProperties.EndColorMin = new Color(100, 104, 105);
                                pBlockClearSystem.InitialProperties.EndColorMax = new Color(140, 140, 140);
                            }

                            break;
                    }

                    pBlockClearSystem.Emitter.PositionData.Position = pPos;                    
                    pBlockClearSystem.AddParticles(35);                
                    // A cleared cell becomes empty play area (100), not outside (0), so the play
                    // square keeps its size.
                    blockArray[point.X, point.Y] = 100;
                }

                PlayBlockShatter();

                // The time bonus is capped at 100 seconds in mode 0 and 180 in mode 1; other modes
                // get no time.
                if (KollectivXbox360.ScreenManager.gameSettings.gameMode == 0)
                {
                    _timer += 5 * comboShatter;
                    if (_timer > 100)
                    {
                        _timer = 100;
                    }
                }

                if (KollectivXbox360.ScreenManager.gameSettings.gameMode == 1)
                {
                    _timer += 5 * comboShatter;
                    if (_timer > 180)
                    {
                        _timer = 180;
                    }
                }
            }

            // Only copied while no label is showing; the playing state then animates it, plays its
            // voice line and adds the combo bonus.
            if (comboLabel == 0)
            {
                comboLabel = comboShatter;
            }                        
        }

        /// <summary>
        /// Empties matched cells with no score, time, sound or effects; used while building a
        /// level.
        /// </summary>
        void RemoveMatchesSilently()
        {
            foreach (var item in Matches)
            {
                foreach (var point in item)
                {                   
                    blockArray[point.X, point.Y] = 100;
                }
            }
        }

        void AddScore(int scr)
        {
            _score += scr;
        }

        /// <summary>
        /// Prepares the current _level: timer, target count, combo and pop state, play-area size, a
        /// fresh grid and, if the last track has stopped, new music. Mode 0 gives 60 + 3 * level
        /// seconds capped at 99 (63 on level 1, 99 from level 13 on); mode 1 always gives 180;
        /// other modes leave _timer as it is.
        /// </summary>
        void NextLevel()
        {
            if (KollectivXbox360.ScreenManager.gameSettings.gameMode == 0)
            {
                _timer = MathHelper.Clamp(60 + (3 * _level), 0f, 99f);
            }
            else if (KollectivXbox360.ScreenManager.gameSettings.gameMode == 1)
            {
                _timer = 180f;
            }

            _totalMatches = 0;
                                  
            // Level 1 needs 3 groups and level 5 needs 11.
            _blocks = 1 + (_level * 2);
            _blocklist.Clear();
            labelPlaying = false;
            comboLabel = 0;
            comboShatter = 0;
            comboAlpha = 255;
            comboRotation = 0.00f;
            comboScale = 0.05f;
            // Pop state is cleared so the next level completion starts a fresh pattern.
            _popBlockX = 0;
            _popBlockY = 0;
            _popDelay = false;            
            _popBlocksDone = false;
            _popBlocks = false;

            // Levels 1–3 and level 8 onward start at size 4; levels 4–7 start at size 6.
            if (_level <= 3)
            {
                playFieldSize = 4;
            }
            else if (_level <= 7 && _level >= 4)
            {
                playFieldSize = 6;
            }
            else if (_level >= 8)
            {
                playFieldSize = 4;
            }            
          
            InitializePlayField();

            // A completed level fades the track out, which clears gameTrackPlaying, so each level
            // after a fade gets a new track; the old instance is disposed first.
            if (!gameTrackPlaying)
            {
                if (gameTrackInstance != null)
                {
                    gameTrackInstance.Dispose();
                }                

                PlayGameTrack();
                gameTrackPlaying = true;
            }            
        }
        #endregion

        #region block
        /// <summary>
        /// Spawns one incoming block at a random edge, aimed along a random row or column of the
        /// play square, with a speed set by the level or the match count. A blockType at or above
        /// 105 - level, clamped to 85..100, makes it a special block: level 1 needs 100 or more,
        /// level 20 and above needs 85 or more.
        /// </summary>
        void AddNewBlock()
        {                       
            int blockType = (int)this.ScreenManager.RandomBetween(0, 100);
            int specialBlockThreshold = 105 - _level;
           
            specialBlockThreshold = (int)MathHelper.Clamp(specialBlockThreshold, 85f, 100f);

            bool specialBlock = false;

            if (blockType >= specialBlockThreshold)
            {
                specialBlock = true;
            }

            // Edge 0 is left, 1 top, 2 right, 3 bottom; colour is 1 to 7.
            int randomPosition = NextRand.Next(4);
            int randomColor = NextRand.Next(7) + 1;
            float diff = 0;

            // Mode 0 speed is 0.5 * (level / 3) with integer division, clamped to 0.65..2.35.
            // Levels 1–2 give 0 and so 0.65, level 6 gives 1.0, and level 15 gives 2.5 and so
            // 2.35.
            if (KollectivXbox360.ScreenManager.gameSettings.gameMode == 0)
            {
                diff = 0.5f * (_level / 3);

                if (diff < 0.65)
                {
                    diff = 0.65f;
                }              

                if (diff > 2.35)
                {
                    diff = 2.35f;
                }
            }
            else
            {
                // Other modes use _totalMatches / 18 with integer division: 0 until 18 groups
                // (0.65 after clamping), 2.0 from 36 groups, 2.25 from 54.
                diff = (_totalMatches / GridSize);

                if (diff < 0.65)
                {
                    diff = 0.65f;
                }

                if (diff > 2.25)
                {
                    diff = 2.25f;
                }
            }

            // Random row and column inside the play square, for example 7 to 10 at size 4.
            int rx = random.Next(playFieldSize) + ((GridSize - playFieldSize) / 2);
            int ry = random.Next(playFieldSize) + ((GridSize - playFieldSize) / 2);

            // No block is added while six are already in flight.
            if (_blocklist.Count < 6)
            {
                switch (randomPosition)
                {
                    case 0:
                        if (specialBlock == false)
                        {
                            // Starts at grid column 0 and moves right; the overload that takes
                            // true in place of a colour makes a special block.
                            _blocklist.Add(new Block(new Vector2(playFieldPosition.X + 0, playFieldPosition.Y + (32 * ry)), diff, 0, randomColor));
                        }
                        else
                        {
                            _blocklist.Add(new Block(new Vector2(playFieldPosition.X + 0, playFieldPosition.Y + (32 * ry)), diff, 0, true));
                        }
                        break;
                    case 1:
                        if (specialBlock == false)
                        {
                            // Starts at grid row 0 and moves down.
                            _blocklist.Add(new Block(new Vector2(playFieldPosition.X + (32 * rx), playFieldPosition.Y + 0), 0, diff, randomColor));
                        }
                        else
                        {
                            _blocklist.Add(new Block(new Vector2(playFieldPosition.X + (32 * rx), playFieldPosition.Y + 0), 0, diff, true));
                        }
                        break;
                    case 2:
                        if (specialBlock == false)
                        {
                            // Starts at column 17 with a negative X speed.
                            _blocklist.Add(new Block(new Vector2(playFieldPosition.X + (17 * 32), playFieldPosition.Y + (32 * ry)), -diff, 0, randomColor));
                        }
                        else
                        {
                            _blocklist.Add(new Block(new Vector2(playFieldPosition.X + (17 * 32), playFieldPosition.Y + (32 * ry)), -diff, 0, true));
                        }
                        break;
                    case 3:
                        if (specialBlock == false)
                        {
                            // Starts at row 17 with a negative Y speed.
                            _blocklist.Add(new Block(new Vector2(playFieldPosition.X + (32 * rx), playFieldPosition.Y + (17 * 32)), 0, -diff, randomColor));
                        }
                        else
                        {
                            _blocklist.Add(new Block(new Vector2(playFieldPosition.X + (32 * rx), playFieldPosition.Y + (17 * 32)), 0, -diff, true));
                        }
                        break;
                }
            }
        }
        #endregion

        #region playfieldsize
        /// <summary>
        /// Shrinks the play square by one ring when its whole outer ring is empty and the size is
        /// above 5, so it never goes below 4. At size 6 the ring is index 6 and 11; if all of it is
        /// 100, those cells become 0 and the square becomes 7..10. It then nudges and culls
        /// in-flight blocks against the old bounds. Update calls this every playing frame except
        /// during a drag.
        /// </summary>
        void DecreasePlayFieldSize()
        {
            int LeftX = ((GridSize - playFieldSize) / 2);
            int RightX = (LeftX + playFieldSize - 1);
            int TopY = ((GridSize - playFieldSize) / 2);
            int BottomY = (TopY + playFieldSize - 1);            

            int tL, tR;
            bool borderEmpty = true;

            for (int x = LeftX; x <= RightX; x++)
            {
                tL = blockArray[x, TopY];
                tR = blockArray[x, BottomY];

                // Any occupied cell on the top or bottom edge (here) or on the left or right edge
                // (below) keeps the ring.
                if (tL != 100 || tR != 100)
                {
                    borderEmpty = false;
                }
            }

            for (int y = TopY; y <= BottomY; y++)
            {
                tL = blockArray[LeftX, y];
                tR = blockArray[RightX, y];

                if (tL != 100 || tR != 100)
                {
                    borderEmpty = false;
                }
            }

            if (borderEmpty == true)
            {
                if (playFieldSize > 5)
                {
                    playFieldSize -= 2;

                    for (int x = LeftX; x <= RightX; x++)
                    {
                        blockArray[x, TopY] = 0;
                        blockArray[x, BottomY] = 0;
                    }

                    for (int y = TopY; y <= BottomY; y++)
                    {
                        blockArray[LeftX, y] = 0;
                        blockArray[RightX, y] = 0;
                    }
                }

                // The outline is rebuilt even when size 4 stops the shrink.
                SelectionLineEnabled = false;                
            }            

            // Each in-flight block's cell is its top-left pixel divided by 32. A horizontal mover
            // whose row is above or below the old square moves 32 pixels toward it, and a vertical
            // mover does the same by column, so it keeps heading for a line that was in play.
            _blocklist.ForEach(b =>
            {
                px = (int)b.GetBlockPosition().X;
                py = (int)b.GetBlockPosition().Y;

                testx = px - (int)playFieldPosition.X;
                testy = py - (int)playFieldPosition.Y;

                testx = testx / 32;
                testy = testy / 32;

                if (b.GetBlockVelocityX() > 0 || b.GetBlockVelocityX() < 0)
                {
                    if (testy < TopY)
                    {
                        b.SetBlockPositionY(b.GetBlockPosition().Y + 32);
                    }

                    if (testy > BottomY)
                    {
                        b.SetBlockPositionY(b.GetBlockPosition().Y - 32);
                    }
                }

                if (b.GetBlockVelocityY() > 0 || b.GetBlockVelocityY() < 0)
                {
                    if (testx < LeftX)
                    {
                        b.SetBlockPositionX(b.GetBlockPosition().X + 32);
                    }

                    if (testx > RightX)
                    {
                        b.SetBlockPositionX(b.GetBlockPosition().X - 32);
                    }
                }

                // Blocks past these pixel limits in their direction of travel are killed: X below
                // 47 or above 558, Y below 45 or above 556.
                if (b.GetBlockVelocityX() < 0)
                {
                    if (b.GetBlockPosition().X < 47)
                    {
                        b.KillBlock();
                    }
                }

                if (b.GetBlockVelocityX() > 0)
                {
                    if (b.GetBlockPosition().X > 558)
                    {
                        b.KillBlock();
                    }
                }

                if (b.GetBlockVelocityY() < 0)
                {
                    if (b.GetBlockPosition().Y < 45)
                    {
                        b.KillBlock();
                    }
                }

                if (b.GetBlockVelocityY() > 0)
                {
                    if (b.GetBlockPosition().Y > 556)
                    {
                        b.KillBlock();
                    }
                }
            });
        }

        /// <summary>
        /// Grows the play square by one ring, turning outside cells (0) inside the new square into
        /// empty cells (100) and keeping anything already there. Reaching 16 sets the game-over
        /// state and returns before any cell changes. Going from size 4 to 6 covers indices 6 to
        /// 11.
        /// </summary>
        void IncreasePlayFieldSize()
        {
            playFieldSize += 2;

            if (playFieldSize >= 16)
            {                
                currentState = GameState.StateGameOver;
                return;
            }

            int tx = ((GridSize - playFieldSize) / 2);
            int txx = tx + playFieldSize;
            int ty = ((GridSize - playFieldSize) / 2);
            int tyy = ty + playFieldSize;

            for (int x = tx; x < txx; x++)
            {
                for (int y = ty; y < tyy; y++)
                {
                    if (blockArray[x, y] == 0)
                    {
                        blockArray[x, y] = 100;
                    }
                }
            }

            // The outline no longer fits the new size, so it is rebuilt.
            SelectionLineEnabled = false;            
        }
        #endregion

        #region slideBlocks
        /// <summary>
        /// Rotates one row of the play square left by one cell, wrapping the leftmost cell to the
        /// right end: [A,B,C,D] becomes [B,C,D,A]. Empty cells rotate too. A sticky block (code 14)
        /// anywhere in the row cancels the move with an error sound. bx and ex are the first and
        /// last column, and the rotation ends with a scored match test.
        /// </summary>
        void moveBlocksLeft(int bx, int ex, int y)
        {
            for (int i = 0; i < playFieldSize; i++)
            {
                if (blockArray[bx + i, y] == 14)
                {
                    this.ScreenManager.PlayError();
                    return;
                }
            }

            slideBlockSoundPlaying = slideBlockSound.Play(KollectivXbox360.ScreenManager.gameSettings.fxVolume, 0f, 0f);
            int[] blockArrayBuffer = new int[playFieldSize];

            for (int i = 0; i < playFieldSize; i++)
            {
                blockArrayBuffer[i] = blockArray[bx + i, y];
            }

            // The last column gets the old first cell; the loop below only fills bx to ex - 1, so
            // it does not overwrite that cell.
            blockArray[ex, y] = blockArrayBuffer[0];

            for (int i = 0; i < playFieldSize - 1; i++)
            {
                blockArray[bx + i, y] = blockArrayBuffer[i + 1];
            }

            TestBlocks(false);
        }

        /// <summary>
        /// Mirror of moveBlocksLeft: [A,B,C,D] becomes [D,A,B,C]. Placement starts at bx and spans
        /// playFieldSize cells.
        /// </summary>
        void moveBlocksRight(int bx, int ex, int y)
        {
            for (int i = 0; i < playFieldSize; i++)
            {
                if (blockArray[bx + i, y] == 14)
                {
                    this.ScreenManager.PlayError();
                    return;
                }
            }

            slideBlockSoundPlaying = slideBlockSound.Play(KollectivXbox360.ScreenManager.gameSettings.fxVolume, 0f, 0f);
            int[] blockArrayBuffer = new int[playFieldSize];

            for (int i = 0; i < playFieldSize; i++)
            {
                blockArrayBuffer[i] = blockArray[bx + i, y];
            }

            // The first column gets the old last cell, then the rest shift right one place.
            blockArray[bx, y] = blockArrayBuffer[playFieldSize - 1];

            for (int i = 0; i < playFieldSize - 1; i++)
            {
                blockArray[bx + i + 1, y] = blockArrayBuffer[i];
            }

            TestBlocks(false);
        }

        /// <summary>
        /// Column version of moveBlocksLeft: the cell at by moves to ey and the rest shift up one
        /// row. Callers pass the square's first and last index, which are the same for rows and
        /// columns because the square is centred.
        /// </summary>
        void moveBlocksUp(int x, int by, int ey)
        {
            for (int i = 0; i < playFieldSize; i++)
            {
                if (blockArray[x, by + i] == 14)
                {
                    this.ScreenManager.PlayError();
                    return;
                }
            }

            slideBlockSoundPlaying = slideBlockSound.Play(KollectivXbox360.ScreenManager.gameSettings.fxVolume, 0f, 0f);
            int[] blockArrayBuffer = new int[playFieldSize];

            for (int i = 0; i < playFieldSize; i++)
            {
                blockArrayBuffer[i] = blockArray[x, by + i];
            }

            blockArray[x, ey] = blockArrayBuffer[0];

            for (int i = 0; i < playFieldSize - 1; i++)
            {
                blockArray[x, by + i] = blockArrayBuffer[i + 1];
            }

            TestBlocks(false);
        }

        /// <summary>
        /// Column version of moveBlocksRight: the bottom cell wraps to the top and the rest shift
        /// down one row.
        /// </summary>
        void moveBlocksDown(int x, int by, int ey)
        {
            for (int i = 0; i < playFieldSize; i++)
            {
                if (blockArray[x, by+i] == 14)
                {
                    this.ScreenManager.PlayError();
                    return;
                }
            }

            slideBlockSoundPlaying = slideBlockSound.Play(KollectivXbox360.ScreenManager.gameSettings.fxVolume, 0f, 0f);
            int[] blockArrayBuffer = new int[playFieldSize];

            for (int i = 0; i < playFieldSize; i++)
            {
                blockArrayBuffer[i] = blockArray[x, by + i];
            }

            blockArray[x, by] = blockArrayBuffer[playFieldSize - 1];

            for (int i = 1; i < playFieldSize; i++)
            {
                blockArray[x, by + i] = blockArrayBuffer[i - 1];
            }

            TestBlocks(false);
        }

        /// <summary>
        /// Maps the level to a backdrop index from 0 to 15: levels 1–16 give 0–15, 17–31 give 1–15,
        /// 32–47 give 0–15, and levels above 48 use level / 10 (level 60 gives 6).
        /// </summary>
        void setBackgroundImage()
        {
            if (_level < 17)
            {
                currentBg = _level - 1;
            }

            if (_level >= 17 && _level < 32)
            {
                currentBg = _level - 16;
            }

            if (_level >= 32 && _level < 48)
            {
                currentBg = _level - 32;
            }

            if (_level > 48)
            {
                currentBg = _level / 10;
            }
        }
        #endregion

        #region linesystem
        /// <summary>
        /// Keeps up the particle outline of a locked line. While the outline is enabled, two
        /// indices half an outline apart step three points per frame, and each emits five
        /// particles. When a line has just been locked and no outline exists, it is rebuilt around
        /// the cursor's row (horizontal lock) or column (vertical lock).
        /// </summary>
        void updateSelectionLine()
        {
            if (SelectionLineEnabled == true)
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
                
                where.X = pointsList[pointsPositionOne].X;
                where.Y = pointsList[pointsPositionOne].Y;

                pLineSelectionSystem.Emitter.PositionData.Position = new Vector3(where.X, where.Y, 0);
                pLineSelectionSystem.AddParticles(5);

                where.X = pointsList[pointsPositionTwo].X;
                where.Y = pointsList[pointsPositionTwo].Y;

                pLineSelectionSystem.Emitter.PositionData.Position = new Vector3(where.X, where.Y, 0);
                pLineSelectionSystem.AddParticles(5);
            }

            if (SelectionLineEnabled == false && mouseDragXLock == true && lineLockingEnabled == true)
            {             
                // The rectangle around row msy spans the play square horizontally, with one point
                // per pixel along the top, right, bottom and left edges, in clockwise order. Size
                // 4 gives 128 + 32 + 128 + 32 = 320 points, so the second spark starts at 160.
                pointsList.Clear();

                int my = msy;
                int tx = ((GridSize - playFieldSize) / 2);
                int txx = tx + playFieldSize - 1;
                int startX = (int)playFieldPosition.X + (32 * (tx));
                int endX = (int)playFieldPosition.X + (32 * txx) + 32;
                int startY = (int)playFieldPosition.Y + (32 * (my));
                int endY = startY + 32;

                for (int x = startX; x < endX; x++)
                {
                    pointsList.Add(new Vector2(x, startY));
                }
                
                for (int y = startY; y < endY; y++)
                {
                    pointsList.Add(new Vector2(endX, y));
                }

                for (int x = endX; x > startX; x--)
                {
                    pointsList.Add(new Vector2(x, endY));
                }
               
                for (int y = endY; y > startY; y--)
                {
                    pointsList.Add(new Vector2(startX, y));
                }

                pointsPositionOne = 0;
                pointsPositionTwo = pointsList.Count / 2;
                SelectionLineEnabled = true;
            }

            if (SelectionLineEnabled == false && mouseDragYLock == true && lineLockingEnabled == true)
            {            
                // Same outline for column msx, spanning the play square vertically; size 4 again
                // gives 32 + 128 + 32 + 128 = 320 points.
                pointsList.Clear();

                int mx = msx;
                int ty = (GridSize - playFieldSize) / 2;
                int tyy = ty + (playFieldSize - 1);
                int startX = (int)playFieldPosition.X + (32 * (mx));
                int endX = (int)playFieldPosition.X + (32 * (mx)) + 32;
                int startY = (int)playFieldPosition.Y + (32 * ty);
                int endY = (int)playFieldPosition.Y + (32 * tyy) + 32;

                for (int x = startX; x < endX; x++)
                {
                    pointsList.Add(new Vector2(x, startY));
                }

                for (int y = startY; y < endY; y++)
                {
                    pointsList.Add(new Vector2(endX, y));
                }

                for (int x = endX; x > startX; x--)
                {
                    pointsList.Add(new Vector2(x, endY));
                }

                for (int y = endY; y > startY; y--)
                {
                    pointsList.Add(new Vector2(startX, y));
                }

                pointsPositionOne = 0;
                pointsPositionTwo = pointsList.Count / 2;
                SelectionLineEnabled = true;
            }
        }       
        #endregion

        #region sounds
        /// <summary>
        /// Plays one of the six shatter sounds at the effects volume; RandomBetween(0, 6) truncates
        /// to 0 to 5.
        /// </summary>
        void PlayBlockShatter()
        {
            int i = (int)RandomBetween(0, 6);

            blockShatterPlaying = blockShatter[i].Play(KollectivXbox360.ScreenManager.gameSettings.fxVolume, 0f, 0f);
        }

        /// <summary>
        /// Starts a looping track at volume 0 and lets FadeInTrack raise it. The loop draws again
        /// until the index differs from the last one, so a track never plays twice in a row; on the
        /// first call the previous index is 0, so track 0 is never the first pick.
        /// </summary>
        void PlayGameTrack()
        {                            
            previousTrackPlaying = currentTrackPlaying;

            do
            {
                currentTrackPlaying = (int)RandomBetween(0, 5);                
            }
            while (currentTrackPlaying == previousTrackPlaying);

            gameTrackInstance = gameTrack[currentTrackPlaying].CreateInstance();
            gameTrackInstance.IsLooped = true;
            gameTrackInstance.Volume = 0.00f;
            gameTrackInstance.Play();

            FadeInMusic = true;
                                   
        }

        /// <summary>
        /// Raises the volume by 0.005 per Update until it reaches the music setting; going from 0
        /// to 0.5 takes 100 frames.
        /// </summary>
        void FadeInTrack()
        {
            currentGameTrackVolume += 0.005f;

            if (currentGameTrackVolume >= KollectivXbox360.ScreenManager.gameSettings.musicVolume)
            {
                currentGameTrackVolume = KollectivXbox360.ScreenManager.gameSettings.musicVolume;
                FadeInMusic = false;
            }

            gameTrackInstance.Volume = currentGameTrackVolume;
        }

        /// <summary>
        /// Lowers the volume by 0.0075 per Update; at 0 it stops the instance and clears
        /// gameTrackPlaying, which tells NextLevel to start a new track.
        /// </summary>
        void FadeOutTrack()
        {
            currentGameTrackVolume -= 0.0075f;

            if (currentGameTrackVolume <= 0.0f)
            {
                currentGameTrackVolume = 0.0f;
                gameTrackInstance.Stop();
                FadeOutMusic = false;
                gameTrackPlaying = false;
            }

            gameTrackInstance.Volume = currentGameTrackVolume;
        }
        #endregion

        #region Update method
        /// <summary>
        /// Per-frame driver. Music fades, the state switch and particle updates run only while
        /// IsActive.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Frame length in seconds, used by the timers, rotations and particles.
            float timeDelta = (float)gameTime.ElapsedGameTime.TotalSeconds;           
            
            if (IsActive)
            {
                if (FadeInMusic == true)
                {
                    FadeInTrack();
                }

                if (FadeOutMusic == true)
                {
                    FadeOutTrack();
                }

                switch (currentState)
                {
                    //STATE READY - Fades the READY text in and out**
                    case GameState.StateReady:
                        // The backdrop follows _level in every state that draws it.
                        setBackgroundImage();

                        timeElapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
                        // Fades in at 150 alpha per second while more than 1.5 s remain, then
                        // fades out at 255 per second. The int cast in the end test truncates, so
                        // play starts once readyDelay drops below 1, about 2.9 seconds after
                        // entering this state.
                        readyDelay -= timeElapsed;

                        //fade ready in
                        if (readyDelay > 1.5f)
                        {
                            readyAlpha = (int)MathHelper.Clamp(readyAlpha + (150f * timeElapsed), 0f, 255f);
                        }
                        //fade ready out
                        else
                        {
                            readyAlpha = (int)MathHelper.Clamp(readyAlpha - (255f * timeElapsed), 0f, 255f);
                        }

                        //when ready delay is complete start game
                        if ((int)readyDelay <= 0)
                        {
                            // The begin voice plays and the delay is reset for the next level.
                            beginSoundPlaying = beginSound.Play(KollectivXbox360.ScreenManager.gameSettings.voiceVolume, 0f, 0f);
                            readyDelay = 3.9f;
                            currentState = GameState.StatePlaying;                          
                        }                       
                        break;

                    //STATE PLAYING - Runs the game.
                    case GameState.StatePlaying:

                    #region setoptions
                        // Settings are applied again every frame: cursor speed becomes 3, 4 or 5
                        // pixels, and slide sensitivity 24 by default, 14 for setting 0 and 34 for
                        // setting 2.
                        gamePadCursorSpeed = 4f;

                        //cursor speed slow
                        if (KollectivXbox360.ScreenManager.gameSettings.cursorSpeed == 0)
                        {
                            gamePadCursorSpeed += -1f;
                        }

                        //cursor speed fast
                        if (KollectivXbox360.ScreenManager.gameSettings.cursorSpeed == 2)
                        {
                            gamePadCursorSpeed += 1f;
                        }

                        slideSensitivity = 24;

                        //sensitivity high
                        if (KollectivXbox360.ScreenManager.gameSettings.slideSensitivity == 0)
                        {
                            slideSensitivity -= 10;
                        }

                        //sensitivity low
                        if (KollectivXbox360.ScreenManager.gameSettings.slideSensitivity == 2)
                        {
                            slideSensitivity += 10;
                        }
                        #endregion
                            
                        //Triggers alarm when play field is near danger level (12 or over)
                        if (playFieldSize >= 12)
                        {
                            // At size 12 and above the alarm loop plays and the field, border and
                            // blocks use their alarm look; dropping below 12 stops it.
                            playFieldAlarm = true;

                            if (alarmSoundPlaying == false)
                            {
                                alarmWarningSoundInstance.Play();
                                alarmSoundPlaying = true;
                            }
                        }
                        else
                        {
                            playFieldAlarm = false;

                            if (alarmSoundPlaying == true)
                            {
                                alarmWarningSoundInstance.Stop();
                                alarmSoundPlaying = false;
                            }
                        }

                        //**SOUND EFFECT - plays the correct combo sounds**
                        if (labelPlaying == false && comboLabel >= 2)
                        {
                            // The combo voice and bonus play once per label: 2 groups add 100 *
                            // level, 3 add 150 * level, 4 add 250 * level, and 5 or more add 500 *
                            // level.
                            labelPlaying = true;
                            
                            switch (comboLabel)
                            {
                                case 2:
                                    comboSoundsPlayed = comboSounds[0].Play(KollectivXbox360.ScreenManager.gameSettings.voiceVolume, 0f, 0f);
                                    AddScore(100 * _level);
                                    break;
                                case 3:
                                    comboSoundsPlayed = comboSounds[1].Play(KollectivXbox360.ScreenManager.gameSettings.voiceVolume, 0f, 0f);
                                    AddScore(150 * _level);
                                    break;
                                case 4:
                                    comboSoundsPlayed = comboSounds[2].Play(KollectivXbox360.ScreenManager.gameSettings.voiceVolume, 0f, 0f);
                                    AddScore(250 * _level);
                                    break;
                            }

                            //comboLabel contains the number of matches removed in one blow.
                            if (comboLabel >= 5)
                            {
                                comboSoundsPlayed = comboSounds[3].Play(KollectivXbox360.ScreenManager.gameSettings.voiceVolume, 0f, 0f);
                                AddScore(500 * _level);
                            }
                        }

                        //**BLOCKCOUNTER - Handles expanding of the text size and fading away**
                        if (comboLabel > 0 && comboAlpha >= 10)
                        {
                            // While the label is more than half opaque it grows by 0.035 and turns
                            // by 0.25 per frame, then by 0.08 and 0.4. Alpha falls by 3 per frame,
                            // and below 10 the else branch resets the label so a new combo can be
                            // copied in.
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
                            comboScale = 0.0f;
                            comboAlpha = 255;
                            comboRotation = 0.0f;
                            labelPlaying = false;
                        }

                        // Next come the timer, then block spawning, block movement, shrinking,
                        // matching, specials and gamepad input, in that order.
                        setBackgroundImage();

                        // The timer falls by real frame time; curLevelTimer is its truncated
                        // whole-second value.
                        _timer -= timeDelta;
                        curLevelTimer = (int)_timer;

                        // Mode 2 has no timeout and no countdown ticks.
                        if (!KollectivXbox360.ScreenManager.gameSettings.gameMode.Equals(2))
                        {
                            // Game over as soon as the whole-second value reaches 0, which happens
                            // when _timer drops below 1.
                            if (curLevelTimer <= 0)
                            {
                                currentState = GameState.StateGameOver;
                            }

                            //Trigger the countdown timer alarm
                            if (curLevelTimer <= 11 && triggerTimerAlarm == false)
                            {                                                             
                                // At 11 seconds or less the tick is armed and the current second
                                // is remembered; each later drop to a lower second plays one tick
                                // (10, 9, ...). Refilling the timer above 11 disarms it.
                                triggerTimerAlarm = true;
                                previousTimer = curLevelTimer;
                            }
                            else if(curLevelTimer > 11)
                            {
                                triggerTimerAlarm = false;
                            }

                            if (triggerTimerAlarm == true && curLevelTimer < previousTimer)
                            {
                                timerAlarmSoundPlaying = timerAlarmSound.Play(KollectivXbox360.ScreenManager.gameSettings.fxVolume, 0f, 0f);
                                previousTimer = curLevelTimer;
                            }
                        }

                        if (KollectivXbox360.ScreenManager.gameSettings.gameMode == 0)
                        {
                            // Mode 0 completes the level when the group target is met; the music
                            // fades out and the level-complete voice plays.
                            if (_blocks <= 0)
                            {
                                currentState = GameState.StateLevelComplete;

                                if (gameTrackPlaying == true)
                                {
                                    FadeOutMusic = true;
                                }

                                levelCompleteSoundPlaying = levelCompleteSound.Play(KollectivXbox360.ScreenManager.gameSettings.voiceVolume, 0f, 0f);                                
                            }
                        }
                   
                        //**BLOCKS - Adds the blocks to the play area.
                        _blocktimer -= timeDelta;                        

                        // The mode 0 interval is 5 - level / 2 with integer division: level 1
                        // gives 5 s, level 4 gives 3 s, and level 8 and above gives 1 s, which is
                        // raised to 1.2. Other modes use 5 - 0.35 * groups: 10 groups give 1.5 s,
                        // 11 or more give 1.2 s.
                        if (_blocktimer <= 0.0)
                        {
                            if (KollectivXbox360.ScreenManager.gameSettings.gameMode == 0)
                            {
                                _blocktimer = 5 - (_level / 2);
                                if (_blocktimer < 1.2)
                                {
                                    _blocktimer = 1.2;
                                }
                                AddNewBlock();
                            }
                            else
                            {
                                _blocktimer = 5.00 - (_totalMatches * 0.35);
                                if (_blocktimer < 1.2)
                                {
                                    _blocktimer = 1.2;
                                }
                                AddNewBlock();
                            }
                        }

                        // Iterates over a copy of the list, so blocks that land can be removed
                        // from _blocklist inside the loop. A block's cell is its top-left pixel
                        // minus the grid origin, divided by 32.
                        _blocklist.ToList().ForEach(b =>
                        {
                            bool kill = false;
                            px = (int)b.GetBlockPosition().X;
                            py = (int)b.GetBlockPosition().Y;

                            testx = px - (int)playFieldPosition.X;
                            testy = py - (int)playFieldPosition.Y;

                            testx = testx / 32;
                            testy = testy / 32;

                            //determine velocity direction
                            if (b.GetBlockVelocityX() > 0)
                            {
                                //check if block is too far out of the playfield
                                if (testx + 1 > GridSize)
                                {
                                    // A block moving right is killed once its cell index reaches
                                    // 18, past the last grid column.
                                    b.KillBlock();
                                    kill = true;
                                }

                                if (kill == false)
                                {
                                    // ta is the cell the block is leaving and tb the cell ahead.
                                    // The block settles in ta when ta is empty play area and tb is
                                    // not empty: against a block, or at the far side of the square
                                    // where the next cell is outside. It also settles in ta when
                                    // ta is outside and tb holds a block, landing next to the
                                    // square, which then grows by one ring.
                                    ta = blockArray[testx, testy];
                                    tb = blockArray[testx + 1, testy];

                                    bool killcheck = false;

                                    //check for downward position collisions
                                    if (ta == 100 && tb != 100)
                                    {
                                        if (killcheck == false)
                                        {
                                            blockArray[testx, testy] = b.GetBlockColor();
                                            // killcheck keeps a block from settling twice in the
                                            // same frame.
                                            _blocklist.Remove(b);
                                            killcheck = true;
                                        }
                                    }
                                    //check for block collisions
                                    if (ta == 0 && tb >= 1 && tb <= 99)
                                    {
                                        if (killcheck == false)
                                        {
                                            blockArray[testx, testy] = b.GetBlockColor();
                                            _blocklist.Remove(b);
                                            killcheck = true;
                                            IncreasePlayFieldSize();
                                        }
                                    }
                                }
                            }

                            if (b.GetBlockVelocityY() > 0)
                            {
                                //check if block is too far out of the playfield
                                if (testy + 1 > GridSize)
                                {
                                    // A block moving down is killed once its row index reaches 18.
                                    b.KillBlock();
                                    kill = true;
                                }

                                if (kill == false)
                                {
                                    // Same landing rules for downward movement, comparing the
                                    // current cell with the one below it.
                                    ta = blockArray[testx, testy];
                                    tb = blockArray[testx, testy + 1];

                                    bool killcheck = false;

                                    //check for downward position collisions
                                    if (ta == 100 && tb != 100)
                                    {
                                        if (killcheck == false)
                                        {
                                            blockArray[testx, testy] = b.GetBlockColor();
                                            _blocklist.Remove(b);
                                            killcheck = true;
                                        }
                                    }
                                    //check for block collisions
                                    if (ta == 0 && tb >= 1 && tb <= 99)
                                    {
                                        if (killcheck == false)
                                        {
                                            blockArray[testx, testy] = b.GetBlockColor();
                                            _blocklist.Remove(b);
                                            killcheck = true;
                                            IncreasePlayFieldSize();
                                        }
                                    }
                                }                               
                            }
                            
                            if (b.GetBlockVelocityX() < 0)
                            {
                                //check if block is too far out of the playfield
                                if (testx < 0)
                                {
                                    // A block moving left is killed only once it is a full cell
                                    // left of the grid, since integer division truncates toward
                                    // zero.
                                    b.KillBlock();
                                    kill = true;
                                }

                                if (kill == false)
                                {
                                    // For left movement the block's top-left pixel is already in
                                    // the cell ahead, so the cell it is leaving is testx + 1 and
                                    // the cell ahead is testx; it settles in testx + 1.
                                    ta = blockArray[testx + 1, testy];
                                    tb = blockArray[testx, testy];

                                    bool killcheck = false;

                                    //check for downward position collisions
                                    if (ta == 100 && tb != 100)
                                    {
                                        if (killcheck == false)
                                        {
                                            blockArray[testx + 1, testy] = b.GetBlockColor();
                                            _blocklist.Remove(b);
                                            killcheck = true;
                                        }
                                    }
                                    //check for block collisions
                                    if (ta == 0 && tb >= 1 && tb <= 99)
                                    {
                                        if (killcheck == false)
                                        {
                                            blockArray[testx + 1, testy] = b.GetBlockColor();
                                            _blocklist.Remove(b);
                                            killcheck = true;
                                            IncreasePlayFieldSize();
                                        }
                                    }
                                }
                            }
                            
                            if (b.GetBlockVelocityY() < 0)
                            {
                                //check if block is too far out of the playfield
                                if (testy < 0)
                                {
                                    // A block moving up is killed once it is a full cell above the
                                    // grid.
                                    b.KillBlock();
                                    kill = true;
                                }

                                if (kill == false)
                                {
                                    // Upward movement mirrors the left case: the block leaves
                                    // testy + 1 and the cell ahead is testy.
                                    ta = blockArray[testx, testy + 1];
                                    tb = blockArray[testx, testy];

                                    bool killcheck = false;

                                    //check for downward position collisions
                                    if (ta == 100 && tb != 100)
                                    {
                                        if (killcheck == false)
                                        {
                                            blockArray[testx, testy + 1] = b.GetBlockColor();
                                            _blocklist.Remove(b);
                                            killcheck = true;
                                        }
                                    }
                                    //check for block collisions
                                    if (ta == 0 && tb >= 1 && tb <= 99)
                                    {
                                        if (killcheck == false)
                                        {
                                            blockArray[testx, testy + 1] = b.GetBlockColor();
                                            _blocklist.Remove(b);
                                            killcheck = true;
                                            IncreasePlayFieldSize();
                                        }
                                    }
                                }
                            }                          
                            
                            // Blocks move through UpdateBlockInAlarm while the alarm is on and
                            // through UpdateBlock otherwise.
                            if (playFieldAlarm == true)
                            {
                                b.UpdateBlockInAlarm();
                            }
                            else
                            {
                                b.UpdateBlock();
                            }                            
                        });

                        //**PLAYFIELD SIZE - Reduces the play field size as long as no blocks are added.
                        if (dragging == false)
                        {
                            // Shrinking pauses during a drag so the line under the cursor keeps
                            // its indices.
                            DecreasePlayFieldSize();
                        }

                        //**MATCH SEARCH
                        TestBlocks(false);

                        //**Check for newly dropped bombs in the play field.
                        CheckForNewlyDroppedBombs();

                        //**KEEPS THE CURSOR WITHIN THE VIEW PORT**
                        if (mousePosition.X < 0) mousePosition.X = 0;
                        // Keeps the cursor on the back buffer, then (below) inside the grid's
                        // pixel square, 133 to 708 across and 72 to 647 down.
                        if (mousePosition.X > ScreenManager.GraphicsDevice.PresentationParameters.BackBufferWidth - Cursor.Width) mousePosition.X = ScreenManager.GraphicsDevice.PresentationParameters.BackBufferWidth - Cursor.Width;
                        if (mousePosition.Y < 0) mousePosition.Y = 0;
                        if (mousePosition.Y > ScreenManager.GraphicsDevice.PresentationParameters.BackBufferHeight - Cursor.Height) mousePosition.Y = ScreenManager.GraphicsDevice.PresentationParameters.BackBufferHeight - Cursor.Height;
                                            
                       mousePosition.X = MathHelper.Clamp(mousePosition.X, playFieldPosition.X, playFieldPosition.X + (32 * GridSize) - 1);
                       mousePosition.Y = MathHelper.Clamp(mousePosition.Y, playFieldPosition.Y, playFieldPosition.Y + (32 * GridSize) - 1);

                       // The stick is read for the player chosen in the settings. Tilts within 0.3
                       // are ignored, tilts beyond 0.95 move at full speed and tilts in between at
                       // half speed; Y is negated because stick-up is positive while screen Y
                       // grows downward. The cursor only moves freely when no drag button is held.
                       float thumbX = GamePad.GetState((PlayerIndex)KollectivXbox360.ScreenManager.gameSettings.selPlayerIndex).ThumbSticks.Left.X;
                       float thumbY = GamePad.GetState((PlayerIndex)KollectivXbox360.ScreenManager.gameSettings.selPlayerIndex).ThumbSticks.Left.Y;
                                              
                       if (thumbX < -0.3 || thumbX > 0.3)
                        {
                            if (thumbX < -0.95 || thumbX > 0.95)
                            {                                
                                thumbXSpeed = thumbX * gamePadCursorSpeed;
                                if (gamePadButtonOnePressed == false && gamePadButtonTwoPressed == false)
                                {
                                    mousePosition.X = mousePosition.X + thumbXSpeed;
                                }
                            }
                            else
                            {                                
                                thumbXSpeed = thumbX * (gamePadCursorSpeed / 2);
                                if (gamePadButtonOnePressed == false && gamePadButtonTwoPressed == false)
                                {
                                    mousePosition.X = mousePosition.X + thumbXSpeed;
                                }
                            }
                        }

                        if (thumbY < -0.3 || thumbY > 0.3)
                        {
                            if (thumbY < -0.95 || thumbY > 0.95)
                            {                                
                                thumbYSpeed = (thumbY * -1) * gamePadCursorSpeed;
                                if (gamePadButtonOnePressed == false && gamePadButtonTwoPressed == false)
                                {
                                    mousePosition.Y = mousePosition.Y + thumbYSpeed;
                                }
                            }
                            else
                            {                                
                                thumbYSpeed = (thumbY * -1) * (gamePadCursorSpeed /2);
                                if (gamePadButtonOnePressed == false && gamePadButtonTwoPressed == false)
                                {
                                    mousePosition.Y = mousePosition.Y + thumbYSpeed;
                                }
                            }
                        }


                        // Converts the cursor pixel to a grid cell, rounding up when it lies in
                        // the last 3 pixels of a cell: offset 61 has remainder 29 and becomes cell
                        // 2, while offset 60 stays in cell 1.
                        if (mousePosition.X >= playFieldPosition.X && mousePosition.X <= playFieldPosition.X + (32 * GridSize) - 1)
                        {
                            if (mousePosition.Y >= playFieldPosition.Y && mousePosition.Y <= playFieldPosition.Y + (32 * GridSize) - 1)
                            {
                                msx = (int)mousePosition.X - (int)playFieldPosition.X;
                                msy = (int)mousePosition.Y - (int)playFieldPosition.Y;

                                if ((msx % 32) > 28)
                                {
                                    msx = (msx / 32) + 1;
                                }
                                else
                                {
                                    msx  = msx / 32;
                                }

                                if ((msy % 32) > 28)
                                {
                                    msy = (msy / 32) + 1;
                                }
                                else
                                {
                                    msy = msy / 32;
                                }                           
                            }
                        }

                        //if the Gamepad A or X buttons are pressed, set the mousexdrag & mouseydrag and allow dragging
                        if (GamePad.GetState((PlayerIndex)KollectivXbox360.ScreenManager.gameSettings.selPlayerIndex).Buttons.A == ButtonState.Pressed)
                        {
                            // A fresh press of A starts a drag, clearing the totals and locks so
                            // the first slide can go either way.
                            if (gamePadButtonOnePressed == false)
                            {
                                mouseDragX = 0;
                                mouseDragY = 0;
                                mouseDragXLock = false;
                                mouseDragYLock = false;
                                gamePadButtonOnePressed = true;
                                dragging = true;
                            }
                        }

                        // X works exactly like A, with its own held flag.
                        if (GamePad.GetState((PlayerIndex)KollectivXbox360.ScreenManager.gameSettings.selPlayerIndex).Buttons.X == ButtonState.Pressed)
                        {
                            if (gamePadButtonTwoPressed == false)
                            {
                                mouseDragX = 0;
                                mouseDragY = 0;
                                mouseDragXLock = false;
                                mouseDragYLock = false;
                                gamePadButtonTwoPressed = true;
                                dragging = true;
                            }
                        }

                        if (GamePad.GetState((PlayerIndex)KollectivXbox360.ScreenManager.gameSettings.selPlayerIndex).Buttons.A == ButtonState.Released)
                        {
                            // Releasing the button ends the drag and clears the locks, the locked
                            // line and the outline.
                            if (gamePadButtonOnePressed == true)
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
                        }

                        if (GamePad.GetState((PlayerIndex)KollectivXbox360.ScreenManager.gameSettings.selPlayerIndex).Buttons.X == ButtonState.Released)
                        {
                            if (gamePadButtonTwoPressed == true)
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
                        }

                        // During a drag the stick offset is added to the drag totals and to the
                        // cursor at 1/1.3 scale, truncated to whole pixels. At full tilt with
                        // speed 4 that is 3 pixels per frame, so the default threshold of 24 is
                        // passed after 9 frames; at half speed the step is 0 or 1 pixel.
                        if (gamePadButtonOnePressed == true || gamePadButtonTwoPressed == true)
                        {
                            //when the cursor is moved and a button is pressed, enable dragging and calculate total movement from cursor origin.
                            mouseDragX += (int)(thumbXSpeed / 1.3);
                            mouseDragY += (int)(thumbYSpeed / 1.3);

                            mousePosition.X = mousePosition.X + (int)(thumbXSpeed / 1.3);
                            mousePosition.Y = mousePosition.Y + (int)(thumbYSpeed / 1.3);

                            thumbXSpeed = 0;
                            thumbYSpeed = 0;

                            //slide horizontal tests
                            if (mouseDragX < -slideSensitivity)
                            {
                                // A vertical lock blocks horizontal slides. The drag total is
                                // reset, so each further slide needs another full threshold. The
                                // row is the locked one if there is one, else the cursor's, and it
                                // must lie inside the play square; with line locking on, the first
                                // slide locks both the axis and the row.
                                if (mouseDragYLock == false)
                                {
                                    mouseDragX = 0;
                                    int tx = ((GridSize - playFieldSize) / 2);
                                    int ttx = tx + playFieldSize - 1;
                                    int ty = ((GridSize - playFieldSize) / 2);
                                    int tty = ty + (playFieldSize - 1);
                                    int li = 0;

                                    if (lockYPos != 0)
                                    {
                                        li = lockYPos;
                                    }
                                    else
                                    {
                                        li = msy;
                                    }

                                    if (li >= ty && li <= tty)
                                    {
                                        moveBlocksLeft(tx, ttx, li);

                                        if (lineLockingEnabled == true)
                                        {
                                            mouseDragXLock = true;
                                            lockYPos = li;
                                        }
                                    }
                                }
                            }

                            // A rightward slide follows the same rules.
                            if (mouseDragX > slideSensitivity)
                            {
                                if (mouseDragYLock == false)
                                {
                                    mouseDragX = 0;
                                    int tx = ((GridSize - playFieldSize) / 2);
                                    int ttx = tx + playFieldSize - 1;
                                    int ty = ((GridSize - playFieldSize) / 2);
                                    int tty = ty + (playFieldSize - 1);
                                    int li = 0;

                                    if (lockYPos != 0)
                                    {
                                        li = lockYPos;
                                    }
                                    else
                                    {
                                        li = msy;
                                    }

                                    if (li >= ty && li <= tty)
                                    {
                                        moveBlocksRight(tx, ttx, li);

                                        if (lineLockingEnabled == true)
                                        {
                                            mouseDragXLock = true;
                                            lockYPos = li;
                                        }
                                    }
                                }
                            }

                            //slide vertical tests
                            if (mouseDragY < -slideSensitivity)
                            {
                                // Vertical slides mirror the horizontal ones, using the locked or
                                // cursor column and the square's first and last index.
                                if (mouseDragXLock == false)
                                {
                                    mouseDragY = 0;
                                    int tx = ((GridSize - playFieldSize) / 2);
                                    int ttx = tx + (playFieldSize - 1);
                                    int ty = ((GridSize - playFieldSize) / 2);
                                    int tty = ty + playFieldSize - 1;
                                    int li = 0;

                                    if (lockXPos != 0)
                                    {
                                        li = lockXPos;
                                    }
                                    else
                                    {
                                        li = msx;
                                    }

                                    if (li >= ty && li <= tty)
                                    {
                                        moveBlocksUp(li, tx, ttx);

                                        if (lineLockingEnabled == true)
                                        {
                                            mouseDragYLock = true;
                                            lockXPos = li;
                                        }
                                    }
                                }
                            }

                            if (mouseDragY > slideSensitivity)
                            {
                                if (mouseDragXLock == false)
                                {
                                    mouseDragY = 0;
                                    int tx = ((GridSize - playFieldSize) / 2);
                                    int ttx = tx + (playFieldSize - 1);
                                    int ty = ((GridSize - playFieldSize) / 2);
                                    int tty = ty + playFieldSize - 1;
                                    int li = 0;

                                    if (lockXPos != 0)
                                    {
                                        li = lockXPos;
                                    }
                                    else
                                    {
                                        li = msx;
                                    }

                                    if (li >= ty && li <= tty)
                                    {
                                        moveBlocksDown(li, tx, ttx);

                                        if (lineLockingEnabled == true)
                                        {
                                            mouseDragYLock = true;
                                            lockXPos = li;
                                        }
                                    }
                                }
                            }
                        }

                        //**Keeps the mouse cursor values within the array
                        msx = (int)MathHelper.Clamp((float)msx, 0, GridSize - 1);
                        // Keeps the cell indices inside the 18x18 grid; the rounding above can
                        // yield 18 when the cursor is at the grid's far edge.
                        msy = (int)MathHelper.Clamp((float)msy, 0, GridSize - 1);

                        //selection line can only be updated when in play mode
                        updateSelectionLine();

                        //**CURSOR - Smoothly rotate the cursor**
                        cursorRotation += 6.27f * timeDelta;
                        // 6.27 radians per second is about one turn per second; the value wraps to
                        // stay small.
                        if (cursorRotation > 6.27)
                        {
                            cursorRotation -= 6.27f;
                        }

                        if (playFieldAlarm == true)
                        {
                            // Warning overlays turn a quarter turn per second.
                            warningBlockAlarmRotation += 1.57f * timeDelta;
                            if (warningBlockAlarmRotation > 6.275)
                            {
                                warningBlockAlarmRotation -= 6.27f;
                            }
                        }

                        pCursorSystem.Emitter.PositionData.Position = new Vector3(mousePosition.X, mousePosition.Y, 0);

                        // Alternates every frame, so the cursor trail gets one particle every
                        // second frame.
                        addCursorParticles = !addCursorParticles;

                        if (addCursorParticles == true)
                        {
                            pCursorSystem.AddParticles(1);
                        }
                        break;

                    case GameState.StateGameOver:

                        // The alarm loop is stopped and its instance disposed on game over.
                        if (alarmSoundPlaying == true)
                        {
                            alarmWarningSoundInstance.Stop();
                            alarmWarningSoundInstance.Dispose();
                            alarmSoundPlaying = false;
                        }

                        //**MUSIC - Fades out the music**
                        if (gameTrackPlaying == true)
                        {
                            FadeOutMusic = true;
                        }
                        
                        //**GameOver - plays sound for the game over and to adds the score to the hi-scores.**
                        if (gameOverPlaying == false)
                        {
                            // The static flag makes the game-over voice start only once.
                            gameOverPlaying = true;
                            gameOverSoundPlaying = gameOverSound.Play(KollectivXbox360.ScreenManager.gameSettings.voiceVolume, 0f, 0f);
                        }

                        // The mode value 0, 1 or 2 is passed to the high-score screen; any other
                        // value passes 0.
                        int gameMode = 0;

                        if (KollectivXbox360.ScreenManager.gameSettings.gameMode.Equals(0))
                        {
                            gameMode = 0;
                        }

                        if (KollectivXbox360.ScreenManager.gameSettings.gameMode.Equals(1))
                        {
                            gameMode = 1;
                        }

                        if (KollectivXbox360.ScreenManager.gameSettings.gameMode.Equals(2))
                        {
                            gameMode = 2;
                        }

                        //Game over delay timer
                        timeElapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
                        // After three seconds, a trial build shows the trial screen; otherwise the
                        // background, main menu and high-score screen are pushed in that order and
                        // this screen is removed.
                        gameOverDelay += timeElapsed;
                        
                        //When game over delay is complete, change states to quit the game and calculate high scores
                        if (gameOverDelay > 3.0f)
                        {
                            gameOverPlaying = false;
                            gameOverDelay = 0.0f;                          

                            if (ScreenManager.IsTrialMode() == true)
                            {
                                currentState = GameState.TrialOver;                                
                            }
                            else
                            {
                                ScreenManager.AddScreen(new BackgroundScreen(), (PlayerIndex)KollectivXbox360.ScreenManager.gameSettings.selPlayerIndex);
                                ScreenManager.AddScreen(new MainMenuScreen(), (PlayerIndex?)KollectivXbox360.ScreenManager.gameSettings.selPlayerIndex);
                                ScreenManager.AddScreen(new HighScoresScreen(false, _score, gameMode, true), (PlayerIndex?)KollectivXbox360.ScreenManager.gameSettings.selPlayerIndex);
                                ScreenManager.RemoveScreen(this);                            
                            }                            
                        }                        
                        break;
                       
                    case GameState.StateLevelComplete:

                        // The fade request is repeated every frame this state lasts, so the music
                        // stays faded down.
                        FadeOutMusic = true;
                            
                        if (alarmSoundPlaying == true)
                        {
                            alarmWarningSoundInstance.Stop();
                            alarmSoundPlaying = false;
                            playFieldAlarm = false;
                        }

                        setBackgroundImage();               
                        
                        // In-flight blocks are discarded; the pop pattern uses the square's
                        // end-exclusive bounds.
                        _blocklist.Clear();

                        bX = (GridSize - playFieldSize) / 2;
                        eX = bX + playFieldSize;
                        bY = (GridSize - playFieldSize) / 2;
                        eY = bY + playFieldSize;

                        //Create a pop pattern
                        if (_popBlocks == false && _popBlocksDone == false)
                        {
                            // The pop starts at the square's top-left cell.
                            _blocksPopped = 0;
                            _popBlockX = bX;
                            _popBlockY = bY;
                            _popBlocks = true;
                        }
                        //pop remaining blocks row by row
                        if (_popBlocks == true && _popBlocksDone == false)
                        {
                            // One cell per frame, row by row: particles at the cell, a count if it
                            // held a block, then the cell is emptied. Size 4 takes 16 frames.
                            if (pEndLevelBlockClearSystem.Visible == false)
                            {
                                pEndLevelBlockClearSystem.Enabled = true;
                                pEndLevelBlockClearSystem.Visible = true;
                            }
                            pEndLevelBlockClearSystem.Emitter.PositionData.Position = new Vector3(playFieldPosition.X + (_popBlockX * 32) + 16, playFieldPosition.Y + (_popBlockY * 32) + 16, 0);
                            pEndLevelBlockClearSystem.AddParticles(25);

                            if (blockArray[_popBlockX, _popBlockY] != 100 && blockArray[_popBlockX, _popBlockY] != 0)
                            {
                                _blocksPopped++;
                            }
                            blockArray[_popBlockX, _popBlockY] = 100;

                            //Pop blocks algorithm
                            _popBlockX++;
                            // Past the last column the walk moves to the next row; past the last
                            // row it sets the delay flag.
                            if (_popBlockX >= eX)
                            {
                                _popBlockX = bX;
                                _popBlockY++;
                                if (_popBlockY >= eY)
                                {
                                    _popBlocksDone = true;
                                    _popBlocks = false;
                                    _popDelay = true;                                    
                                }
                            }
                        }

                        //wait for pop blocks to finish before moving on to score animation
                        if(_popDelay == true)
                        {
                            // Waits 2.15 seconds for the pop particles, hides that system and
                            // starts the tally.
                            timeElapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
                            counter += timeElapsed;

                            if (counter > 2.15)
                            {
                                pEndLevelBlockClearSystem.Enabled = false;
                                pEndLevelBlockClearSystem.Visible = false;
                                counter = 0.0f;
                                currentState = GameState.StateEndOfLevel;
                            }
                        }
                        
                        break;

                    case GameState.StateEndOfLevel:                        
                        setBackgroundImage();

                        // Tally timing: a 1 second intro, then one popped block every 0.05 s at 10
                        // points each, then one second per frame at 5 points each, then a wait
                        // before the next level.
                        timeElapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;                        
                        counter += timeElapsed;

                        //delay for intro sound and text
                        if (counter > 1.0 && endoflevelstate == 0)
                        {
                            // counter restarts for the pause between blocks.
                            endoflevelstate = 1;
                            counter = 0.0f;
                        }
                        
                        //adds points based on remainder of blocks popped
                        if (endoflevelstate == 1 && _blocksPopped > 0)
                        {                            
                            _blocksPopped--;
                            this.ScreenManager.PlayMenuPing();                            
                            _score += 10;
                            endoflevelstate = 2;
                        }

                        // This check comes after the counting step, so when the last block has
                        // just been counted the step is already 2 and the tally goes 2, 1, then 3.
                        if (endoflevelstate == 1 && _blocksPopped == 0)
                        {
                            endoflevelstate = 3;
                        }

                        if (endoflevelstate == 2 && counter > 0.05)
                        {
                            counter = 0.0f;
                            endoflevelstate = 1;                            
                        }

                        //adds points based on remainder of countdown timer
                        if (endoflevelstate == 3 && curLevelTimer > 0)
                        {
                            // No delay here: one second is counted per frame.
                            curLevelTimer--;                            
                            this.ScreenManager.PlayMenuPing();
                            _score += 5;
                        }
                            
                        if (endoflevelstate == 3 && curLevelTimer == 0)
                        {
                            // counter also grows at the top of this case, so here it advances
                            // twice per frame and passes 5.0 after about 2.5 seconds.
                            counter += timeElapsed;
                            if (counter > 5.0f)
                            {
                                endoflevelstate = 4;
                            }
                        }

                        //returns to main game play
                        if (endoflevelstate == 4)
                        {
                            // Resets the tally, advances the level and builds it; a trial stops
                            // after level 4 is completed.
                            endoflevelstate = 0;
                            _blocksPopped = 0;
                            curLevelTimer = 0;
                            counter = 0.0f;
                            _level++;
                            NextLevel();
                                
                            // The trial limit is checked after NextLevel, so the next grid is
                            // already built when the trial screen appears.
                            if(this.ScreenManager.IsTrialMode() && _level > 4)
                            {                                
                                currentState = GameState.TrialOver;
                            }
                            else
                            {
                                currentState = GameState.StateReady;
                            }                            
                        }
                        break;

                    case GameState.StatePausing:

                        //**BACKGROUND - Keeps track of the background the player is currently on
                        setBackgroundImage();

                        // The first branch waits for pausePass, which Draw sets after capturing
                        // the blurred frame, then pauses the audio and pushes the pause screen.
                        // The second branch runs on the next Update that reaches this switch with
                        // paused set; it resumes audio and play and clears the blur for the next
                        // pause.
                        if (paused == false && pausePass == true)
                        {
                            if (alarmSoundPlaying)
                            {
                                alarmWarningSoundInstance.Pause();
                            }

                            gameTrackInstance.Pause();
                            paused = true;
                            ScreenManager.AddScreen(new KollectivPauseScreen(), (PlayerIndex)KollectivXbox360.ScreenManager.gameSettings.selPlayerIndex);
                        }
                        else if(paused == true && pausePass == true)
                        {
                            if (alarmSoundPlaying)
                            {
                                alarmWarningSoundInstance.Resume();
                            }

                            gameTrackInstance.Resume();
                            paused = false;
                            pausePass = false;
                            AlreadyBlurred = false;
                            currentState = GameState.StatePlaying;
                        }

                        break;

                    case GameState.StateLoading:

                        // The first level is built only after LoadContent has finished; NextLevel
                        // then rebuilds the grid at the level's own size.
                        if (initialContentLoad == true)
                        {
                            InitializePlayField();
                            NextLevel();
                            currentState = GameState.StateReady;                                                 
                        }
                        break;

                    case GameState.Test:                        
                        break;

                    case GameState.TrialOver:                                
                        break;
                }

                // Particles advance only while the screen is active.
                pSystemManager.UpdateAllParticleSystems(timeDelta);                
            }
        }
        #endregion

        #region HandleInput method
        /// <summary>
        /// Handles pause, trial-screen exit and keyboard sliding; gamepad dragging happens in
        /// Update.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }

            // Input arrays are indexed by the player chosen in the settings.
            int playerIndex = KollectivXbox360.ScreenManager.gameSettings.selPlayerIndex;

            // Look up inputs for the active player profile.
            KeyboardState keyboardState = input.CurrentKeyboardStates[playerIndex];
            
            PlayerIndex player;
            GamePadState gamePadState = input.CurrentGamePadStates[playerIndex];

            // A pad that is no longer connected but was connected before also forces a pause.
            bool gamePadDisconnected = !gamePadState.IsConnected && input.GamePadWasConnected[playerIndex];

            // Pause the game if its the correct gamestate or if the controller is lost or disconnected.
            if ((input.IsPauseGame((PlayerIndex)playerIndex) && (currentState == GameState.StatePlaying)) || gamePadDisconnected)
            {
                currentState = GameState.StatePausing;
                return;
            }

            if (currentState == GameState.TrialOver)
            {
                // Select or cancel on the trial screen returns to the main menu.
                if (input.IsMenuCancel((PlayerIndex)KollectivXbox360.ScreenManager.gameSettings.selPlayerIndex, out player) || input.IsMenuSelect((PlayerIndex)KollectivXbox360.ScreenManager.gameSettings.selPlayerIndex, out player))
                {
                    this.ScreenManager.AddScreen(new BackgroundScreen(), (PlayerIndex)KollectivXbox360.ScreenManager.gameSettings.selPlayerIndex);
                    this.ScreenManager.AddScreen(new MainMenuScreen(), (PlayerIndex)KollectivXbox360.ScreenManager.gameSettings.selPlayerIndex);
                    ExitScreen();
                }
            }
            else if (currentState == GameState.StatePlaying)
            {
                // Keyboard control (controlType 0) is read only once every keyDelay (5) calls,
                // which limits how fast keys repeat.
                keyCounter--;
                if (keyCounter <= 0)
                {
                    keyCounter = keyDelay;

                    if (KollectivXbox360.ScreenManager.gameSettings.controlType == 0)
                    {
                        // An arrowPosition of 0 or below selects a row: row = start -
                        // arrowPosition, so at size 4 positions 0 to -3 are rows 7 to 10. Down
                        // moves the selection down and, past the last row, wraps to column mode at
                        // the last column; Up moves toward column mode. Left and Right slide the
                        // selected row. Row and column are computed before the keys change
                        // arrowPosition.
                        if (arrowPosition <= 0)
                        {
                            int tx = ((GridSize - playFieldSize) / 2);
                            int ttx = tx + playFieldSize - 1;
                            int ty = ((GridSize - playFieldSize) / 2) + (arrowPosition * -1);

                            if (Keyboard.GetState().IsKeyDown(Keys.Down))
                            {
                                arrowPosition--;

                                if (arrowPosition < -playFieldSize + 1)
                                {
                                    arrowPosition = playFieldSize;
                                }
                            }

                            if (Keyboard.GetState().IsKeyDown(Keys.Up))
                            {
                                arrowPosition++;
                            }

                            if (Keyboard.GetState().IsKeyDown(Keys.Left))
                            {
                                moveBlocksLeft(tx, ttx, ty);
                            }

                            if (Keyboard.GetState().IsKeyDown(Keys.Right))
                            {
                                moveBlocksRight(tx, ttx, ty);
                            }                                                                                    
                        }
                        else
                        {
                            // A positive arrowPosition selects a column: start + arrowPosition -
                            // 1, so at size 4 positions 1 to 4 are columns 7 to 10. Right past the
                            // last column wraps to the bottom row, and Left back to 0 returns to
                            // the first row. Down and Up slide the column.
                            int tx = ((GridSize - playFieldSize) / 2) + (arrowPosition - 1);
                            int ty = ((GridSize - playFieldSize) / 2);
                            int tty = ty + (playFieldSize - 1);

                            if (Keyboard.GetState().IsKeyDown(Keys.Left))
                            {
                                arrowPosition--;
                            }

                            if (Keyboard.GetState().IsKeyDown(Keys.Right))
                            {
                                arrowPosition++;

                                if (arrowPosition > playFieldSize)
                                {
                                    arrowPosition = playFieldSize * -1 + 1;
                                }
                            }

                            if (Keyboard.GetState().IsKeyDown(Keys.Down))
                            {
                                moveBlocksDown(tx, ty, tty);
                            }
                            if (Keyboard.GetState().IsKeyDown(Keys.Up))
                            {
                                moveBlocksUp(tx, ty, tty);
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Draw method
        /// <summary>
        /// Draws the gameplay screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {            
            //** CLEAR the GRAPHICS DEVICE **
            ScreenManager.GraphicsDevice.Clear(ClearOptions.Target, Color.White, 0, 0);

            // Draws in layers: backdrop, play field, level backdrop and HUD frame, then the
            // per-state content in one sprite batch, then particles, the cursor and the transition
            // fade. While pausing and not yet blurred, the whole batch goes to rTarg instead of
            // the screen.
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // Rendering goes to rTarg only on the first pause frame; the pausing case turns it
            // into the blur and switches back.
            if (currentState == GameState.StatePausing && AlreadyBlurred == false)
            {
                ScreenManager.GraphicsDevice.SetRenderTarget(rTarg);
            }

            spriteBatch.Begin();

            spriteBatch.Draw(mainGameBackground, Vector2.Zero, Color.White);

            // The play field and its border switch to their alarm textures while playFieldAlarm is
            // on.
            if (playFieldAlarm == false)
            {
                spriteBatch.Draw(PlayField, new Vector2(playFieldPosition.X, playFieldPosition.Y), new Color(255, 255, 255, 165));                
                spriteBatch.Draw(PlayFieldBorder, new Vector2(0, 0), new Color(255, 255, 255, 255));                
            }
            else
            {                
                spriteBatch.Draw(PlayFieldAlarm, new Vector2(playFieldPosition.X, playFieldPosition.Y), new Color(255, 255, 255, 165));                
                spriteBatch.Draw(PlayFieldBorderAlarm, new Vector2(0, 0), new Color(255, 255, 255, 255));                
            }

            // The level backdrop is drawn at alpha 160 over the field, and the field again at
            // alpha 165 on top.
            spriteBatch.Draw(gameBackgrounds[currentBg], backgroundPosition, new Color(Color.White, 160));

            if (playFieldAlarm == false)
            {
                spriteBatch.Draw(PlayField, new Vector2(playFieldPosition.X, playFieldPosition.Y), new Color(255, 255, 255, 165));                
            }
            else
            {                
                spriteBatch.Draw(PlayFieldAlarm, new Vector2(playFieldPosition.X, playFieldPosition.Y), new Color(255, 255, 255, 165));                
            }

            spriteBatch.Draw(HUD, Vector2.Zero, Color.White);

            // Whole seconds shown in the HUD.
            int disTimer = (int)_timer;

            switch (currentState)
            {                                
                case GameState.StatePlaying: 

                    #region warning blocks
                    // Rotating warning overlays go on every occupied cell of the square's outer
                    // ring, drawn at 1.5x around the cell centre.
                    if (playFieldAlarm)
                    {                        
                        int startx = ((GridSize - playFieldSize) / 2);
                        int endx = startx + playFieldSize - 1;
                        int starty = ((GridSize - playFieldSize) / 2);
                        int endy = starty + (playFieldSize - 1);

                        for (int x = startx; x < endx + 1; x++)
                        {
                            for (int y = starty; y < endy + 1; y++)
                            {
                                if (blockArray[x, y] != 100)
                                {
                                    if (x == startx || x == endx || y == starty || y == endy)
                                    {
                                        spriteBatch.Draw(warningBlock, new Vector2(playFieldPosition.X + (32 * x) + 16, playFieldPosition.Y + (32 * y) + 16), new Rectangle(0, 0, 32, 32), Color.White, warningBlockAlarmRotation, new Vector2(16, 16), 1.5f, SpriteEffects.None, 0.5f);
                                    }
                                }
                            }
                        }
                    }
                    #endregion

                    // Every grid cell is drawn through DrawBlockPiece; outside cells (0) draw
                    // nothing.
                    for (int x = 0; x <= 17; x++)
                    {
                        for (int y = 0; y <= 17; y++)
                        {
                            DrawBlockPiece(blockArray[x, y], spriteBatch, x, y);
                        }
                    }

                    #region HUD
                    // HUD: the score with thousands separators; in mode 0 also the remaining
                    // groups, the time (red and larger at 10 seconds or less) and the level.
                    spriteBatch.DrawString(gameMiramonte26, "Score", new Vector2(850, 70), Color.Black);
                    output = string.Format("{0:N0}", _score);
                    HUDOrigin = gameMiramonte26.MeasureString(output) / 2;
                    HUDPos = new Vector2(910, 123);
                    spriteBatch.DrawString(gameMiramonte26, output, HUDPos, new Color((byte)99, (byte)156, (byte)99), 0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);

                    if(KollectivXbox360.ScreenManager.gameSettings.gameMode == 0)
                    {
                        spriteBatch.DrawString(gameMiramonte26, "Remaining", new Vector2(840, 163), Color.Black);
                        // A negative remaining count is raised to 0 in the field itself, not only
                        // for display.
                        if (_blocks < 0)
                        {
                            _blocks = 0;
                        }

                        output = _blocks.ToString();
                        HUDOrigin = gameStentiga54.MeasureString(output) / 2;                    
                        HUDPos = new Vector2(910, 235);                     
                        spriteBatch.DrawString(gameStentiga54, output, HUDPos, new Color((byte)202, (byte)82, (byte)82), 0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);                    

                        spriteBatch.DrawString(gameMiramonte26, "Time", new Vector2(938, 266), Color.Black);
                        output = disTimer.ToString();
                        HUDOrigin = gameMiramonte34.MeasureString(output) / 2;
                        HUDPos = new Vector2(970, 325);

                        if (curLevelTimer <= 10)
                        {
                            spriteBatch.DrawString(gameMiramonte34, output, HUDPos, Color.Red, 0f, HUDOrigin, 1.25f, SpriteEffects.None, 0.5f);
                        }
                        else
                        {
                            spriteBatch.DrawString(gameMiramonte34, output, HUDPos, new Color((byte)81, (byte)130, (byte)163), 0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);
                        }

                        spriteBatch.DrawString(gameMiramonte26, "Level", new Vector2(810, 266), Color.Black);
                        output = _level.ToString();
                        HUDOrigin = gameMiramonte34.MeasureString(output) / 2;                        
                        HUDPos = new Vector2(845, 325);
                        spriteBatch.DrawString(gameMiramonte34, output, HUDPos, new Color((byte)144, (byte)125, (byte)18), 0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);
                    }
                    #endregion
                    
                    // Mode 1 shows only the time, in the slot used for the target count.
                    if (KollectivXbox360.ScreenManager.gameSettings.gameMode == 1)
                    {
                        spriteBatch.DrawString(gameMiramonte26, "Time", new Vector2(880, 163), Color.Black);
                        output = disTimer.ToString();
                        HUDOrigin = gameFont.MeasureString(output) / 2;
                        HUDPos = new Vector2(910, 235);
                        
                        if (curLevelTimer <= 10)
                        {
                            spriteBatch.DrawString(gameFont, output, HUDPos, Color.Red, 0f, HUDOrigin, 1.3f, SpriteEffects.None, 0.5f);
                        }
                        else
                        {
                            spriteBatch.DrawString(gameFont, output, HUDPos, new Color((byte)202, (byte)82, (byte)82), 0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);
                        }
                    }                                    

                    _blocklist.ForEach(b =>
                    {
                        b.DrawBlock(spriteBatch);
                    });

                    #region Mouse position CURSOR
                    int tx = ((GridSize - playFieldSize) / 2);
                    int ttx = tx + playFieldSize - 1;
                    int ty = ((GridSize - playFieldSize) / 2);
                    int tty = ty + playFieldSize - 1;

                    // The highlight box is drawn only when the cursor cell is inside the play
                    // square.
                    if (msx >= tx && msx <= ttx && msy >= ty && msy <= tty)
                    {
                        spriteBatch.Draw(Box, new Vector2(playFieldPosition.X + (32 * msx), playFieldPosition.Y + (32 * msy)), Color.White);
                    }
                    #endregion

                    #region Blockcounter
                    // The combo image is chosen by group count and drawn with the fading alpha,
                    // rotation and scale animated in Update; either the latest call's count or the
                    // stored label count can select it.
                    if (comboShatter == 2 || comboLabel == 2)
                    {
                        HUDOrigin = new Vector2(combo.Width / 2, combo.Height / 2);
                        HUDPos = new Vector2(433, 370);
                        spriteBatch.Draw(combo, HUDPos, new Rectangle(0, 0, combo.Width, combo.Height), new Color((byte)255, (byte)255, (byte)255, (byte)comboAlpha), comboRotation, HUDOrigin, comboScale, SpriteEffects.None, 0);                       
                    }

                    if (comboShatter == 3 || comboLabel == 3)
                    {
                        HUDOrigin = new Vector2(excellent.Width / 2, excellent.Height / 2);
                        HUDPos = new Vector2(433, 370);
                        spriteBatch.Draw(excellent, HUDPos, new Rectangle(0, 0, excellent.Width, excellent.Height), new Color((byte)255, (byte)255, (byte)255, (byte)comboAlpha), comboRotation, HUDOrigin, comboScale, SpriteEffects.None, 0);
                    }

                    if (comboShatter == 4 || comboLabel == 4)
                    {
                        HUDOrigin = new Vector2(spectacular.Width / 2, spectacular.Height / 2);
                        HUDPos = new Vector2(433, 370);
                        spriteBatch.Draw(spectacular, HUDPos, new Rectangle(0, 0, spectacular.Width, spectacular.Height), new Color((byte)255, (byte)255, (byte)255, (byte)comboAlpha), comboRotation, HUDOrigin, comboScale, SpriteEffects.None, 0);
                    }

                    if (comboShatter >= 5 || comboLabel >= 5)
                    {
                        HUDOrigin = new Vector2(kollectiv.Width / 2, kollectiv.Height / 2);
                        HUDPos = new Vector2(433, 370);
                        spriteBatch.Draw(kollectiv, HUDPos, new Rectangle(0, 0, kollectiv.Width, kollectiv.Height), new Color((byte)255, (byte)255, (byte)255, (byte)comboAlpha), comboRotation, HUDOrigin, comboScale, SpriteEffects.None, 0);
                    }                    
                    #endregion

                    break;

                case GameState.StateReady:
                    // Ready image at the alpha faded in Update.
                    spriteBatch.Draw(ready, new Vector2(293, 280), new Color(Color.White, (byte)readyAlpha));
                    break;

                case GameState.StateGameOver:

                    // Grid only, with no HUD and no in-flight blocks.
                    for (int x = 0; x <= 17; x++)
                    {
                        for (int y = 0; y <= 17; y++)
                        {
                            DrawBlockPiece(blockArray[x, y], spriteBatch, x, y);
                        }
                    }

                    break;

                case GameState.StateLevelComplete:
                    // Grid and HUD while the pop pattern runs.
                    for (int x = 0; x <= 17; x++)
                    {
                        for (int y = 0; y <= 17; y++)
                        {
                            DrawBlockPiece(blockArray[x, y], spriteBatch, x, y);
                        }
                    }

                    spriteBatch.DrawString(gameMiramonte26, "Score", new Vector2(850, 70), Color.Black);
                    output = string.Format("{0:N0}", _score);
                    HUDOrigin = gameMiramonte26.MeasureString(output) / 2;
                    HUDPos = new Vector2(910, 123);
                    spriteBatch.DrawString(gameMiramonte26, output, HUDPos, new Color((byte)99, (byte)156, (byte)99), 0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);

                    if (KollectivXbox360.ScreenManager.gameSettings.gameMode == 0)
                    {
                        spriteBatch.DrawString(gameMiramonte26, "Remaining", new Vector2(840, 163), Color.Black);
                        if (_blocks < 0)
                        {
                            _blocks = 0;
                        }

                        output = _blocks.ToString();
                        HUDOrigin = gameStentiga54.MeasureString(output) / 2;
                        HUDPos = new Vector2(910, 235);
                        spriteBatch.DrawString(gameStentiga54, output, HUDPos, new Color((byte)202, (byte)82, (byte)82), 0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);

                        spriteBatch.DrawString(gameMiramonte26, "Time", new Vector2(938, 266), Color.Black);
                        output = disTimer.ToString();
                        HUDOrigin = gameMiramonte34.MeasureString(output) / 2;
                        HUDPos = new Vector2(970, 325);

                        if (curLevelTimer <= 10)
                        {
                            spriteBatch.DrawString(gameMiramonte34, output, HUDPos, Color.Red, 0f, HUDOrigin, 1.25f, SpriteEffects.None, 0.5f);
                        }
                        else
                        {
                            spriteBatch.DrawString(gameMiramonte34, output, HUDPos, new Color((byte)81, (byte)130, (byte)163), 0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);
                        }

                        spriteBatch.DrawString(gameMiramonte26, "Level", new Vector2(810, 266), Color.Black);
                        output = _level.ToString();
                        HUDOrigin = gameMiramonte34.MeasureString(output) / 2;
                        HUDPos = new Vector2(845, 325);
                        spriteBatch.DrawString(gameMiramonte34, output, HUDPos, new Color((byte)144, (byte)125, (byte)18), 0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);
                    }

                    if (KollectivXbox360.ScreenManager.gameSettings.gameMode == 1)
                    {
                        spriteBatch.DrawString(gameMiramonte26, "Time", new Vector2(880, 163), Color.Black);
                        output = disTimer.ToString();
                        HUDOrigin = gameFont.MeasureString(output) / 2;
                        HUDPos = new Vector2(910, 235);

                        if (curLevelTimer <= 10)
                        {
                            spriteBatch.DrawString(gameFont, output, HUDPos, Color.Red, 0f, HUDOrigin, 1.3f, SpriteEffects.None, 0.5f);
                        }
                        else
                        {
                            spriteBatch.DrawString(gameFont, output, HUDPos, new Color((byte)202, (byte)82, (byte)82), 0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);
                        }
                    }
                    break;

                case GameState.StateEndOfLevel:

                    // Tally screen: the popped-block and seconds counters shown here fall as
                    // StateEndOfLevel adds them to the score.
                    spriteBatch.Draw(levelComplete, new Vector2(175, 105), Color.White);
                    spriteBatch.Draw(blocksremainingimage, new Vector2(278, 240), Color.White);
                    spriteBatch.Draw(timeremainingimage, new Vector2(298, 445), Color.White);

                    //scoreFontLarge
                    output = _blocksPopped.ToString();
                    HUDOrigin = new Vector2(scoreFontLarge.MeasureString(output).X / 2, 0);
                    HUDPos = new Vector2(425, 275);
                    spriteBatch.DrawString(scoreFontLarge, output, HUDPos, Color.White, 0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);

                    output = curLevelTimer.ToString();
                    HUDOrigin = new Vector2(scoreFontLarge.MeasureString(output).X / 2, 0);
                    HUDPos = new Vector2(425, 480);
                    spriteBatch.DrawString(scoreFontLarge, output, HUDPos, Color.White, 0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);                   

                    #region equal to state play game play HUD
                    spriteBatch.DrawString(gameMiramonte26, "Score", new Vector2(850, 70), Color.Black);
                    output = string.Format("{0:N0}", _score);
                    HUDOrigin = gameMiramonte26.MeasureString(output) / 2;
                    HUDPos = new Vector2(910, 123);
                    spriteBatch.DrawString(gameMiramonte26, output, HUDPos, new Color((byte)99, (byte)156, (byte)99), 0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);

                    if (KollectivXbox360.ScreenManager.gameSettings.gameMode == 0)
                    {
                        spriteBatch.DrawString(gameMiramonte26, "Remaining", new Vector2(840, 163), Color.Black);
                        if (_blocks < 0)
                        {
                            _blocks = 0;
                        }

                        output = _blocks.ToString();
                        HUDOrigin = gameStentiga54.MeasureString(output) / 2;
                        HUDPos = new Vector2(910, 235);
                        spriteBatch.DrawString(gameStentiga54, output, HUDPos, new Color((byte)202, (byte)82, (byte)82), 0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);

                        spriteBatch.DrawString(gameMiramonte26, "Time", new Vector2(938, 266), Color.Black);
                        // The time slot shows curLevelTimer, so the HUD follows the tally
                        // countdown.
                        output = curLevelTimer.ToString();
                        HUDOrigin = gameMiramonte34.MeasureString(output) / 2;
                        HUDPos = new Vector2(970, 325);
                        spriteBatch.DrawString(gameMiramonte34, output, HUDPos, new Color((byte)81, (byte)130, (byte)163), 0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);

                        spriteBatch.DrawString(gameMiramonte26, "Level", new Vector2(810, 266), Color.Black);
                        output = _level.ToString();
                        HUDOrigin = gameMiramonte34.MeasureString(output) / 2;
                        HUDPos = new Vector2(845, 325);
                        spriteBatch.DrawString(gameMiramonte34, output, HUDPos, new Color((byte)144, (byte)125, (byte)18), 0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);
                    }

                    if (KollectivXbox360.ScreenManager.gameSettings.gameMode == 1)
                    {
                        spriteBatch.DrawString(gameMiramonte26, "Time", new Vector2(880, 163), Color.Black);
                        output = disTimer.ToString();
                        HUDOrigin = gameFont.MeasureString(output) / 2;
                        HUDPos = new Vector2(910, 235);

                        if (curLevelTimer <= 10)
                        {
                            spriteBatch.DrawString(gameFont, output, HUDPos, Color.Red, 0f, HUDOrigin, 1.3f, SpriteEffects.None, 0.5f);
                        }
                        else
                        {
                            spriteBatch.DrawString(gameFont, output, HUDPos, new Color((byte)202, (byte)82, (byte)82), 0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);
                        }
                    } 
                    #endregion
                    break;

                    
                case GameState.StatePausing:

                    // First pause frame: draw the full scene into rTarg, then downsample it with
                    // the bloom shader into bloomTarg and draw both to the screen.
                    if (AlreadyBlurred == false)
                    {
                        #region draw game elements first
                        for (int x = 0; x <= 17; x++)
                        {
                            for (int y = 0; y <= 17; y++)
                            {

                                DrawBlockPiece(blockArray[x, y], spriteBatch, x, y);
                            }
                        }

                        #region HUD
                        spriteBatch.DrawString(gameMiramonte26, "Score", new Vector2(850, 70), Color.Black);
                        output = string.Format("{0:N0}", _score);
                        HUDOrigin = gameMiramonte26.MeasureString(output) / 2;
                        HUDPos = new Vector2(910, 123);
                        spriteBatch.DrawString(gameMiramonte26, output, HUDPos, new Color((byte)99, (byte)156, (byte)99), 0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);


                        if (KollectivXbox360.ScreenManager.gameSettings.gameMode == 0)
                        {
                            spriteBatch.DrawString(gameMiramonte26, "Remaining", new Vector2(840, 163), Color.Black);
                            if (_blocks < 0)
                            {
                                _blocks = 0;
                            }

                            output = _blocks.ToString();
                            HUDOrigin = gameStentiga54.MeasureString(output) / 2;
                            HUDPos = new Vector2(910, 235);
                            spriteBatch.DrawString(gameStentiga54, output, HUDPos, new Color((byte)202, (byte)82, (byte)82), 0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);

                            spriteBatch.DrawString(gameMiramonte26, "Time", new Vector2(938, 266), Color.Black);
                            output = disTimer.ToString();
                            HUDOrigin = gameMiramonte34.MeasureString(output) / 2;
                            HUDPos = new Vector2(970, 325);

                            if (curLevelTimer <= 10)
                            {
                                spriteBatch.DrawString(gameMiramonte34, output, HUDPos, Color.Red, 0f, HUDOrigin, 1.25f, SpriteEffects.None, 0.5f);
                            }
                            else
                            {
                                spriteBatch.DrawString(gameMiramonte34, output, HUDPos, new Color((byte)81, (byte)130, (byte)163), 0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);
                            }

                            spriteBatch.DrawString(gameMiramonte26, "Level", new Vector2(810, 266), Color.Black);
                            output = _level.ToString();
                            HUDOrigin = gameMiramonte34.MeasureString(output) / 2;
                            HUDPos = new Vector2(845, 325);
                            spriteBatch.DrawString(gameMiramonte34, output, HUDPos, new Color((byte)144, (byte)125, (byte)18), 0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);
                        }

                        if (KollectivXbox360.ScreenManager.gameSettings.gameMode == 1)
                        {
                            spriteBatch.DrawString(gameMiramonte26, "Time", new Vector2(880, 163), Color.Black);
                            output = disTimer.ToString();
                            HUDOrigin = gameFont.MeasureString(output) / 2;
                            HUDPos = new Vector2(910, 235);

                            if (curLevelTimer <= 10)
                            {
                                spriteBatch.DrawString(gameFont, output, HUDPos, Color.Red, 0f, HUDOrigin, 1.3f, SpriteEffects.None, 0.5f);
                            }
                            else
                            {
                                spriteBatch.DrawString(gameFont, output, HUDPos, new Color((byte)202, (byte)82, (byte)82), 0f, HUDOrigin, 1f, SpriteEffects.None, 0.5f);
                            }
                        }
                        #endregion                     

                        _blocklist.ForEach(b =>
                        {
                            b.DrawBlock(spriteBatch);
                        });

                        // The box and cursor are drawn without the in-play bounds test and without
                        // rotation.
                        spriteBatch.Draw(Box, new Vector2(playFieldPosition.X + (32 * msx), playFieldPosition.Y + (32 * msy)), Color.White);

                        if (SelectionLineEnabled == true)
                        {
                            foreach (Vector2 point in pointsList)
                            {
                                spriteBatch.Draw(Point, new Vector2(point.X, point.Y), Color.Yellow);
                            }
                        }

                        spriteBatch.Draw(Cursor, new Rectangle((int)mousePosition.X, (int)mousePosition.Y, 32, 32), new Rectangle(0, 0, 32, 32), Color.White, 0, new Vector2(16, 16), SpriteEffects.None, 1.0f);                        

                        #region Blockcounter
                        // Combo labels sit at (300, 300) in the paused capture, not at the playing
                        // position.
                        if (comboShatter == 2 || comboLabel == 2)
                        {
                            HUDOrigin = new Vector2(combo.Width / 2, combo.Height / 2);
                            HUDPos = new Vector2(300, 300);
                            spriteBatch.Draw(combo, HUDPos, new Rectangle(0, 0, combo.Width, combo.Height), new Color((byte)255, (byte)255, (byte)255, (byte)comboAlpha), comboRotation, HUDOrigin, comboScale, SpriteEffects.None, 0);
                        }

                        if (comboShatter == 3 || comboLabel == 3)
                        {
                            HUDOrigin = new Vector2(excellent.Width / 2, excellent.Height / 2);
                            HUDPos = new Vector2(300, 300);
                            spriteBatch.Draw(excellent, HUDPos, new Rectangle(0, 0, excellent.Width, excellent.Height), new Color((byte)255, (byte)255, (byte)255, (byte)comboAlpha), comboRotation, HUDOrigin, comboScale, SpriteEffects.None, 0);
                        }

                        if (comboShatter == 4 || comboLabel == 4)
                        {
                            HUDOrigin = new Vector2(spectacular.Width / 2, spectacular.Height / 2);
                            HUDPos = new Vector2(300, 300);
                            spriteBatch.Draw(spectacular, HUDPos, new Rectangle(0, 0, spectacular.Width, spectacular.Height), new Color((byte)255, (byte)255, (byte)255, (byte)comboAlpha), comboRotation, HUDOrigin, comboScale, SpriteEffects.None, 0);
                        }

                        if (comboShatter >= 5 || comboLabel >= 5)
                        {
                            HUDOrigin = new Vector2(kollectiv.Width / 2, kollectiv.Height / 2);
                            HUDPos = new Vector2(300, 300);
                            spriteBatch.Draw(kollectiv, HUDPos, new Rectangle(0, 0, kollectiv.Width, kollectiv.Height), new Color((byte)255, (byte)255, (byte)255, (byte)comboAlpha), comboRotation, HUDOrigin, comboScale, SpriteEffects.None, 0);
                        }
                        #endregion

                        //Draw the render targets

                        spriteBatch.End();

                        // Downsample pass: the 1280x720 region of rTarg is drawn into the 256x256
                        // bloomTarg with the shader applied. Immediate mode makes the shader's
                        // first pass apply to this draw; alpha is cos(0) * 0.5 + 0.5 = 1.
                        ScreenManager.GraphicsDevice.SetRenderTarget(bloomTarg);
                        ScreenManager.GraphicsDevice.Clear(Color.Black);
                        bloomatic.Parameters["mag"].SetValue(0.0069f);
                        bloomatic.Parameters["alpha"].SetValue((float)(Math.Cos(0) * .5 + .5));
                        bloomatic.Parameters["hirange"].SetValue(false);

                        spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque);
                        bloomatic.CurrentTechnique.Passes[0].Apply();
                        spriteBatch.Draw(rTarg, new Rectangle(0, 0, 256, 256), new Rectangle(0, 0, 1280, 720), Color.White);
                        spriteBatch.End();

                        // Back to the back buffer: the sharp frame first, then the blurred copy
                        // stretched over it, in a batch that the End after the switch closes.
                        ScreenManager.GraphicsDevice.SetRenderTarget(null);

                        spriteBatch.Begin();
                        spriteBatch.Draw(rTarg, new Rectangle(0, 0, 1280, 720), new Rectangle(0, 0, 1280, 720), Color.White);
                        spriteBatch.End();

                        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
                        spriteBatch.Draw(bloomTarg, new Rectangle(0, 0, 1280, 720), Color.White);

                        // pausePass lets Update push the pause screen, AlreadyBlurred makes later
                        // frames reuse the blur, and the pause texture field now refers to
                        // bloomTarg.
                        pausePass = true;
                        AlreadyBlurred = true;
                        blurredPausePage = bloomTarg;
                        #endregion
                    }
                    else
                    {
                        // Later pause frames stretch the stored blur and draw the shared pause
                        // page over it.
                        spriteBatch.Draw(blurredPausePage, new Rectangle(0, 0, 1280, 720), new Rectangle(0, 0, 256, 256), Color.White);
                        spriteBatch.Draw(KollectivXbox360.ScreenManager.pausePage, Vector2.Zero, Color.White);
                    }

                    break;

                case GameState.Test:
                    break;

                case GameState.TrialOver:

                    // The music fade is requested from Draw in this state because Update's
                    // TrialOver case does nothing.
                    FadeOutMusic = true;

                    spriteBatch.Draw(trialOver, Vector2.Zero, Color.White);
                    break;
            }
            
            // Closes the batch opened at the top, or the blur batch on the first pause frame.
            spriteBatch.End();

            // Particles are drawn over all sprites.
            pSystemManager.DrawAllParticleSystems();

            spriteBatch.Begin();
            // During play the rotating cursor is drawn last, so it sits above the particles.
            if (currentState == GameState.StatePlaying)
            {
                spriteBatch.Draw(Cursor, new Rectangle((int)mousePosition.X, (int)mousePosition.Y, 32, 32), new Rectangle(0, 0, 32, 32), Color.White, cursorRotation, new Vector2(16, 16), SpriteEffects.None, 1.0f);
            }
            spriteBatch.End();

            // If the game is transitioning on or off, fade it out to black.
            if (TransitionPosition > 0)
            {
                // While the screen is entering or leaving, fades the back buffer by the inverse of
                // TransitionAlpha.
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
            }
        }

        /// <summary>
        /// Draws one grid cell at playFieldPosition plus 32 pixels per index: codes 1 to 7 use
        /// ScreenManager.block[0] to block[6], codes 10 to 14 the special textures, and 100 the
        /// empty play-area tile at alpha 65; 0 and any other code draw nothing.
        /// </summary>
        public void DrawBlockPiece(int typ, SpriteBatch spriteBatch, int x, int y)
        {
            switch (typ) //block map legend
            {
                case 1:
                    spriteBatch.Draw(KollectivXbox360.ScreenManager.block[0], new Vector2(playFieldPosition.X + (32 * x), playFieldPosition.Y + (32 * y)), Color.White);
                    break;

                case 2:
                    spriteBatch.Draw(KollectivXbox360.ScreenManager.block[1], new Vector2(playFieldPosition.X + (32 * x), playFieldPosition.Y + (32 * y)), Color.White);
                    break;

                case 3:
                    spriteBatch.Draw(KollectivXbox360.ScreenManager.block[2], new Vector2(playFieldPosition.X + (32 * x), playFieldPosition.Y + (32 * y)), Color.White);
                    break;

                case 4:
                    spriteBatch.Draw(KollectivXbox360.ScreenManager.block[3], new Vector2(playFieldPosition.X + (32 * x), playFieldPosition.Y + (32 * y)), Color.White);
                    break;

                case 5:
                    spriteBatch.Draw(KollectivXbox360.ScreenManager.block[4], new Vector2(playFieldPosition.X + (32 * x), playFieldPosition.Y + (32 * y)), Color.White);
                    break;

                case 6:
                    spriteBatch.Draw(KollectivXbox360.ScreenManager.block[5], new Vector2(playFieldPosition.X + (32 * x), playFieldPosition.Y + (32 * y)), Color.White);
                    break;

                case 7:
                    spriteBatch.Draw(KollectivXbox360.ScreenManager.block[6], new Vector2(playFieldPosition.X + (32 * x), playFieldPosition.Y + (32 * y)), Color.White);
                    break;

                case 10:
                    spriteBatch.Draw(KollectivXbox360.ScreenManager.Torpedo, new Vector2(playFieldPosition.X + (32 * x), playFieldPosition.Y + (32 * y)), Color.White);
                    break;

                case 11:
                    spriteBatch.Draw(KollectivXbox360.ScreenManager.ColorBomb, new Vector2(playFieldPosition.X + (32 * x), playFieldPosition.Y + (32 * y)), Color.White);
                    break;

                case 12:
                    spriteBatch.Draw(KollectivXbox360.ScreenManager.ClusterBomb, new Vector2(playFieldPosition.X + (32 * x), playFieldPosition.Y + (32 * y)), Color.White);
                    break;

                case 13:
                    spriteBatch.Draw(KollectivXbox360.ScreenManager.Randomizer, new Vector2(playFieldPosition.X + (32 * x), playFieldPosition.Y + (32 * y)), Color.White);
                    break;

                case 14:
                    spriteBatch.Draw(KollectivXbox360.ScreenManager.StickyBomb, new Vector2(playFieldPosition.X + (32 * x), playFieldPosition.Y + (32 * y)), Color.White);
                    break;

                case 100:
                    spriteBatch.Draw(PlayArea, new Vector2(playFieldPosition.X + (32 * x), playFieldPosition.Y + (32 * y)), new Color((byte)255, (byte)255, (byte)255, (byte)65));                    
                    break;
            }
        }
        #endregion
    }
}
