using UnityEngine;

/// <summary>
/// Records the match for sharing.
/// </summary>
public class Recorder : MonoBehaviour
{
    public static Recorder Instance;

    void Awake()
    {
        Instance = this;
    }

    public void StartRecord()
    {
    }

    public void StopRecord()
    {
    }

    public void ShareRecord()
    {
    }
}
