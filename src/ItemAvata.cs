using UnityEngine;

public class ItemAvata : MonoBehaviour
{
    [HideInInspector]
    public int index;

    public void UpdateData(int index)
    {
        this.index = index;
    }
}
