// Stand-in for the Photon Unity Networking (PUN classic) client: the members the game calls, talking to
// the room relay of the server stand-in (POST /relay at GAME_SERVER_URL), polled at the start of a frame.
// Callbacks and RPCs go by name to the active scripts; an RPC's method carries [PunRPC].
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using ExitGames.Client.Photon;
using UnityEngine;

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
    const string Relay = "http://game-server.example/relay";
    static readonly Queue<Action> callbacks = new Queue<Action>();
    static RoomInfo[] rooms = new RoomInfo[0];
    static string listed;       // the room list last told

    static PhotonNetwork()
    {
        PlayerLoop.BeforeFrame += Service;
        Application.quitting += () => Send("leave");     // the others see this player leave
    }

    public static bool connected { get; private set; }
    public static RoomInfo room { get; private set; }
    public static PhotonPlayer player { get; private set; }

    public static bool isMasterClient
    {
        get { return room != null && room.players[0] == player.ID; }
    }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        string id = Send("connect");
        connected = id != string.Empty;
        player = new PhotonPlayer { ID = connected ? int.Parse(id) : 0 };
        room = null;
        return connected;
    }

    public static RoomInfo[] GetRoomList()
    {
        return rooms;
    }

    // The relay names the room.
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        return Enter(Send("create", "max", roomOptions.MaxPlayers.ToString(), "props", Json(roomOptions.CustomRoomProperties)), null);
    }

    public static bool JoinRoom(string roomName)
    {
        return Enter(Send("join", "name", roomName), null);
    }

    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
    {
        return Enter(Send("random", "props", Json(expectedCustomRoomProperties)), "OnPhotonRandomJoinFailed");
    }

    public static bool LeaveRoom()
    {
        Send("leave");
        room = null;
        listed = null;
        return connected;
    }

    // The room joined, or the failure callback; either reaches the scripts next frame.
    static bool Enter(string answer, string failed)
    {
        if (answer != string.Empty)
        {
            room = Read(JsonDocument.Parse(answer).RootElement);
            callbacks.Enqueue(() => Deliver(null, "OnJoinedRoom"));
        }
        else if (failed != null)
        {
            callbacks.Enqueue(() => Deliver(null, failed, (object)new object[] { (short)32760, "No match found" }));
        }
        return connected;
    }

    internal static string Send(string op, params string[] fields)
    {
        if (!connected && op != "connect")
        {
            return string.Empty;
        }
        var form = new WWWForm();
        form.AddField("op", op);
        form.AddField("id", player == null ? 0 : player.ID);
        for (int i = 0; i < fields.Length; i += 2)
        {
            form.AddField(fields[i], fields[i + 1]);
        }
        return new WWW(Relay, form).text;
    }

    internal static string Json(Hashtable properties)
    {
        return JsonSerializer.Serialize(properties.ToDictionary(p => p.Key.ToString(), p => p.Value.ToString()));
    }

    static RoomInfo Read(JsonElement e)
    {
        var info = new RoomInfo { Name = e.GetProperty("Name").GetString(), MaxPlayers = e.GetProperty("Max").GetByte(), players = e.GetProperty("Players").Deserialize<int[]>() };
        info.PlayerCount = info.players.Length;
        foreach (var p in e.GetProperty("Props").EnumerateObject())
        {
            info.CustomProperties[p.Name] = p.Value.GetString();
        }
        return info;
    }

    // Last frame's callbacks, then, every tenth frame, what the relay holds: the room list (told
    // outside rooms when it changes), players come and gone, and the RPCs.
    static void Service()
    {
        while (callbacks.Count > 0)
        {
            callbacks.Dequeue()();
        }
        if (Time.frameCount % 10 != 0)
        {
            return;
        }
        string text = Send("poll");
        connected = text != string.Empty;
        if (!connected)
        {
            return;
        }
        var state = JsonDocument.Parse(text).RootElement;
        string list = state.GetProperty("Rooms").GetRawText();
        if (room == null && list != listed)
        {
            listed = list;
            rooms = state.GetProperty("Rooms").EnumerateArray().Select(Read).ToArray();
            Deliver(null, "OnReceivedRoomListUpdate");
        }
        else if (room != null && state.GetProperty("Room").ValueKind == JsonValueKind.Object)
        {
            int[] before = room.players;
            room = Read(state.GetProperty("Room"));
            foreach (int id in room.players.Except(before))
            {
                Deliver(null, "OnPhotonPlayerConnected", new PhotonPlayer { ID = id });
            }
            foreach (int id in before.Except(room.players))
            {
                Deliver(null, "OnPhotonPlayerDisconnected", new PhotonPlayer { ID = id });
            }
        }
        foreach (var rpc in state.GetProperty("Rpcs").EnumerateArray())
        {
            var call = JsonDocument.Parse(rpc.GetString()).RootElement.EnumerateArray().ToArray();
            Deliver(call.Skip(1).ToArray(), call[0].GetString());
        }
    }

    // Calls the method on every active script: a callback, or an RPC ([PunRPC]) with JSON arguments.
    static void Deliver(JsonElement[] json, string name, params object[] args)
    {
        foreach (var script in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
        {
            var method = script.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null && (json == null || method.IsDefined(typeof(PunRPC))))
            {
                method.Invoke(script, json == null ? args : method.GetParameters().Select((p, i) => json[i].Deserialize(p.ParameterType)).ToArray());
            }
        }
    }
}

// A room of the list, or the room joined (PUN's Room).
public class RoomInfo
{
    public string Name;
    public int PlayerCount;
    public byte MaxPlayers;
    public Hashtable CustomProperties = new Hashtable();
    internal int[] players;     // player IDs, the master first

    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        foreach (var p in propertiesToSet)
        {
            CustomProperties[p.Key] = p.Value;
        }
        PhotonNetwork.Send("props", "props", PhotonNetwork.Json(propertiesToSet));
    }
}

public class RoomOptions
{
    public byte MaxPlayers;
    public Hashtable CustomRoomProperties = new Hashtable();
}

public class TypedLobby { }

public class PhotonPlayer
{
    public int ID;
}

public enum PhotonTargets
{
    Others,
    OthersBuffered
}

public class PunRPC : Attribute { }

// An RPC goes to the others in the room; a buffered one also to those who join later.
public class PhotonView : MonoBehaviour
{
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (PhotonNetwork.room != null)
        {
            PhotonNetwork.Send("rpc", "data", JsonSerializer.Serialize(new object[] { methodName }.Concat(parameters).ToArray()), "buffered", target == PhotonTargets.OthersBuffered ? "1" : "0");
        }
    }
}

public class PhotonStream { }

public struct PhotonMessageInfo { }
