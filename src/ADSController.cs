using UnityEngine;

/// <summary>
/// Interstitial ads at the start of a match and on the way back to the lobby.
/// </summary>
public class ADSController : MonoBehaviour
{
    public static ADSController Instance;

    void Awake()
    {
        Instance = this;
    }

    public void ShowInterstitial()
    {
    }
}
