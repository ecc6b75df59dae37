using UnityEngine;

public class ItemAcc : MonoBehaviour
{
    [HideInInspector]
    public int index;

    public void UpdateData(int index)
    {
        this.index = index;
    }
}
