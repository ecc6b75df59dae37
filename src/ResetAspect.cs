/*
 * On Awake, refits the camera, chosen by the projection field rather than the camera's own mode,
 * so that framing designed for a fixed aspect holds on the current screen.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class ResetAspect : MonoBehaviour
{
    public CameraProjection projection;

    public Vector2 sizeOrigin = new Vector2(800, 480);

    void Awake()
    {
        Camera cam = GetComponent<Camera>();

        if (cam != null)
        {
            if (projection == CameraProjection.Orthographic)
            {
                // Keeps the width visible at 800:480; for example, size 5 gives a width of 16.67,
                // which on a 1920x1080 screen becomes a size of about 4.69.
                float heightOrigin = cam.orthographicSize * 2;
                float widthOrigin = heightOrigin * 800f / 480f;
                cam.orthographicSize = widthOrigin * Screen.height / Screen.width * 0.5f;
            }

            else
            {
                // An aspect of 1.4 leaves the FOV unchanged, and a wider aspect narrows it.
                cam.fieldOfView = 2 * Mathf.Atan(Mathf.Tan(cam.fieldOfView * Mathf.Deg2Rad * 0.5f) / (cam.aspect / 1.4f)) * Mathf.Rad2Deg; ;
            }

        }
    }
}
