// Stand-in for the game's server: the answers of the /php/*.php endpoints, from accounts, synced
// data, avatars and results kept in memory; news lines and the monthly reward come from news.txt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

public class Endpoints
{
    // One record per account key: user name, guest device id, Facebook id.
    class Player
    {
        public string Id;
        public string Pass;                  // null: no account yet, only uploads
        public string Name = string.Empty;
        public string Data;                  // the uploaded DataSync lines; null: never synced
        public string Avatar = string.Empty; // custom avatar, Base64
        public string AvatarIndex = string.Empty;
        public string Country = string.Empty;
        public string RewardMonth;
        public Dictionary<string, int[]> Results = new Dictionary<string, int[]>(); // level: Win, Lose, Draw, Surrender, Exp
    }

    // The country of a caller's address. Callers reach 127.0.0.1 only, and a location lookup can't
    // place a loopback address.
    const string Country = "Unknown";

    readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
    readonly List<string> news;
    readonly int reward;

    public Endpoints()
    {
        // news.txt: the first line is the monthly reward in coins, each other line a news line.
        string[] lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "news.txt"));
        int.TryParse(lines[0], out reward);
        news = lines.Skip(1).Where(line => line != string.Empty).ToList();
    }

    // Answers user, name, then the synced lines or "null", as LoginController.RecevedDataSync reads them.
    public string LoginSync(Dictionary<string, string> form)
    {
        string user = Field(form, "User");
        bool noPass = Field(form, "NoPass") == "True";
        Player p;
        if (!players.TryGetValue(user, out p) || p.Pass == null)
        {
            if (!noPass)
            {
                return "Wrong";
            }
            // A guest device id or Facebook id logs in without password; its account is made now.
            p = Get(user);
            p.Pass = string.Empty;
        }
        else if (!noPass && p.Pass != Field(form, "Pass"))
        {
            return "Wrong";
        }
        return Sync(p, user);
    }

    // A new account answers "user=new" first, so the game moves the guest's row to it.
    public string Register(Dictionary<string, string> form)
    {
        string user = Field(form, "User");
        string pass = Field(form, "Pass");
        Player p;
        if (players.TryGetValue(user, out p) && p.Pass != null)
        {
            // A Facebook id (no password) logs in again; a taken user name is refused.
            return pass == string.Empty && p.Pass == string.Empty ? Sync(p, user) : "Exists";
        }
        p = Get(user);
        p.Pass = pass;
        p.Name = Field(form, "Name");
        Player guest;
        if (players.TryGetValue(Field(form, "IDDevice"), out guest) && guest != p && guest.Data != null)
        {
            // The guest's synced data and avatar are transferred to the new account.
            p.Data = guest.Data;
            p.Avatar = guest.Avatar;
            guest.Data = null;
            guest.Avatar = string.Empty;
        }
        return Sync(p, user + "=new");
    }

    // The DataSync file's name is the account key.
    public string UploadData(Dictionary<string, string> form)
    {
        Get(Field(form, "FileName")).Data = Field(form, "DataSync");
        return "Done";
    }

    public string CustomAvatar(Dictionary<string, string> form)
    {
        Get(Field(form, "IDDevice")).Avatar = Field(form, "CustomAvatar");
        return "Done";
    }

    public string UploadBinary(Dictionary<string, string> form)
    {
        Get(Field(form, "FileName")).Avatar = Field(form, "CustomAvatar");
        return "Done";
    }

    public string LoadAvatar(Dictionary<string, string> form)
    {
        Player p;
        return players.TryGetValue(Field(form, "IDDevice"), out p) ? p.Avatar : string.Empty;
    }

    // Name=Win=Lose=Draw=Surrender=Rank=Exp over all levels (rank from 1, "?" unranked); unknown: "".
    public string LoadInfo(Dictionary<string, string> form)
    {
        Player p;
        if (!players.TryGetValue(Field(form, "IDDevice"), out p))
        {
            return string.Empty;
        }
        int[] t = Total(p, null);
        int rank = Ranked(null).IndexOf(p);
        return string.Join("=", p.Name, t[0], t[1], t[2], t[3], rank < 0 ? "?" : (rank + 1).ToString(), t[4]);
    }

    // State 1 win, 0 loss, 2 and 3 draws, 4 surrender; Count and Exp are what the game gathered
    // since its last upload answered "Done" (it then resets its counters), so they are added.
    public string UpdateDataNew(Dictionary<string, string> form)
    {
        Player p = Get(Field(form, "IDDevice"));
        if (Field(form, "Name") != string.Empty)
        {
            p.Name = Field(form, "Name");
        }
        p.AvatarIndex = Field(form, "Avatar");
        string type = Field(form, "Type");
        int[] r;
        if (!p.Results.TryGetValue(type, out r))
        {
            p.Results[type] = r = new int[5];
        }
        int state, count, exp;
        int.TryParse(Field(form, "State"), out state);
        int.TryParse(Field(form, "Count"), out count);
        int.TryParse(Field(form, "Exp"), out exp);
        int slot = state == 1 ? 0 : state == 0 ? 1 : state == 2 || state == 3 ? 2 : state == 4 ? 3 : -1;
        if (slot >= 0)
        {
            r[slot] += count;
        }
        r[4] += exp;
        return "Done";
    }

    // The player's place by experience over all levels, from 0 (the medal index); -1 unranked.
    public string SelectRank(Dictionary<string, string> form)
    {
        Player p;
        players.TryGetValue(Field(form, "IDDevice"), out p);
        return Ranked(null).IndexOf(p).ToString();
    }

    // One line a player of the level, best first: Name=Win=Lose=Draw=Surrender=Exp=ID=Avatar=Country.
    public string SelectTop(Dictionary<string, string> form)
    {
        string type = Field(form, "Type");
        int limit;
        int.TryParse(Field(form, "Limit"), out limit);
        var text = new StringBuilder();
        foreach (Player p in Ranked(type).Take(limit))
        {
            int[] t = p.Results[type];
            text.Append(string.Join("=", p.Name, t[0], t[1], t[2], t[3], t[4], p.Id, p.AvatarIndex, p.Country)).Append('\n');
        }
        return text.ToString();
    }

    // The lookup's answer is kept in the player's record, for the top list.
    public string CheckCountry(Dictionary<string, string> form)
    {
        Get(Field(form, "UserID")).Country = Country;
        return Country;
    }

    // News lines, then the reward as the last line: given once a month to each player, else 0.
    public string GetNotification(Dictionary<string, string> form)
    {
        Player p = Get(Field(form, "IDDevice"));
        string month = DateTime.Now.ToString("yyyy-MM");
        int k = p.RewardMonth == month ? 0 : reward;
        p.RewardMonth = month;
        return string.Join("\n", news) + "\n" + k;
    }

    static string Field(Dictionary<string, string> form, string key)
    {
        string value;
        return form.TryGetValue(key, out value) ? value : string.Empty;
    }

    Player Get(string id)
    {
        Player p;
        if (!players.TryGetValue(id, out p))
        {
            players[id] = p = new Player { Id = id };
        }
        return p;
    }

    static string Sync(Player p, string first)
    {
        return first + "\n" + p.Name + "\n" + (p.Data ?? "null");
    }

    // Players with results of the level (null: any level), by experience, best first.
    List<Player> Ranked(string type)
    {
        return players.Values.Where(p => type == null ? p.Results.Count > 0 : p.Results.ContainsKey(type))
            .OrderByDescending(p => Total(p, type)[4]).ToList();
    }

    static int[] Total(Player p, string type)
    {
        var t = new int[5];
        foreach (var r in p.Results)
        {
            for (int i = 0; i < 5 && (type == null || r.Key == type); i++)
            {
                t[i] += r.Value[i];
            }
        }
        return t;
    }
}
