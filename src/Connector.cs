/*
 * Sends and fetches player data through HTTP form posts with WWW, each request run as a coroutine
 * that polls every 0.1 seconds until done, then hands the response body to a callback or writes it
 * into MenuController, NotificationInGame and PlayerPrefs. Public wrapper methods start the
 * private coroutines, while the public methods returning IEnumerator must be started by the caller
 * with StartCoroutine. Request fields take the player ID from LoginController and profile values
 * from SelectPlayerController. UploadData and AfterUpload share lastState, and GetRank starts an
 * upload with state -1 before asking for the rank.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Connector : MonoBehaviour
{
    public static Connector Instance;

    /// <summary>
    /// State number of the latest UploadData call; AfterUpload reads it when a request finishes,
    /// and -1 means nothing is reset.
    /// </summary>
    int lastState = 0;

    void Awake()
    {
        if(!Instance)
        {
            Instance = this;
        }
    }

    public void GetNotification()
    {
        StartCoroutine(GetNoti());
    }

    IEnumerator GetNoti()
    {
        WWWForm form = new WWWForm();

        form.AddField("IDDevice", LoginController.Instance.strUser);

        string url = "http://game-server.example/php/GetNotification.php";
        WWW www = new WWW(url, form);

        // Polls every 0.1 seconds until isDone; the same wait loop is used by each request in this
        // class.
        while (!www.isDone)
        {
            yield return new WaitForSeconds(0.1f);
        }

        if (www.text != string.Empty)
        {
            // Every line but the last is a message and the last is a coin reward. Example: a body
            // of the three lines Hi, Welcome and 50 gives two messages and a reward of 50; a body
            // ending in a newline leaves an empty last line, so no reward is given.
            string[] rText = www.text.Split('\n');

            if (rText.Length > 0)
            {
                NotificationInGame.Instance.contentMes = new List<string>();

                for (int i = 0; i < rText.Length - 1; i++)
                {
                    if (rText[i] != string.Empty)
                    {
                        NotificationInGame.Instance.contentMes.Add(rText[i]);
                    }
                }
                // The message list is replaced, not appended to, before NotificationInGame
                // refreshes.
                NotificationInGame.Instance.UpdateData();

                int reward;
                if(int.TryParse(rText[rText.Length - 1],out reward))
                {
                    // Zero or negative rewards are ignored; a positive one shows "+N", adds the
                    // coins and opens the reward panel animation.
                    if(reward>0)
                    {
                        MenuController.Instance.rewardTop.text = "+" + reward;
                        MenuController.Instance.GetCoins(reward);
                        MenuController.Instance.rewardMonthObj.SetActive(true);
                        MenuController.Instance.rewardMonthObj.GetComponent<Animator>().SetTrigger("Open");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Player results go with the user ID, chosen name, avatar index and MenuController.lvOnline as
    /// Type, and reset saved values on success; computer results go under ID COMPUTER and name King
    /// with no callback, so nothing local is reset.
    /// </summary>
    public void UploadData(int state, int count, int exp, bool isCom = false)
    {
        if (isCom == false)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            values.Add("IDDevice", LoginController.Instance.strUser);
            values.Add("Name", SelectPlayerController.Instance.nameUser);
            values.Add("State", state.ToString());
            values.Add("Count", count.ToString());
            values.Add("Exp", exp.ToString());
            values.Add("Avatar", SelectPlayerController.Instance.avataSelected.ToString());
            values.Add("Type", MenuController.Instance.lvOnline);
            StartCoroutine(UploadData(values, AfterUpload));
        }
        else
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            values.Add("IDDevice", "COMPUTER");
            values.Add("Name", "King");
            values.Add("State", state.ToString());
            values.Add("Count", count.ToString());
            values.Add("Exp", exp.ToString());
            StartCoroutine(UploadData(values));
        }

        // AfterUpload reads this field when a request completes, so it reflects the latest call,
        // computer uploads included.
        lastState = state;
    }

    void AfterUpload(bool success)
    {
        // On a "Done" reply, stores "0" through MenuController.SaveString under the key named by
        // the state number and under EXP. State -1, used by GetRank, skips this.
        if (success == true && lastState != -1)
        {
            MenuController.SaveString(lastState.ToString(), "0");
            MenuController.SaveString("EXP", "0");
        }
    }

    public void UploadCustomAvatar(string base64, Action<bool> callBack)
    {
        StartCoroutine(UploadCA(base64,callBack));
    }

    IEnumerator UploadCA(string base64, Action<bool> callBack)
    {
        WWWForm form = new WWWForm();

        form.AddField("IDDevice",LoginController.Instance.strUser);
        form.AddField("CustomAvatar",base64);

        string url = "http://game-server.example/php/CustomAvatar.php";
        WWW www = new WWW(url, form);

        while (!www.isDone)
        {
            yield return new WaitForSeconds(0.1f);
        }

        // Success means the reply body is exactly "Done".
        if (callBack != null) callBack(www.text == "Done");
    }

    IEnumerator UploadCABinary(string base64, Action<bool> callBack)
    {
        WWWForm form = new WWWForm();
      
        // Sends the decoded image bytes as a file part named after the user ID with type
        // image/jpg, instead of a base64 text field; Convert.FromBase64String throws
        // FormatException on invalid base64.
        form.AddBinaryData("CustomAvatar", Convert.FromBase64String(base64), LoginController.Instance.strUser,"image/jpg");

        string url = "http://game-server.example/php/UploadBinary.php";
        WWW www = new WWW(url, form);

        while (!www.isDone)
        {
            yield return new WaitForSeconds(0.1f);
        }

        if (callBack != null) callBack(www.text == "Done");
    }
    public void DownloadCustomAvatar(string id, Action<string> callBack)
    {
        StartCoroutine(DownloadCA(id, callBack));
    }

    IEnumerator DownloadCA(string id, Action<string> callBack)
    {
        WWWForm form = new WWWForm();

        form.AddField("IDDevice",id);

        string url = "http://game-server.example/php/LoadAvatar.php";
        WWW www = new WWW(url, form);

        while (!www.isDone)
        {
            yield return new WaitForSeconds(0.1f);
        }

        // The raw reply body is passed on, empty included; the caller decides how to read it.
        if (callBack != null) callBack(www.text);
    }

    public void LoadInfo(string id, Action<string> callBack)
    {
        StartCoroutine(LoadIf(id, callBack));
    }

    IEnumerator LoadIf(string id, Action<string> callBack)
    {
        WWWForm form = new WWWForm();

        form.AddField("IDDevice", id);

        string url = "http://game-server.example/php/LoadInfo.php";
        WWW www = new WWW(url, form);

        while (!www.isDone)
        {
            yield return new WaitForSeconds(0.1f);
        }

        if (callBack != null) callBack(www.text);
    }

    /// <summary>
    /// Reports reachability as whether a fetched page body is non-empty; the caller must start this
    /// with StartCoroutine.
    /// </summary>
    public IEnumerator CheckNet(Action<bool> callBack = null)
    {
        
            string url = "http://google.com";
            WWW www = new WWW(url);

            while (!www.isDone)
            {
                yield return new WaitForSeconds(0.1f);
            }

            if (callBack != null) callBack(www.text != string.Empty);
       
    }

    /// <summary>
    /// Posts every dictionary pair as a form field; the reply is printed to the log and "Done"
    /// counts as success.
    /// </summary>
    public IEnumerator UploadData(Dictionary<string, string> data, Action<bool> callBack = null)
    {
        WWWForm form = new WWWForm();

        foreach (var p in data)
        {
            form.AddField(p.Key, p.Value);
        }

        string url = "http://game-server.example/php/UpdateDataNew.php";
        WWW www = new WWW(url, form);

        while (!www.isDone)
        {
            yield return new WaitForSeconds(0.1f);
        }
        print(www.text);

        if (callBack != null) callBack(www.text == "Done");
    }

    public IEnumerator GetRank(Action<bool, int> callBack = null)
    {
        // Starts a separate state -1 upload of the profile fields, which is not awaited; lastState
        // -1 keeps AfterUpload from resetting anything.
        UploadData(-1, 0, 0);

        WWWForm form = new WWWForm();

        form.AddField("IDDevice", LoginController.Instance.strUser);

        string url = "http://game-server.example/php/SelectRank.php";
        WWW www = new WWW(url, form);

        while (!www.isDone)
        {
            yield return new WaitForSeconds(0.1f);
        }

        // With no callback the reply is discarded. A body that parses as an integer is passed as
        // the rank with true; empty or non-numeric bodies give false and 0.
        if (callBack == null) yield break;

        int index = 0;

        if (www.text != string.Empty)
        {
            if (int.TryParse(www.text, out index))
            {
                callBack(true, int.Parse(www.text));
            }
            else
            {
                callBack(false, 0);
            }
        }
        else
        {
            callBack(false, 0);
        }
    }
    public IEnumerator GetTop(int limit, string type = "b", Action<bool, List<Ranking>> callBack = null)
    {
        List<Ranking> rank = new List<Ranking>();

        WWWForm form = new WWWForm();

        form.AddField("Limit", limit);
        form.AddField("Type", type);

        string url = "http://game-server.example/php/SelectTop.php";
        WWW www = new WWW(url, form);

        while (!www.isDone)
        {
            yield return new WaitForSeconds(0.1f);
        }

        if (www.text != string.Empty)
        {
            // Each line is one player with fields split on '='. Eight or more fields: name, wins,
            // losses, draws, surrenders, exp, ID, avatar, then an optional ninth code. Exactly
            // seven: no surrender field, which becomes 0, and no code. Parsing stops at the first
            // shorter line, such as a trailing empty line.
            var lines = www.text.Split('\n');

            foreach (var item in lines)
            {
                var fields = item.Split('=');

                // Example: Ann=3=1=0=2=40=u1=5 has eight fields, giving Surrender 2, Exp 40, ID
                // u1, IndexAvatar 5 and an empty Code.
                if(fields.Length > 7)
                {
                    Ranking tempR = new Ranking();

                    tempR.Name = fields[0];
                    int.TryParse(fields[1], out tempR.Win);
                    int.TryParse(fields[2], out tempR.Lose);
                    int.TryParse(fields[3], out tempR.Draw);
                    int.TryParse(fields[4], out tempR.Surrender);
                    int.TryParse(fields[5], out tempR.Exp);
                    tempR.ID = fields[6];
                    if(fields[7] != string.Empty)
                    {
                        int.TryParse(fields[7], out tempR.IndexAvatar);
                    }
                    else
                    {
                        // An empty avatar field is stored as -2; an unparsable number is left 0 by
                        // TryParse.
                        tempR.IndexAvatar = -2;
                    }
                    tempR.Code = fields.Length > 8 ? fields[8] : string.Empty;
                    rank.Add(tempR);
                }else if(fields.Length >= 7)
                {
                    Ranking tempR = new Ranking();

                    tempR.Name = fields[0];
                    int.TryParse(fields[1], out tempR.Win);
                    int.TryParse(fields[2], out tempR.Lose);
                    int.TryParse(fields[3], out tempR.Draw);
                    tempR.Surrender = 0;
                    int.TryParse(fields[4], out tempR.Exp);
                    tempR.ID = fields[5];
                    if (fields[6] != string.Empty)
                    {
                        int.TryParse(fields[6], out tempR.IndexAvatar);
                    }
                    else
                    {
                        tempR.IndexAvatar = -2;
                    }
                    rank.Add(tempR);
                }
                else
                {
                    break;
                }
            }           
        }       

        // Success is only whether the body was non-empty, so it can be true with an empty list.
        if (callBack != null) callBack(www.text != string.Empty, rank);
    }

    public IEnumerator CheckCountry()
    {
        WWWForm form = new WWWForm();

        form.AddField("UserID", LoginController.Instance.strUser);
        form.AddField("IDDevice", SystemInfo.deviceUniqueIdentifier);
     
        string url = "http://game-server.example/php/CheckCountry.php";
        WWW www = new WWW(url, form);

        while (!www.isDone)
        {
            yield return new WaitForSeconds(0.1f);
        }
        // A usable server answer is saved to PlayerPrefs; an empty answer or one containing Unkno
        // falls back to the system language only when the current country is itself empty or
        // unknown, and that fallback is not saved.
        if (www.text != string.Empty && !www.text.Contains("Unkno"))
        {
            MenuController.Instance.country = www.text;
            PlayerPrefs.SetString("Country",MenuController.Instance.country);
            PlayerPrefs.Save();
        }
        else if(MenuController.Instance.country == string.Empty || MenuController.Instance.country.Contains("Unkno"))
        {
            MenuController.Instance.country = Get2LetterISOCodeFromSystemLanguage();
        }
    }

    /// <summary>
    /// Maps the device's system language to a two-letter uppercase code; Unknown and any language
    /// not listed return EN.
    /// </summary>
    public static string Get2LetterISOCodeFromSystemLanguage()
    {
        var lan = Application.systemLanguage;

        string res = "EN";

        switch (lan)
        {
           
            case SystemLanguage.Afrikaans: res = "AF"; break;
            case SystemLanguage.Arabic: res = "AR"; break;
            case SystemLanguage.Basque: res = "EU"; break;
            case SystemLanguage.Belarusian: res = "BY"; break;
            case SystemLanguage.Bulgarian: res = "BG"; break;
            case SystemLanguage.Catalan: res = "CA"; break;
            case SystemLanguage.Chinese: res = "ZH"; break;
            case SystemLanguage.Czech: res = "CS"; break;
            case SystemLanguage.Danish: res = "DA"; break;
            case SystemLanguage.Dutch: res = "NL"; break;
            case SystemLanguage.English: res = "EN"; break;
            case SystemLanguage.Estonian: res = "ET"; break;
            case SystemLanguage.Faroese: res = "FO"; break;
            case SystemLanguage.Finnish: res = "FI"; break;
            case SystemLanguage.French: res = "FR"; break;
            case SystemLanguage.German: res = "DE"; break;
            case SystemLanguage.Greek: res = "EL"; break;
            case SystemLanguage.Hebrew: res = "IW"; break;
            case SystemLanguage.Hungarian: res = "HU"; break;
            case SystemLanguage.Icelandic: res = "IS"; break;
            case SystemLanguage.Indonesian: res = "IN"; break;
            case SystemLanguage.Italian: res = "IT"; break;
            case SystemLanguage.Japanese: res = "JA"; break;
            case SystemLanguage.Korean: res = "KO"; break;
            case SystemLanguage.Latvian: res = "LV"; break;
            case SystemLanguage.Lithuanian: res = "LT"; break;
            case SystemLanguage.Norwegian: res = "NO"; break;
            case SystemLanguage.Polish: res = "PL"; break;
            case SystemLanguage.Portuguese: res = "PT"; break;
            case SystemLanguage.Romanian: res = "RO"; break;
            case SystemLanguage.Russian: res = "RU"; break;           
            case SystemLanguage.SerboCroatian: res = "SH"; break;
            case SystemLanguage.Slovak: res = "SK"; break;
            case SystemLanguage.Slovenian: res = "SL"; break;
            case SystemLanguage.Spanish: res = "ES"; break;
            case SystemLanguage.Swedish: res = "SV"; break;
            case SystemLanguage.Thai: res = "TH"; break;
            case SystemLanguage.Turkish: res = "TR"; break;
            case SystemLanguage.Ukrainian: res = "UK"; break;
            case SystemLanguage.Unknown: res = "EN"; break;
            case SystemLanguage.Vietnamese: res = "VI"; break;
            default:
                break;
        }

        return res;
    }
}
