using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The rooms of online matches, kept across scenes.
/// </summary>
public class PhotonManager : MonoBehaviour
{
    public static PhotonManager Instance;
    [HideInInspector]
    public RoomInfo[] roomInfo = new RoomInfo[0];
    [HideInInspector]
    public List<HisMove> hisMove;

    public static bool IsConnected
    {
        get { return PhotonNetwork.connected; }
    }

    void Awake()
    {
        if (Instance && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void JoinRoom(string roomName)
    {
    }

    public void GameOver()
    {
    }

    public void DisconnectHost()
    {
    }

    public void Surrender()
    {
    }

    public void AskOfferDraw()
    {
    }

    public void RequireOfferDraw(bool accept)
    {
    }
}

/// <summary>
/// One move played in a room, replayed for a viewer.
/// </summary>
public class HisMove
{
    public int from;
    public int to;
}
