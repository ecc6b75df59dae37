// Stand-in for the device's share sheet (Android's share intent, iOS's share dialog) that the recorded
// match video is handed to: no device here; each shared file is kept (ShareSheet.Shared) and logged.
using System.Collections.Generic;
using UnityEngine;

public static class ShareSheet
{
    public static readonly List<string> Shared = new List<string>();

    public static void Share(string path)
    {
        Shared.Add(path);
        Debug.Log("Share sheet: " + path);
    }
}
