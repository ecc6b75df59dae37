using UnityEngine;

/// <summary>
/// A part model on a piece or in the shop.
/// </summary>
public class ItemSparepart : MonoBehaviour
{
    public void UpdateConfig(bool inUse, SparepartController controller)
    {
    }
}
