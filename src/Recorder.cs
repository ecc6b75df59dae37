using System.IO;
using UnityEngine;

/// <summary>
/// Records the match for sharing. No screen recorder exists here: it keeps what one would (recording
/// or not, the recorded length) and hands the last recording to the device's share sheet.
/// </summary>
public class Recorder : MonoBehaviour
{
    public static Recorder Instance;
    public bool isRecording;
    public float recordedLength;
    public string lastRecord;
    float startTime;

    void Awake()
    {
        Instance = this;
    }

    public void StartRecord()
    {
        isRecording = true;
        startTime = Time.time;
    }

    public void StopRecord()
    {
        if (!isRecording)
            return;
        isRecording = false;
        recordedLength = Time.time - startTime;
        lastRecord = Path.Combine(Application.persistentDataPath, "match.mp4");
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
