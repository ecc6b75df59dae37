/*
 * Fallback picker for other platforms: it logs an error and reports the failure through the
 * OnFailure handler of the object named Unimgpicker.
 */
using UnityEngine;

namespace Kakera
{
    internal class PickerUnsupported : IPicker
    {
        public void Show(string title, string outputFileName, int maxSize)
        {
            var message = "Unimgpicker is not supported on this platform.";
            Debug.LogError(message);
            var picker = GameObject.Find("Unimgpicker");
            // If no object with that name exists, only the log records the failure.
            if (picker != null)
            {
                picker.SendMessage("OnFailure", message);
            }
        }
    }
}
