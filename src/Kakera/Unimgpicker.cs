using UnityEngine;

namespace Kakera
{
    public class Unimgpicker : MonoBehaviour
    {
        public delegate void ImageDelegate(string path);
        public delegate void ErrorDelegate(string message);
        public event ImageDelegate Completed;
        public event ErrorDelegate Failed;

#if UNITY_ANDROID && !UNITY_EDITOR
        private IPicker picker = new PickerAndroid();
#else
        private IPicker picker = new PickerUnsupported();
#endif

        public void Show(string title, string outputFileName, int maxSize)
        {
            picker.Show(title, outputFileName, maxSize);
        }

        private void OnComplete(string path)
        {
            // With no subscribers the result is dropped silently.
            if (Completed != null)
            {
                Completed(path);
            }
        }

        /// <summary>
        /// Reached by name through SendMessage, as PickerUnsupported shows, so this name must not
        /// change.
        /// </summary>
        private void OnFailure(string message)
        {
            if (Failed != null)
            {
                Failed(message);
            }
        }
    }
}
