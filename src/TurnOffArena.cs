/*
 * TurnOff deactivates the assigned sky object.
 */
using UnityEngine;

public class TurnOffArena : MonoBehaviour
{
    public GameObject objectSky;
    public void TurnOff()
    {
        objectSky.SetActive(false);
    }
}
