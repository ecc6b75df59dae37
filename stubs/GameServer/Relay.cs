// Stand-in for the Photon cloud of PUN classic: the room relay (POST /relay, field "op"). It keeps players,
// rooms (named by it) with custom properties and buffered RPCs, and passes RPCs on to the others in a
// room; a client polls it for its room, the room list and its RPCs.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

public class Relay
{
    public class Room
    {
        public string Name { get; set; }
        public int Max { get; set; }
        public Dictionary<string, string> Props { get; set; }
        public List<int> Players { get; } = new List<int>();    // the master first
        internal readonly List<string> buffer = new List<string>();
    }

    static int players;     // player IDs stay unique across relays in one process
    int made;
    readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
    readonly Dictionary<int, List<string>> inbox = new Dictionary<int, List<string>>();

    public string Handle(Dictionary<string, string> form)
    {
        int id = int.Parse(form["id"]);
        var room = rooms.Values.FirstOrDefault(r => r.Players.Contains(id));
        switch (form["op"])
        {
            case "connect":
                inbox[++players] = new List<string>();
                return players.ToString();
            case "poll":
                // An unknown player is not connected here.
                if (!inbox.TryGetValue(id, out List<string> rpcs))
                {
                    return string.Empty;
                }
                string state = JsonSerializer.Serialize(new { Room = room, Rooms = rooms.Values, Rpcs = rpcs });
                rpcs.Clear();
                return state;
            case "create":
                room = new Room { Name = "Room" + ++made, Max = int.Parse(form["max"]), Props = Props(form) };
                rooms[room.Name] = room;
                return Join(room, id);
            case "join":
                return rooms.TryGetValue(form["name"], out room) ? Join(room, id) : string.Empty;
            case "random":
                var expected = Props(form);
                room = rooms.Values.FirstOrDefault(r => r.Players.Count < r.Max && expected.All(p => r.Props.GetValueOrDefault(p.Key) == p.Value));
                return room == null ? string.Empty : Join(room, id);
            case "leave":
                Leave(id);
                return "ok";
            case "props" when room != null:
                foreach (var p in Props(form))
                {
                    room.Props[p.Key] = p.Value;
                }
                return "ok";
            case "rpc" when room != null:
                foreach (int other in room.Players.Where(p => p != id))
                {
                    inbox[other].Add(form["data"]);
                }
                if (form["buffered"] == "1")
                {
                    room.buffer.Add(form["data"]);
                }
                return "ok";
        }
        return null;
    }

    static Dictionary<string, string> Props(Dictionary<string, string> form)
    {
        return JsonSerializer.Deserialize<Dictionary<string, string>>(form["props"]);
    }

    // One joining gets the room's buffered RPCs.
    string Join(Room room, int id)
    {
        if (room.Players.Count >= room.Max || !inbox.ContainsKey(id))
        {
            return string.Empty;
        }
        Leave(id);
        room.Players.Add(id);
        inbox[id].AddRange(room.buffer);
        return JsonSerializer.Serialize(room);
    }

    // An empty room is closed.
    void Leave(int id)
    {
        inbox.GetValueOrDefault(id)?.Clear();
        foreach (var room in rooms.Values.Where(r => r.Players.Remove(id) && r.Players.Count == 0).ToList())
        {
            rooms.Remove(room.Name);
        }
    }
}
