using UnityEngine;

/// <summary>
/// Records the match on the device's screen recorder and hands the last recording to the share
/// sheet.
/// </summary>
public class Recorder : MonoBehaviour
{
    public static Recorder Instance;
    bool isRecording;
    string lastRecord;

    void Awake()
    {
        Instance = this;
    }

    public void StartRecord()
    {
        isRecording = true;
        ScreenRecorder.StartRecording();
    }

    public void StopRecord()
    {
        if (!isRecording)
            return;
        isRecording = false;
        lastRecord = ScreenRecorder.StopRecording();
    }

    public void ShareRecord()
    {
        if (lastRecord == null)
        {
            Debug.Log("No recording to share");
            return;
        }
        ShareSheet.Share(lastRecord);
    }
}
