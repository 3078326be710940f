// Runs the real game (KollectivGame, its ScreenManager and screens, with the built content)
// under the tests' control: one game for the whole run, frames stepped by hand, input set by
// the test, and the storage device pointed at a fresh folder.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using KollectivXbox360;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Kollectiv.Tests
{
    /// <summary>
    /// The input the screens receive: what the test says the controllers and keyboard report.
    /// </summary>
    class ScriptedInput : InputState
    {
        /// <summary>
        /// One state per player index; a slot left at its default reports nothing pressed.
        /// </summary>
        public GamePadState[] Pads = new GamePadState[MaxInputs];
        public KeyboardState Keys = new KeyboardState();

        public override void Update()
        {
            for (int i = 0; i < MaxInputs; i++)
            {
                // Current moves to last before the scripted state is set, so last always holds the
                // previous frame's input. Every player index gets the same keyboard.
                LastKeyboardStates[i] = CurrentKeyboardStates[i];
                LastGamePadStates[i] = CurrentGamePadStates[i];
                CurrentKeyboardStates[i] = Keys;
                CurrentGamePadStates[i] = Pads[i];
            }
        }
    }

    public class GameHarness : IDisposable
    {
        public readonly string StorageFolder;
        internal KollectivGame Game;
        internal ScreenManager Screens;
        internal ScriptedInput Input = new ScriptedInput();
        /// <summary>
        /// The screens the game itself opened, as they were after its first frame.
        /// </summary>
        internal readonly Type[] FirstScreens;
        TimeSpan total;

        public GameHarness()
        {
            // A new folder per harness, named with 32 hex digits, so separate runs do not share
            // saved files.
            StorageFolder = Path.Combine(Path.GetTempPath(), "kollectiv-tests-" + Guid.NewGuid().ToString("N"));
            // Both variables are set before the game is created. ALSOFT_DRIVERS=null makes OpenAL
            // Soft use its null backend, so no sound device is needed.
            Environment.SetEnvironmentVariable("KOLLECTIV_STORAGE", StorageFolder);
            Environment.SetEnvironmentVariable("ALSOFT_DRIVERS", "null");
            Game = new KollectivGame();
            // The first frame initialises the game and loads its content; only then is the
            // ScreenManager looked up, and Single throws unless there is exactly one.
            Game.RunOneFrame();
            Screens = Game.Components.OfType<ScreenManager>().Single();
            // The scripted input replaces the game's own after the first frame, so only that frame
            // used the game's input.
            Screens.input = Input;
            FirstScreens = Screens.GetScreens().Select(s => s.GetType()).ToArray();
        }

        /// <summary>
        /// Back to the start of the game: settings as new, trial as unpaid, the Guide closed, an
        /// empty storage device, the first two screens.
        /// </summary>
        internal void Restart()
        {
            if (Directory.Exists(StorageFolder))
                Directory.Delete(StorageFolder, true);
            // Screens go and the statics are reset before the first two screens are added, so the
            // new screens start from the fresh settings.
            ClearScreens();
            ScreenManager.gameSettings = new Gamesettings();
            Guide.IsTrialMode = true;
            Guide.IsVisible = false;
            MainMenuScreen.RefreshNeeded = false;
            // Nothing held over from the previous test reaches the new screens.
            Release();
            Screens.AddScreen(new BackgroundScreen(), null);
            Screens.AddScreen(new StartScreen(), null);
        }

        internal void ClearScreens()
        {
            foreach (GameScreen screen in Screens.GetScreens())
                Screens.RemoveScreen(screen);
        }

        /// <summary>
        /// Updates and draws the game for the given time, a 60th of a second a frame.
        /// </summary>
        internal void Run(double seconds)
        {
            // Always at least one frame: Run(0) updates and draws once, Run(0.5) runs 30 frames.
            int frames = Math.Max(1, (int)(seconds * 60));
            for (int i = 0; i < frames; i++)
                Frame(true);
        }

        /// <summary>
        /// Runs the game until the condition holds, failing after the given game time. Only every
        /// fourth update is drawn, as the game's fixed-step loop does when drawing falls behind.
        /// </summary>
        internal void RunUntil(Func<bool> condition, double seconds = 10)
        {
            for (int frame = 1; !condition(); frame++)
            {
                // The condition is checked before each frame, so one already true runs no frame;
                // with the default 10 s the limit is 600 frames.
                if (frame > seconds * 60)
                    Assert.Fail("Still waiting after " + seconds + " s; the top screen is " + TopScreen.GetType().Name);
                // Frames 4, 8, 12 and so on are drawn.
                Frame(frame % 4 == 0);
            }
        }

        void Frame(bool draw)
        {
            TimeSpan step = TimeSpan.FromSeconds(1.0 / 60);
            // The total grows by a 60th of a second each frame, so game time advances only with
            // the frames run.
            total += step;
            GameTime time = new GameTime(total, step);
            Screens.Update(time);
            if (draw)
                Screens.Draw(time);
        }

        /// <summary>
        /// The main menu, opened as the press start screen opens it, and drawn once.
        /// </summary>
        internal MainMenuScreen OpenMainMenu()
        {
            Screens.RemoveScreen(Top<StartScreen>());
            Screens.AddScreen(new MainMenuScreen(), null);
            Run(0);
            return Top<MainMenuScreen>();
        }

        /// <summary>
        /// A game loaded as the menus load it, run through the ready count until it is played.
        /// </summary>
        internal GameplayScreen Play()
        {
            LoadingScreen.Load(Screens, true, PlayerIndex.One, new GameplayScreen());
            RunUntil(() => Top<GameplayScreen>() != null &&
                GameplayScreen.currentState == GameplayScreen.GameState.StatePlaying);
            return Top<GameplayScreen>();
        }

        /// <summary>
        /// Holds the buttons on a controller for a frame, then lets go for a frame.
        /// </summary>
        internal void Press(PlayerIndex player, params Buttons[] buttons)
        {
            // Held for one frame, then released for one, so a following Press starts from nothing
            // held.
            Input.Pads[(int)player] = new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, buttons);
            Run(0);
            Release();
            Run(0);
        }

        internal void PressKey(Keys key)
        {
            Input.Keys = new KeyboardState(key);
            Run(0);
            Release();
            Run(0);
        }

        void Release()
        {
            for (int i = 0; i < InputState.MaxInputs; i++)
                Input.Pads[i] = new GamePadState();
            Input.Keys = new KeyboardState();
        }

        internal T Top<T>() where T : GameScreen
        {
            // The last one listed of that type, or null when there is none.
            return Screens.GetScreens().OfType<T>().LastOrDefault();
        }

        internal GameScreen TopScreen
        {
            // Last throws when no screen is open.
            get { return Screens.GetScreens().Last(); }
        }

        /// <summary>
        /// Reads a field that the game keeps private.
        /// </summary>
        internal static T Get<T>(object owner, string field)
        {
            return (T)FieldOf(owner, field).GetValue(owner);
        }

        internal static void Set(object owner, string field, object value)
        {
            FieldOf(owner, field).SetValue(owner, value);
        }

        /// <summary>
        /// Calls a method that the game keeps private.
        /// </summary>
        internal static void Call(object owner, string method, params object[] args)
        {
            // Only non-public instance methods are found: a public one gives null and Invoke then
            // throws NullReferenceException, and overloads throw AmbiguousMatchException.
            owner.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(owner, args);
        }

        static FieldInfo FieldOf(object owner, string field)
        {
            // Walks up the base types, because GetField does not return private fields declared in
            // a base class.
            for (Type t = owner.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null)
                    return f;
            }
            throw new MissingFieldException(owner.GetType().Name, field);
        }

        public void Dispose()
        {
            // A folder that was never created throws DirectoryNotFoundException, an IOException,
            // which is ignored; other failures still throw.
            try { Directory.Delete(StorageFolder, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// Every test in the Game collection shares this one harness and so one game, which is why
    /// tests call Restart to start clean.
    /// </summary>
    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameHarness>
    {
    }
}
