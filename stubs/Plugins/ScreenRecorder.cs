// Stand-in for the device's screen recorder and its share sheet (Android's share intent, iOS's share
// dialog) that the recorded match video is handed to: no device here; a recording is a blank
// placeholder file, and each shared file is kept (ShareSheet.Shared) and logged.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class ScreenRecorder
{
    public static void StartRecording()
    {
        Debug.Log("Screen recorder: recording");
    }

    /// <summary>
    /// Ends the recording and gives the path of its video.
    /// </summary>
    public static string StopRecording()
    {
        string path = Path.Combine(Application.persistentDataPath, "match.mp4");
        File.WriteAllBytes(path, new byte[0]);
        return path;
    }
}

public static class ShareSheet
{
    public static readonly List<string> Shared = new List<string>();

    public static void Share(string path)
    {
        Shared.Add(path);
        Debug.Log("Share sheet: " + path);
    }
}
