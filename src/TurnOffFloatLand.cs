/*
 * TurnOff disables the floating object's FloatingObject component, resets the object to its local
 * origin and hides the sky object.
 */
using UnityEngine;

public class TurnOffFloatLand : MonoBehaviour
{
    public GameObject objectFloat, objectSky;
    public void TurnOff()
    {
        objectFloat.GetComponent<FloatingObject>().enabled = false;
        objectFloat.transform.localPosition = Vector3.zero;
        objectSky.SetActive(false);
    }
}
