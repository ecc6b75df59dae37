/*
 * Android picker that calls the static Java method show on the plugin class, passing the title,
 * output name and size.
 */
using UnityEngine;

namespace Kakera
{
    internal class PickerAndroid : IPicker
    {
        private static readonly string PickerClass = "com.kakeragames.unimgpicker.Picker";

        public void Show(string title, string outputFileName, int maxSize)
        {
            // The using block disposes the AndroidJavaClass handle once the call returns.
            using (var picker = new AndroidJavaClass(PickerClass))
            {
                picker.CallStatic("show", title, outputFileName, maxSize);
            }
        }
    }
}
