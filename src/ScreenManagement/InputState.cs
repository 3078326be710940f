#region File Description
/*
 * Background info:
 *                  Reads the keyboard and the four gamepads once a frame and answers the screens'
 *                  questions about them: a new press of a key or button, and the menu actions.
 */
#endregion
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace KollectivXbox360
{
    #region InputState
    /// <summary>
    /// Helper for reading input; a null player asks about any player.
    /// </summary>
    public class InputState
    {
        #region Fields
        /// <summary>
        /// Four slots, one for each PlayerIndex value; every array below is indexed by
        /// (int)PlayerIndex, so player One is slot 0 and player Four is slot 3.
        /// </summary>
        public const int MaxInputs = 4;

        /// <summary>
        /// The states read by the latest Update. Each keyboard slot holds the same snapshot,
        /// because one keyboard serves all four players.
        /// </summary>
        public readonly KeyboardState[] CurrentKeyboardStates;
        public readonly GamePadState[] CurrentGamePadStates;

        /// <summary>
        /// The previous frame's states. A press counts as new only when it is down in the current
        /// state and up in this one. Before the first Update these are default states with nothing
        /// held down.
        /// </summary>
        public readonly KeyboardState[] LastKeyboardStates;
        public readonly GamePadState[] LastGamePadStates;

        /// <summary>
        /// Set to true the first time a pad is seen connected. Update never sets it back to false,
        /// so it still reads true after that pad is unplugged.
        /// </summary>
        public readonly bool[] GamePadWasConnected;
        #endregion

        #region Initialization
        /// <summary>
        /// The arrays are created once at a fixed size. The readonly fields keep the same arrays,
        /// and Update overwrites their contents every frame.
        /// </summary>
        public InputState()
        {
            CurrentKeyboardStates = new KeyboardState[MaxInputs];
            CurrentGamePadStates = new GamePadState[MaxInputs];

            LastKeyboardStates = new KeyboardState[MaxInputs];
            LastGamePadStates = new GamePadState[MaxInputs];

            GamePadWasConnected = new bool[MaxInputs];
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Reads the latest state of the keyboard and the gamepads; the keyboard serves every player.
        /// </summary>
        public virtual void Update()
        {
            // The keyboard is read once per frame and copied into all four slots, so a key press
            // is seen under every player index.
            KeyboardState keyboardState = Keyboard.GetState();

            for (int i = 0; i < MaxInputs; i++)
            {
                // Current moves to last before the new read. Without this order, current and last
                // would hold the same state and no new press would ever be detected.
                LastKeyboardStates[i] = CurrentKeyboardStates[i];
                LastGamePadStates[i] = CurrentGamePadStates[i];

                CurrentKeyboardStates[i] = keyboardState;
                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);

                if (CurrentGamePadStates[i].IsConnected)
                {
                    GamePadWasConnected[i] = true;
                }
            }
        }

        /// <summary>
        /// With a player given, only that slot is checked. With null, players One to Four are tried
        /// in order and the first match stops the search. If none matches, playerIndex is left as
        /// Four, set by the last call.
        /// </summary>
        public bool IsNewKeyPress(Keys key, PlayerIndex? controllingPlayer,
                                            out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                playerIndex = controllingPlayer.Value;

                int i = (int)playerIndex;

                // True only on the frame the key goes down; holding the key returns false on later
                // frames. With a null player, a keyboard press always reports PlayerIndex.One,
                // because every slot holds the same keyboard state.
                return (CurrentKeyboardStates[i].IsKeyDown(key) &&
                        LastKeyboardStates[i].IsKeyUp(key));
            }
            else
            {
                return (IsNewKeyPress(key, PlayerIndex.One, out playerIndex) ||
                        IsNewKeyPress(key, PlayerIndex.Two, out playerIndex) ||
                        IsNewKeyPress(key, PlayerIndex.Three, out playerIndex) ||
                        IsNewKeyPress(key, PlayerIndex.Four, out playerIndex));
            }
        }

        /// <summary>
        /// Same scheme as IsNewKeyPress, but each pad has its own state. With a null player, the
        /// first pad in order One to Four that pressed the button is reported.
        /// </summary>
        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer,
                                                     out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                playerIndex = controllingPlayer.Value;

                int i = (int)playerIndex;

                return (CurrentGamePadStates[i].IsButtonDown(button) &&
                        LastGamePadStates[i].IsButtonUp(button));
            }
            else
            {
                return (IsNewButtonPress(button, PlayerIndex.One, out playerIndex) ||
                        IsNewButtonPress(button, PlayerIndex.Two, out playerIndex) ||
                        IsNewButtonPress(button, PlayerIndex.Three, out playerIndex) ||
                        IsNewButtonPress(button, PlayerIndex.Four, out playerIndex));
            }
        }

        /// <summary>
        /// A or Start on the gamepad, Enter or Space on the keyboard.
        /// </summary>
        public bool IsMenuSelect(PlayerIndex? controllingPlayer,
                                 out PlayerIndex playerIndex)
        {
            // The keyboard is checked before the pad, which decides playerIndex. With a null
            // player, if Space is pressed while pad Three presses A, the result is One.
            return IsNewKeyPress(Keys.Space, controllingPlayer, out playerIndex) ||
                   IsNewKeyPress(Keys.Enter, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.A, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// B or Back on the gamepad, Escape on the keyboard.
        /// </summary>
        public bool IsMenuCancel(PlayerIndex? controllingPlayer,
                                 out PlayerIndex playerIndex)
        {
            // Cancel shares Escape and Back with IsPauseGame, so a screen testing both on one
            // frame sees both as true.
            return IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.B, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Back, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// The player that pressed is discarded; callers only learn whether it happened.
        /// </summary>
        public bool IsMenuUp(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            // The thumbstick directions count as buttons, so one push of the stick gives one step.
            // Holding the stick gives nothing more until it leaves the direction and comes back.
            return IsNewKeyPress(Keys.Up, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadUp, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickUp, controllingPlayer, out playerIndex);
        }

        public bool IsMenuDown(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            return IsNewKeyPress(Keys.Down, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadDown, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickDown, controllingPlayer, out playerIndex);
        }

        public bool IsMenuLeft(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            return IsNewKeyPress(Keys.Left, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadLeft, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickLeft, controllingPlayer, out playerIndex);
        }

        public bool IsMenuRight(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            return IsNewKeyPress(Keys.Right, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadRight, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickRight, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Start or Back on the gamepad, Escape on the keyboard.
        /// </summary>
        public bool IsPauseGame(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            // Start is also a menu select, so a screen that tests both pause and select will react
            // to one Start press twice.
            return IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Back, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex);
        }
        #endregion
    }
    #endregion
}
