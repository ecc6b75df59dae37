using UnityEngine;

/// <summary>
/// The match camera: on the player's side, free to turn around the board unless locked, and
/// framing the kings at the end.
/// </summary>
public class CameraController : MonoBehaviour
{
    public static CameraController Instance;
    [HideInInspector]
    public bool lockCamera = true;
    public float distance = 12;     //Distance to the board centre
    public float height = 9;        //Height over the board
    public float speed = 90;        //Degrees a second when free

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// White (1) looks from the low cells, black (0) from the high ones.
    /// </summary>
    public void ChangeSide(int side)
    {
        transform.position = new Vector3(0, height, side == FEN.WHITE ? -distance : distance);
        transform.LookAt(Vector3.zero);
    }

    void Update()
    {
        if (!lockCamera)
        {
            transform.RotateAround(Vector3.zero, Vector3.up, Input.GetAxis("Mouse X") * speed * Time.deltaTime);
        }
    }

    /// <summary>
    /// Looks at the middle of the given pieces; either may be null.
    /// </summary>
    public void RotateToNew(Transform from, Transform to)
    {
        if (!from && !to)
        {
            return;
        }
        var point = from && to ? (from.position + to.position) / 2 : (from ? from.position : to.position);
        transform.LookAt(point);
    }
}
