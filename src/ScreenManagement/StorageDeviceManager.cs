#region File Description
/*
 * Background info:
 *                  Asks the Guide's storage device selector for the device that the settings and
 *                  the high scores are kept on, and holds it for the screens.
 */
#endregion
using System;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

namespace KollectivXbox360
{
    #region StorageDeviceManager
    /// <summary>
    /// The game's storage device manager.
    /// </summary>
    public class StorageDeviceManager
    {
        StorageDevice device;
        /// <summary>
        /// Records whether the single extra prompt allowed under Prompt has been used.
        /// </summary>
        bool askedAgain;

        /// <summary>
        /// What to do when the player cancels the selector: nothing, ask once more, or ask until a device is chosen.
        /// </summary>
        public StorageDeviceSelectorEventResponse SelectorCancelledResponse = StorageDeviceSelectorEventResponse.Force;

        public StorageDevice Device
        {
            get { return device; }
        }

        /// <summary>
        /// Shows the storage device selector; the callback stores the chosen device.
        /// </summary>
        public void PromptForDevice()
        {
            // Returns at once; Device keeps its previous value until the callback runs.
            Guide.BeginShowStorageDeviceSelector(DeviceSelected, null);
        }

        void DeviceSelected(IAsyncResult result)
        {
            // Null when the player cancelled the selector.
            device = Guide.EndShowStorageDeviceSelector(result);

            // Force asks again after every cancel, Prompt only once; any other response never asks
            // again. askedAgain is cleared once a device is chosen or the second cancel under
            // Prompt is accepted.
            if (device == null && (SelectorCancelledResponse == StorageDeviceSelectorEventResponse.Force
                || (SelectorCancelledResponse == StorageDeviceSelectorEventResponse.Prompt && !askedAgain)))
            {
                askedAgain = true;
                PromptForDevice();
            }
            else
                askedAgain = false;
        }
    }
    #endregion
}
