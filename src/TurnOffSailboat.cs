/*
 * TurnOff freezes the boat: it removes its physics components, restores its saved position and
 * rotation, and swaps the ocean waves for a flat plane.
 */
using UnityEngine;

public class TurnOffSailboat : MonoBehaviour
{
    public GameObject objectMain;
    public Vector3 pointOrigin, angleOrigin;
    public GameObject oceanWave;
    public GameObject planeSee;
    public void TurnOff()
    {
        // Made kinematic first because Destroy only takes effect at the end of the frame, so
        // physics stops moving the boat at once.
        objectMain.GetComponent<Rigidbody>().isKinematic = true;
        Destroy(objectMain.GetComponent<Rigidbody>());
        Destroy(objectMain.GetComponent<Boyancy>());
        Destroy(objectMain.GetComponent<BoxCollider>());
        objectMain.transform.position = pointOrigin;
        objectMain.transform.eulerAngles = angleOrigin;
        objectMain.transform.GetChild(0).transform.position = pointOrigin;
        oceanWave.SetActive(false);
        planeSee.SetActive(true);
        planeSee.transform.position = new Vector3(0, -2.0f, 0);
    }

}
