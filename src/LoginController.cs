/*
 * Runs the login screen. It switches between the login and register panels and posts login, guest
 * and registration forms to the server. When the server replies for the same user, it writes the
 * returned profile fields into PlayerPrefs and then changes to the lobby scene. Remembered
 * accounts are kept in memory as UserAcc entries and copied to up to 50 numbered PlayerPrefs
 * slots, each holding "user;pass;name;avatar". CreateDataSync writes the stored fields back out in
 * the same line order the server reply uses from its third line onward, and AutoSync uploads that
 * text, queuing at most one more upload while one is running. Most keys and values pass through
 * SaveString and ReadString, which Base64-encode both key and value, but the avatar and reward
 * keys are written raw.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.IO;
using System;
using Facebook.Unity;
using System.Text;

public class LoginController : MonoBehaviour
{
    /// <summary>
    /// Each Awake replaces this with the newest controller and destroys the one it held before.
    /// </summary>
    public static LoginController Instance = null;

    [HideInInspector]
    public string strUser;
    [HideInInspector]
    public string strPass;

    public GameObject loginObj;
    public GameObject registerObj;
    public Animator loading;
    public Text errorContent;
    public Text processContent;

    [Header("Register Form")]
    public InputField userID;
    public InputField passID01;
    public InputField passID02;
    public InputField displayName;
    public InputField emailID;
    public SelectPlayerController spc;
    [Header("Login Form")]
    public Toggle rememberME;
    public InputField user;
    public InputField pass;

    [Header("History Acc")]
    public GameObject itemAcc;
    public List<UserAcc> userAcc;
    [HideInInspector]
    public List<GameObject> lstAccObj;

    /// <summary>
    /// Copy of the remember toggle. When false, UpdateUserAcc still updates entries that already
    /// exist but adds no new ones.
    /// </summary>
    bool allowRemember;

    [Header("Warning")]
    public Animator warningObj;
    public Text warningContent;

    public Transform gameController;

    /// <summary>
    /// True while an avatar download or upload is pending. WaitUploadAvatar holds the scene change
    /// until it goes back to false.
    /// </summary>
    bool waitLoadImage;

    /// <summary>
    /// Static flag that is true while an UploadDataSync coroutine runs. Together with isWaitingSync
    /// it merges overlapping sync requests.
    /// </summary>
    public static bool isSyncing;

    /// <summary>
    /// Set when AutoSync is called during a running upload, so one more upload starts when the
    /// current one ends.
    /// </summary>
    bool isWaitingSync;

    void Awake()
    {
        // The game controller prefab is only instantiated when no controller exists yet. A later
        // copy of this object replaces the old one without creating a second game controller.
        if (Instance == null)
        {
            Instantiate(gameController);
        }

        if (Instance && Instance.gameObject)
        {
            Destroy(Instance.gameObject);
        }
        
        Instance = this;
        DontDestroyOnLoad(gameObject);

        // The default of 1 means remembering is on when the key has never been saved.
        if (PlayerPrefs.GetInt("RememberID", 1) == 1)
        {
            rememberME.isOn = true;
        }
        else
        {
            rememberME.isOn = false;
        }

        allowRemember = rememberME.isOn;
        
        CallLogin();
        ReadUserAcc();

        // FIRST_START is only set to "OK" after an upload gets a non-empty reply. Until then every
        // Awake uploads the current local data under strUser.
        if (ReadString("FIRST_START") != "OK")
        {
            AutoSync();
        }
    }

    public void UpdateWarning(string str)
    {
        warningContent.text = str;
    }

    public void OpenWarning(int state)
    {
        warningObj.SetTrigger("Open");
    }

    public void CloseWarning()
    {
        warningObj.SetTrigger("Close");

        AudioController.Instance.AudioClick();
    }

    public void OKWarning()
    {
        ResetData();
        Fade.Instance.ChangeScene("LobbyScene");

        AudioController.Instance.AudioClick();
    }

    public void ReadUserAcc()
    {
        // Destroys the rows from an earlier call so a reload does not duplicate them.
        if (lstAccObj != null)
        {
            foreach(GameObject acc in lstAccObj)
            {
                Destroy(acc.gameObject);
            }
        }

        userAcc = new List<UserAcc>();
        lstAccObj = new List<GameObject>();

        // Reads slots Acc0 to Acc49 and stops at the first missing one. A missing key reads back
        // as an empty string through ReadString.
        for (int i = 0; i < 50; i++)
        {
            string str = ReadString("Acc" + i);

            if (str == string.Empty)
                break;

            string[] data = str.Split(';');

            // An entry that does not split into exactly four parts is skipped, but i still moves
            // on to the next slot.
            if(data.Length == 4)
            {
                UserAcc tUserAcc = new UserAcc();
                tUserAcc.User = data[0];
                tUserAcc.Pass = data[1];
                tUserAcc.Name = data[2];
                tUserAcc.Avatar = data[3];

                userAcc.Add(tUserAcc);

                // The clone goes next to the itemAcc template, which stays as the source for later
                // rows. Each row is given its slot number i.
                GameObject item = Instantiate(itemAcc, itemAcc.transform.parent, false);
                item.SetActive(true);
                item.GetComponent<ItemAcc>().UpdateData(i);

                lstAccObj.Add(item);
            }
        }
    }

    public void SaveUserAcc()
    {
        // Writes the entries to slots 0 to Count-1 in list order.
        for(int i = 0; i < userAcc.Count; i++)
        {
            UserAcc tUserAcc = userAcc[i];
            string str = tUserAcc.User + ";" + tUserAcc.Pass + ";" + tUserAcc.Name + ";" + tUserAcc.Avatar;

            SaveString("Acc" + i, str);
        }

        // Deletes leftover slots so a shorter list leaves no stale entries. For example, saving 3
        // entries after there were 5 removes slots 3 and 4. The encoded key matches the one
        // SaveString wrote.
        for(int i = userAcc.Count; i < 50; i++)
        {
            if(PlayerPrefs.HasKey(StringToBase64("Acc" + i)))
            {
                PlayerPrefs.DeleteKey(StringToBase64("Acc" + i));
            }
        }

        PlayerPrefs.Save();
    }

    public void UpdateUserAcc(string user, string pass, string name, string avatar, bool isReg = false)
    {
        // On registration, an entry stored under the device identifier (the guest account) is
        // renamed to the new user. The search below then updates that entry instead of adding
        // another.
        if (isReg)
        {
            //neu la acc guest thi chuyen data sang acc moi
            foreach (UserAcc tUserAcc in userAcc)
            {
                if (tUserAcc.User == SystemInfo.deviceUniqueIdentifier)
                {
                    tUserAcc.User = user;
                }
            }
        }

        bool found = false;
        // Only the first entry with a matching user is updated.
        foreach (UserAcc tUserAcc in userAcc)
        {
            if (tUserAcc.User == user)
            {
                tUserAcc.Pass = pass;
                tUserAcc.Name = name;
                tUserAcc.Avatar = avatar;

                found = true;

                break;
            }
        }

        if (!found && allowRemember)
        {
            UserAcc data = new UserAcc();
            data.User = user;
            data.Pass = pass;
            data.Name = name;
            data.Avatar = avatar;

            userAcc.Add(data);
        }

        // Saves even when nothing was added, so edits to existing entries persist with remembering
        // turned off.
        SaveUserAcc();
    }

    public void UpdateUserAvatar(string avatar)
    {
        // Matches strUser, which SaveUser sets after the last successful sync.
        foreach (UserAcc tUserAcc in userAcc)
        {
            if (tUserAcc.User == strUser)
            {
                tUserAcc.Avatar = avatar;
                break;
            }
        }

        SaveUserAcc();
    }

    void UpdateError(string str)
    {
        errorContent.text = str;
    }

    void UpdateProcess(string str)
    {
        processContent.text = str;
    }

    public void Remember()
    {
        AudioController.Instance.AudioClick();
        
        // Stores the toggle as 1 or 0 so Awake restores it on the next launch.
        if (rememberME.isOn)
        {
            PlayerPrefs.SetInt("RememberID", 1);
        }
        else
        {
            PlayerPrefs.SetInt("RememberID", 0);
        }

        allowRemember = rememberME.isOn;
    }

    public void LoginFacebook()
    {
        AudioController.Instance.AudioClick();

        print("Login facebook");

        // Facebook login chain: loginCallBack, then FetchFBProfile, then FetchProfileCallback,
        // then ConnectRegister.
        FacebookController.Instance.Login(loginCallBack);
    }

    private void loginCallBack(ILoginResult result)
    {
        // Success is judged by FB.IsLoggedIn rather than by the result. Every other outcome is
        // logged as a cancel.
        if (FB.IsLoggedIn)
        {
            FetchFBProfile();
        }
        else
        {
            Debug.Log("User cancelled login");
        }
    }

    private void FetchFBProfile()
    {
        FB.API("/me?fields=id,name,email", HttpMethod.GET,
            FetchProfileCallback, new Dictionary<string, string>());
      
    }

    private void FetchProfileCallback(IGraphResult result)
    {
        Debug.Log(result.RawResult);

        var data = result.ResultDictionary;
        string name = string.Empty;
        string id = string.Empty;
        string email = string.Empty;

        // A field missing from the Graph reply stays an empty string.
        if (data.ContainsKey("id"))
        {
            id = data["id"].ToString();
        }

        if (data.ContainsKey("name"))
        {
            name = data["name"].ToString();
        }

        if (data.ContainsKey("email"))
        {
            email = data["email"].ToString();
        }

        // Registers with the Facebook name as display name, the Facebook id as user name and an
        // empty password. RecevedDataSync later relies on that empty password to fetch the profile
        // picture.
        StartCoroutine(ConnectRegister(name, id, string.Empty, email));
    }

    public void Login()
    {
        AudioController.Instance.AudioClick();

        print("Login");

        // Both fields must be non-empty before any request is sent.
        if (user.text != string.Empty && pass.text != string.Empty)
        {
            StartCoroutine(ConnectLogin(user.text, pass.text));
        }
        else
        {
            UpdateError("Enter <color=red>user</color> and <color=red>password</color>!");
        }
    }

    public IEnumerator ConnectLogin(string user, string pass, bool noPass=false)
    {
        UpdateError(string.Empty);

        // The loading animator is only triggered when its object is already active.
        if(loading.gameObject.activeSelf)
            loading.SetTrigger("Open");

        WWWForm form = new WWWForm();

        // The bool goes out as "True" or "False". Only PlayAsGuest passes true.
        form.AddField("NoPass", noPass.ToString());
        form.AddField("User", user);
        form.AddField("Pass", pass);

        string url = "https://game-server.example/php/LoginSync.php";

        WWW www = new WWW(url, form);

        // Polls every 0.1 seconds until the request finishes.
        while (!www.isDone)
        {
            yield return new WaitForSeconds(0.1f);
        }

        // The reply is one value per line. Login succeeds only when the first line equals the user
        // name sent, e.g. a reply starting "alice\nAlice\n3" for user "alice".
        string[] data = www.text.Split('\n');

        if (www.text != string.Empty && data[0] == user)
        {
            RecevedDataSync(data, user, pass);
        } 
        else
        {
            loading.SetTrigger("Close");

            // An empty reply counts as no connection. A guest whose data was never confirmed
            // uploaded goes straight to the lobby with local data. Otherwise the guest is warned,
            // and OKWarning resets the data before entering the lobby.
            if (www.text == string.Empty)
            {
                if (user != SystemInfo.deviceUniqueIdentifier)
                {
                    UpdateError("<color=red>No connection!</color>\nPlease check and retry again!");
                } 
                else
                {
                    Debug.Log("guest");

                    if (ReadString("FIRST_START") != "OK")
                    {
                        Fade.Instance.ChangeScene("LobbyScene");
                    } 
                    else
                    {
                        UpdateWarning("<color=red>No connection!</color> Cannot sync data from server.\n<color=red>If continue, all old data will be reset and unrecoverable.</color>\n<size=20>Are you sure?</size>");
                        OpenWarning(0);
                    }
                }
            }
            else
            {
                // A non-empty reply whose first line is not the user name is treated as wrong
                // credentials.
                UpdateError("<color=red>User</color> or <color=red>password</color> isn't correct! Retry again!");
            }
        }
    }

    /// <summary>
    /// Reply layout: [0] user, [1] name, [2] avatar index or the literal "null", [3] reward, [4]
    /// and [5] coin and hint counts, [6] to [9] match results, [10] to [14] piece values. From [15]
    /// on come six "a/b/c/d" lines per PieceSide.
    /// </summary>
    void RecevedDataSync(string[] data, string user, string pass, bool isReg=false)
    {
        waitLoadImage = false;

        UpdateProcess("Syncing data. Please wait...");

        SaveString("NAME", data[1]);

        // The cached avatar image is dropped because it is downloaded again below, or left empty.
        PlayerPrefs.DeleteKey("AVATAR");
        // "null" in the avatar slot takes the reset branch: local progress is cleared and the
        // entry is stored with avatar "-2", the default CreateDataSync uses for AVATAR_INDEX.
        if (data[2] != "null")
        {
            // int.Parse throws if this line is not an integer.
            PlayerPrefs.SetInt("AVATAR_INDEX", int.Parse(data[2]));
            PlayerPrefs.SetString("REWARD", data[3]);

            SaveString("COINCOUNT", data[4]);
            SaveString("HINTCOUNT", data[5]);

            SaveString("Win", data[6]);
            SaveString("Lose", data[7]);
            SaveString("Draw", data[8]);
            SaveString("Surrender", data[9]);

            SaveString("Pawn", data[10]);
            SaveString("Bishop", data[11]);
            SaveString("Knight", data[12]);
            SaveString("Rock", data[13]);
            SaveString("Queen", data[14]);

            if (spc)
            {
                int i = 14;
                foreach (PieceSide tPS in spc.SidePiece)
                {
                    SparepartController curData = tPS.PieceSet.King.GetComponent<SparepartController>();
                    string[] dataSpare = data[i+1].Split('/');
                    SaveString(curData.Name, dataSpare[0]);
                    SaveString("Data" + curData.Name, dataSpare[1]);
                    SaveString("Skill" + curData.Name, dataSpare[2]);
                    SaveString("SkillData" + curData.Name, dataSpare[3]);

                    curData = tPS.PieceSet.Queen.GetComponent<SparepartController>();
                    dataSpare = data[i+2].Split('/');
                    SaveString(curData.Name, dataSpare[0]);
                    SaveString("Data" + curData.Name, dataSpare[1]);
                    SaveString("Skill" + curData.Name, dataSpare[2]);
                    SaveString("SkillData" + curData.Name, dataSpare[3]);

                    curData = tPS.PieceSet.Rook.GetComponent<SparepartController>();
                    dataSpare = data[i+3].Split('/');
                    SaveString(curData.Name, dataSpare[0]);
                    SaveString("Data" + curData.Name, dataSpare[1]);
                    SaveString("Skill" + curData.Name, dataSpare[2]);
                    SaveString("SkillData" + curData.Name, dataSpare[3]);

                    curData = tPS.PieceSet.Knight.GetComponent<SparepartController>();
                    dataSpare = data[i+4].Split('/');
                    SaveString(curData.Name, dataSpare[0]);
                    SaveString("Data" + curData.Name, dataSpare[1]);
                    SaveString("Skill" + curData.Name, dataSpare[2]);
                    SaveString("SkillData" + curData.Name, dataSpare[3]);

                    curData = tPS.PieceSet.Bishop.GetComponent<SparepartController>();
                    dataSpare = data[i+5].Split('/');
                    SaveString(curData.Name, dataSpare[0]);
                    SaveString("Data" + curData.Name, dataSpare[1]);
                    SaveString("Skill" + curData.Name, dataSpare[2]);
                    SaveString("SkillData" + curData.Name, dataSpare[3]);

                    curData = tPS.PieceSet.Pawn.GetComponent<SparepartController>();
                    dataSpare = data[i+6].Split('/');
                    SaveString(curData.Name, dataSpare[0]);
                    SaveString("Data" + curData.Name, dataSpare[1]);
                    SaveString("Skill" + curData.Name, dataSpare[2]);
                    SaveString("SkillData" + curData.Name, dataSpare[3]);

                    i += 6;
                }
            }
            // The remembered entry stores the avatar index text from data[2] as its avatar.
            UpdateUserAcc(user, pass, data[1], data[2], isReg);

            // Set before the download starts. OnLoadAvatarCompleted clears it when the reply
            // arrives.
            waitLoadImage = true;
            StartCoroutine(DownloadCA(user, OnLoadAvatarCompleted));
        } 
        else
        {
            ResetData();

            UpdateUserAcc(user, pass, data[1], "-2", isReg);

            Debug.Log("Reset data");

            // An empty password with a user other than the device identifier marks an account
            // created through Facebook. Its profile picture is fetched and uploaded before
            // leaving.
            if (pass == string.Empty && user != SystemInfo.deviceUniqueIdentifier)//facebook
            {
                StartCoroutine(LoadImage(user));
                waitLoadImage = true;
            }
        }

        UpdateProcess("Sync completed. Reparing data...");
        // strUser and strPass are only set after the sync, so later AutoSync uploads go under this
        // user.
        SaveUser(user, pass);

        if (!waitLoadImage)
        {
            ChangeScene();
        } 
        else
        {
            StartCoroutine(WaitUploadAvatar());
        }
    }

    IEnumerator WaitUploadAvatar()
    {
        // If no callback ever clears the flag, the scene never changes.
        while (waitLoadImage)
        {
            yield return new WaitForSeconds(0.1f);
        }

        ChangeScene();
    }

    void ChangeScene()
    {
        Fade.Instance.ChangeScene("LobbyScene");
    }

    /// <summary>
    /// Deletes the keys RecevedDataSync writes, except NAME. Raw keys are removed with
    /// PlayerPrefs.DeleteKey and encoded keys through the DeleteKey helper.
    /// </summary>
    void ResetData()
    {
        Debug.Log("Reset data");
        PlayerPrefs.DeleteKey("AVATAR");
        PlayerPrefs.DeleteKey("AVATAR_INDEX");
        PlayerPrefs.DeleteKey("REWARD");

        DeleteKey("COINCOUNT");
        DeleteKey("HINTCOUNT");

        DeleteKey("Win");
        DeleteKey("Lose");
        DeleteKey("Draw");
        DeleteKey("Surrender");

        DeleteKey("Pawn");
        DeleteKey("Bishop");
        DeleteKey("Knight");
        DeleteKey("Rock");
        DeleteKey("Queen");

        if (spc)
        {
            int i = 14;
            foreach (PieceSide tPS in spc.SidePiece)
            {
                SparepartController curData = tPS.PieceSet.King.GetComponent<SparepartController>();

                DeleteKey(curData.Name);
                DeleteKey("Data" + curData.Name);
                DeleteKey("Skill" + curData.Name);
                DeleteKey("SkillData" + curData.Name);

                curData = tPS.PieceSet.Queen.GetComponent<SparepartController>();

                DeleteKey(curData.Name);
                DeleteKey("Data" + curData.Name);
                DeleteKey("Skill" + curData.Name);
                DeleteKey("SkillData" + curData.Name);

                curData = tPS.PieceSet.Rook.GetComponent<SparepartController>();
                
                DeleteKey(curData.Name);
                DeleteKey("Data" + curData.Name);
                DeleteKey("Skill" + curData.Name);
                DeleteKey("SkillData" + curData.Name);

                curData = tPS.PieceSet.Knight.GetComponent<SparepartController>();
                
                DeleteKey(curData.Name);
                DeleteKey("Data" + curData.Name);
                DeleteKey("Skill" + curData.Name);
                DeleteKey("SkillData" + curData.Name);

                curData = tPS.PieceSet.Bishop.GetComponent<SparepartController>();
 
                DeleteKey(curData.Name);
                DeleteKey("Data" + curData.Name);
                DeleteKey("Skill" + curData.Name);
                DeleteKey("SkillData" + curData.Name);

                curData = tPS.PieceSet.Pawn.GetComponent<SparepartController>();

                DeleteKey(curData.Name);
                DeleteKey("Data" + curData.Name);
                DeleteKey("Skill" + curData.Name);
                DeleteKey("SkillData" + curData.Name);

                i += 6;
            }
        }
    }

    void OnLoadAvatarCompleted(string avatar)
    {
        // Stores the server's reply text as the avatar, even when it is empty.
        PlayerPrefs.SetString("AVATAR", avatar);
        PlayerPrefs.Save();

        waitLoadImage = false;
    }

    IEnumerator UploadDataSync(string user)
    {
        print("start sync " + user);
        // Set first so that AutoSync calls made during the upload are queued instead of starting a
        // second upload.
        isSyncing = true;

        WWWForm form = new WWWForm();

        byte[] bytes = Encoding.UTF8.GetBytes(CreateDataSync());

        // The payload is sent as a file field named DataSync, with the user as the file name.
        form.AddBinaryData("DataSync", bytes, user, "text/xml");

        string url = "http://game-server.example/php/UploadData.php";

        WWW www = new WWW(url, form);

        while (!www.isDone)
        {
            yield return new WaitForSeconds(0.1f);
        }

        // Any non-empty reply counts as confirmation. After that, Awake skips the automatic
        // upload, and offline guest logins show the reset warning.
        if (www.text != string.Empty)
        {
            SaveString("FIRST_START", "OK");
        }

        isSyncing = false;

        // Several requests made during one upload collapse into a single follow-up upload.
        if (isWaitingSync)
        {
            AutoSync();
        }
    }

    public void AutoSync()
    {
        print("call auto sync " + isWaitingSync + isSyncing);
        if (!isSyncing)
        {
            StartCoroutine(UploadDataSync(strUser));
            // The pending flag is cleared once the new upload has started.
            isWaitingSync = false;
        } 
        else
        {
            isWaitingSync = true;
        }
    }

    string CreateDataSync()
    {
        string data = string.Empty;

        // Writes -2 when no avatar index is stored. REWARD is read raw and the other values are
        // decoded through ReadString. Every line ends in a newline, including the last one.
        data += PlayerPrefs.GetInt("AVATAR_INDEX", -2) + "\n";
        data += PlayerPrefs.GetString("REWARD") + "\n";

        data += ReadString("COINCOUNT") + "\n";
        data += ReadString("HINTCOUNT") + "\n";

        data += ReadString("Win") + "\n";
        data += ReadString("Lose") + "\n";
        data += ReadString("Draw") + "\n";
        data += ReadString("Surrender") + "\n";

        data += ReadString("Pawn") + "\n";
        data += ReadString("Bishop") + "\n";
        data += ReadString("Knight") + "\n";
        data += ReadString("Rock") + "\n";
        data += ReadString("Queen") + "\n";

        if (spc)
        {
            foreach (PieceSide tPS in spc.SidePiece)
            {
                SparepartController curData = tPS.PieceSet.King.GetComponent<SparepartController>();
                data += ReadString(curData.Name) + "/" + ReadString("Data" + curData.Name) + "/" + ReadString("Skill" + curData.Name) + "/" + ReadString("SkillData" + curData.Name) + "\n";

                curData = tPS.PieceSet.Queen.GetComponent<SparepartController>();
                data += ReadString(curData.Name) + "/" + ReadString("Data" + curData.Name) + "/" + ReadString("Skill" + curData.Name) + "/" + ReadString("SkillData" + curData.Name) + "\n";

                curData = tPS.PieceSet.Rook.GetComponent<SparepartController>();
                data += ReadString(curData.Name) + "/" + ReadString("Data" + curData.Name) + "/" + ReadString("Skill" + curData.Name) + "/" + ReadString("SkillData" + curData.Name) + "\n";

                curData = tPS.PieceSet.Knight.GetComponent<SparepartController>();
                data += ReadString(curData.Name) + "/" + ReadString("Data" + curData.Name) + "/" + ReadString("Skill" + curData.Name) + "/" + ReadString("SkillData" + curData.Name) + "\n";

                curData = tPS.PieceSet.Bishop.GetComponent<SparepartController>();
                data += ReadString(curData.Name) + "/" + ReadString("Data" + curData.Name) + "/" + ReadString("Skill" + curData.Name) + "/" + ReadString("SkillData" + curData.Name) + "\n";

                curData = tPS.PieceSet.Pawn.GetComponent<SparepartController>();
                data += ReadString(curData.Name) + "/" + ReadString("Data" + curData.Name) + "/" + ReadString("Skill" + curData.Name) + "/" + ReadString("SkillData" + curData.Name) + "\n";
            }
        }
        return data;
    }

    public void Register()
    {
        AudioController.Instance.AudioClick();

        print("Register");

        // All five fields must be filled and both passwords must match. The only email check is
        // that it contains '@'.
        if(displayName.text == string.Empty || userID.text == string.Empty || emailID.text == string.Empty ||
            passID01.text == string.Empty || passID02.text == string.Empty)
        {
            UpdateError("<color=red>*Please fill all data field!</color>");
        }
        else if (passID01.text != passID02.text)
        {
            UpdateError("<color=red>*Passwords aren't the same!</color>");
        }
        else if(!emailID.text.Contains("@"))
        {
            UpdateError("<color=red>*Invalid email!</color>");
        }
        else
        {
            StartCoroutine(ConnectRegister(displayName.text, userID.text, passID01.text, emailID.text));
        }
    }

    IEnumerator ConnectRegister(string name, string user, string pass, string email)
    {
        // Unlike ConnectLogin, this triggers the loading animator without checking that it is
        // active.
        loading.SetTrigger("Open");

        UpdateError(string.Empty);

        WWWForm form = new WWWForm();

        form.AddField("IDDevice", SystemInfo.deviceUniqueIdentifier);
        form.AddField("Name", name);
        form.AddField("User", user);
        form.AddField("Pass", pass);
        form.AddField("Email", email);

        string url = "https://game-server.example/php/Register.php";

        WWW www = new WWW(url, form);

        while (!www.isDone)
        {
            yield return new WaitForSeconds(0.1f);
        }

        // The first reply line is either "user" or "user=value". Only the part before '=' is
        // compared. An '=' sets isReg, which moves guest data to the new account. For example,
        // "bob=1" gives ["bob","1"] and isReg true.
        string[] data = www.text.Split('\n');
        string[] re = data[0].Split('=');

        if (re[0] == user)
        {
            UpdateError("Completed");

            // Rewrites the first line to the bare user name, matching the layout RecevedDataSync
            // expects.
            data[0] = re[0];

            RecevedDataSync(data, user, pass, re.Length >= 2);
        }
        else if (www.text == string.Empty)
        {
            UpdateError("<color=red>No connection!</color>\nPlease check and retry again!");
        }
        else
        {
            UpdateError("The user name already exists! Retry again!");
        }

        // Runs after every outcome, so the loading animator closes even on failure.
        UpdateProcess("Completed");
        loading.SetTrigger("Close");
    }

    public void CallRegister()
    {
        print("Call register");
        UpdateError("All Guest account data <color=yellow>(if any)</color>\nwill be transferred to the new account.");

        registerObj.SetActive(true);
        loginObj.SetActive(false);

        AudioController.Instance.AudioClick();
    }

    public void CallLogin()
    {
        print("Call login");
        UpdateError(string.Empty);

        registerObj.SetActive(false);
        loginObj.SetActive(true);

        AudioController.Instance.AudioClick();
    }

    public void PlayAsGuest()
    {
        print("Play as Guest");

        AudioController.Instance.AudioClick();

        // The device identifier acts as the user name with an empty password, and NoPass is true.
        StartCoroutine(ConnectLogin(SystemInfo.deviceUniqueIdentifier, string.Empty, true));
    }

    public void Quit()
    {
        AudioController.Instance.AudioClick();

        Application.Quit();
    }

    public void OpenLink(string link)
    {
        // An empty link is ignored and plays no click.
        if(link != string.Empty)
        {
            Application.OpenURL(link);

            AudioController.Instance.AudioClick();
        }
    }

    void SaveUser(string user, string pass, bool saveDisk = true)
    {
        strUser = user;
        strPass = pass;
    }

    public static void SaveString(string key, string value)
    {
        // Both key and value are stored as Base64 of their UTF-8 bytes and saved at once. For
        // example, key "Win" is stored as "V2lu".
        PlayerPrefs.SetString(StringToBase64(key), StringToBase64(value));
        PlayerPrefs.Save();
    }

    void DeleteKey(string key)
    {
        // Only removes keys written through SaveString. Raw keys need PlayerPrefs.DeleteKey.
        PlayerPrefs.DeleteKey(StringToBase64(key));
    }

    static string StringToBase64(string str)
    {
        var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(str);
        return System.Convert.ToBase64String(plainTextBytes);
    }

    static string Base64ToString(string str)
    {
        // FromBase64String throws FormatException on text that is not Base64. An empty string
        // decodes to an empty string.
        var base64EncodedBytes = System.Convert.FromBase64String(str);
        return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
    }

    public static string ReadString(string key)
    {
        // A missing key gives an empty string from GetString, which decodes to an empty string.
        return Base64ToString(PlayerPrefs.GetString(StringToBase64(key)));
    }

    public static string EncodingTexture(Texture inputText)
    {
        // The input must be a Texture2D that can be encoded. It is stored as Base64 JPG bytes.
        byte[] bytes = ((Texture2D)inputText).EncodeToJPG();
        return Convert.ToBase64String(bytes);
    }

    public static Texture DecodingTexture(string base64)
    {
        byte[] bytes = Convert.FromBase64String(base64);
        // The 256x256 size is only a placeholder, because LoadImage resizes the texture to the
        // decoded image.
        Texture2D output = new Texture2D(256,256);
        output.wrapMode = TextureWrapMode.Clamp;
        output.LoadImage(bytes);

        return output;
    }

    public static Sprite SpriteFromTexture(Texture text, float scale=1f)
    {
        if(scale != 1f)
        {
            text = Resize(text, scale);
        }

        // Uses the largest square from the bottom-left corner with a centered pivot. For example,
        // a 512x768 texture gives a 512x512 sprite.
        int size = Math.Min(text.width, text.height);

        return Sprite.Create((Texture2D)text, new Rect(0, 0, size, size), new Vector2(0.5f, 0.5f));
    }

    public static Sprite SpriteFromString(string base64, float scale = 1f)
    {
        return SpriteFromTexture(DecodingTexture(base64), scale);
    }

    public static Texture Resize(Texture source, float scale)
    {
        // Target sizes are truncated, e.g. 301 * 0.5 gives 150. The source's filter mode is
        // changed to Point.
        int width = (int)(source.width * scale);
        int height = (int)(source.height * scale);

        source.filterMode = FilterMode.Point;
        // Blits into a temporary render texture, reads it back through the active target, then
        // resets the active target and releases the temporary texture.
        RenderTexture rt = RenderTexture.GetTemporary(width, height);
        rt.filterMode = FilterMode.Point;
        RenderTexture.active = rt;

        Graphics.Blit(source, rt);

        Texture2D result = new Texture2D(width, height);
        result.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        result.Apply();

        RenderTexture.active = null;
        RenderTexture.ReleaseTemporary(rt);

        return result;
    }

    public IEnumerator DownloadCA(string id, Action<string> callBack)
    {
        WWWForm form = new WWWForm();

        // The id goes in the IDDevice field. The callback gets the reply text even when it is
        // empty.
        form.AddField("IDDevice", id);

        string url = "http://game-server.example/php/LoadAvatar.php";
        WWW www = new WWW(url, form);

        while (!www.isDone)
        {
            yield return new WaitForSeconds(0.1f);
        }

        if (callBack != null)
            callBack(www.text);
    }

    IEnumerator LoadImage(string path)
    {
        // The coroutine ends right away and the work happens in the Graph callback. Here path is
        // the Facebook id used as the user name.
        FB.API("https://graph.facebook.com/" + path + "/picture?type=square", HttpMethod.GET, delegate (IGraphResult result)
        {
            // Clearing the flag on failure lets WaitUploadAvatar continue to the lobby without an
            // avatar.
            if (result.Texture == null)
            {
                DebugController.Instance.Print("Failed to load texture url:" + path);
                waitLoadImage = false;
                return;
            }

            Texture2D texture = result.Texture;
            texture = Resize(texture);

            string base64 = EncodingTexture(texture);

            PlayerPrefs.SetString("AVATAR", base64);
            PlayerPrefs.Save();

            // OnUploadComplete clears waitLoadImage once Connector reports the upload result.
            Connector.Instance.UploadCustomAvatar(base64, OnUploadComplete);
        });
        yield break;
    }

    void OnUploadComplete(bool uploaded)
    {
        // Sets AVATAR_INDEX to -1 whatever the result, and stores the outcome as "True" or "False"
        // in LOADED_AVATAR.
        PlayerPrefs.SetInt("AVATAR_INDEX", -1);
        PlayerPrefs.SetString("LOADED_AVATAR", uploaded.ToString());
        PlayerPrefs.Save();

        waitLoadImage = false;
    }

    static Texture2D Resize(Texture2D source)
    {
        // Scales the shorter side to 512 and the longer side in proportion using integer division.
        // For example, 1024x768 becomes 682x512 and 200x400 becomes 512x1024.
        int width = 512;
        int height = 512;

        if(source.width > source.height)
        {
            width = height * source.width / source.height;
        }
        else
        {
            height = width * source.height / source.width;
        }
        source.filterMode = FilterMode.Point;
        RenderTexture rt = RenderTexture.GetTemporary(width, height);
        rt.filterMode = FilterMode.Point;
        RenderTexture.active = rt;

        Graphics.Blit(source, rt);

        Texture2D result = new Texture2D(width, height);
        result.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        result.Apply();

        RenderTexture.active = null;
        RenderTexture.ReleaseTemporary(rt);

        return result;
    }
}

/// <summary>
/// One remembered account. The fields are joined with ';' when saved, so a value containing ';'
/// changes the part count and ReadUserAcc skips that entry.
/// </summary>
[System.Serializable]
public class UserAcc
{
    public string User;
    public string Pass;
    public string Name;
    public string Avatar;
}
