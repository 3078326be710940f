#region File Description
/*
 * Background info:
 *                  This is the response from updating the screen after player makes descision on choice.
 */
#endregion
namespace KollectivXbox360
{
    #region StorageDeviceSelectorEventResponse
    /// <summary>
    /// This is the response to the change ing screen
    /// </summary>
    public enum StorageDeviceSelectorEventResponse
    {
        /// <summary>
        /// First member, so zero: an unassigned response field reads as None.
        /// </summary>
        None,
        Prompt,
        Force,
    }
    #endregion
}
