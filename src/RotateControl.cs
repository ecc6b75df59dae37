/*
 * Spins the object about its vertical axis, either continuously or by horizontal mouse drag,
 * easing each step through iTween. Auto-rotation pauses between OnDown and OnUp, and its direction
 * follows the sign of the last drag.
 */
using UnityEngine;

public class RotateControl : MonoBehaviour
{
    public bool autoRotate;
    public bool dragRotate = true;

    public float speed = 0.25f;

    private float x, y;
    /// <summary>
    /// Starts at 1, so auto-rotation first turns toward decreasing y; after a drag it holds the
    /// last Mouse X value.
    /// </summary>
    private float flip = 1;

    private bool dragDrop;

    private bool rotate = false;

    void Start()
    {
        Vector3 angles = transform.localEulerAngles;

        x = angles.x;
        y = angles.y;
    }

    // Update is called once per frame
    void LateUpdate()
    {
        if (autoRotate)
            AutoRotate();
    }

    public void AutoRotate()
    {
        if (rotate)
            return;

        if (flip < 0)
            y += speed;
        else
            y -= speed;

        Quaternion rotation = Quaternion.Euler(0f, y, 0f);

        iTween.RotateUpdate(gameObject, iTween.Hash("rotation", rotation.eulerAngles, "time", 1F, "islocal", true));
    }

    public void OnDown()
    {
        rotate = true;
    }

    public void OnUp()
    {
        rotate = false;
    }

    public void Rotate()
    {
        flip = Input.GetAxis("Mouse X");

        // With speed 0.25 and a Mouse X of 2, the target angle drops by 5 degrees.
        y -= flip * speed * 10;

        Quaternion rotation = Quaternion.Euler(0f, y, 0f);
        iTween.RotateUpdate(gameObject, iTween.Hash("rotation", rotation.eulerAngles, "time", 1F, "islocal", true));
    }

    float ClampAngle(float angle, float min, float max)
    {
        // Wraps by one turn before clamping, so -370 with limits -90 and 90 becomes -10.
        if (angle < -360F)
            angle += 360F;
        if (angle > 360F)
            angle -= 360F;
        return Mathf.Clamp(angle, min, max);
    }

}
