/*
 * Bobs an object vertically around its start position along a sine wave.
 */
using UnityEngine;
 
public class FloatingObject : MonoBehaviour
{
    Vector3 originPoint;

    public float speed = 1f;
    public float amplitude = 5f;

    void Start()
    {
        originPoint = transform.position;
    }
    void Update()
    {
      
            // Defaults give ±5 units over about 6.3 seconds.
            transform.position = new Vector3(originPoint.x, originPoint.y + amplitude * Mathf.Sin(speed * Time.time), originPoint.z);
      
    }
}
