using UnityEngine;

public class ItemMap : MonoBehaviour
{
    [HideInInspector]
    public int index;

    public void UpdateData(int index)
    {
        this.index = index;
    }
}
