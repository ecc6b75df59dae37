// Stand-in for the Photon Unity Networking (PUN classic) client: for now only the types and members the
// game names; the connection to the room relay comes later.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    // A missing key reads null, as in Photon's Hashtable.
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { return TryGetValue(key, out object value) ? value : null; }
            set { base[key] = value; }
        }
    }
}

public static class PhotonNetwork
{
    public static bool connected { get; set; }
    public static bool isMasterClient { get; set; }
}

public class RoomInfo
{
    public string Name;
    public int PlayerCount;
    public byte MaxPlayers;
    public ExitGames.Client.Photon.Hashtable CustomProperties = new ExitGames.Client.Photon.Hashtable();
}

public class PhotonStream { }

public struct PhotonMessageInfo { }
