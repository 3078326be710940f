#region File Description
/*
 * Background info:
 *                  Clever system of screen states.
 */
#endregion
namespace KollectivXbox360
{
    #region Enumarator
    /// <summary>
    /// Control the screens states..
    /// </summary>
    public enum ScreenState
    {
        /// <summary>
        /// Being first, this member is zero, so any ScreenState field left unassigned starts as
        /// TransitionOn.
        /// </summary>
        TransitionOn, //default, when it starts or unpaused
        Active, // draws and recieves input from the player
        TransitionOff, // goes off perhaps quit
        Hidden, // not stacked onmto, perhaps paused (?)
    }
    #endregion
}
