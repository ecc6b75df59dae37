using UnityEngine;

/// <summary>
/// A part model on a piece (in use, with the piece's controller) or in the shop (neither).
/// </summary>
public class ItemSparepart : MonoBehaviour
{
    [HideInInspector]
    public bool inUse;
    [HideInInspector]
    public SparepartController controller;

    public void UpdateConfig(bool inUse, SparepartController controller)
    {
        this.inUse = inUse;
        this.controller = controller;
    }
}
