/*
 * Board cell that hides its selection and target markers at start and takes its index from the
 * board.
 */
using UnityEngine;

public class CellController : MonoBehaviour
{
    public int index;
    [HideInInspector]
    public GameManager manager;
    public Transform selected;
    public Transform targeted;
    public SpriteRenderer Cell2D;

    void Start()
    {
        targeted.gameObject.SetActive(false);
        selected.gameObject.SetActive(false);
    }

    public void UpdateData(int index)
    {
        this.index = index;
        manager = GameManager.Instance;     
        // Index 5 names the object "Cell 5".
        gameObject.name = "Cell " + index;
    }
}
