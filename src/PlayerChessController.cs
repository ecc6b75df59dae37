using UnityEngine;

/// <summary>
/// The player's input and the RPCs of an online or disguised online match.
/// </summary>
public class PlayerChessController : MonoBehaviour
{
    public static PlayerChessController Instance;

    void Awake()
    {
        Instance = this;
    }

    public void CheckUserInput()
    {
    }

    public void MoveChess(int from, int to)
    {
    }

    public void ChangeTurn()
    {
    }

    public void ChangePromotionTo(int index)
    {
    }

    public void SendMess(bool isKey, string key = "", int numKey = -1)
    {
    }
}
