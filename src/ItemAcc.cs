using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of an earlier account on the login screen (LoginController.userAcc[index]): its name and
/// user; choosing it logs in with it, without password for a guest or Facebook account.
/// </summary>
public class ItemAcc : MonoBehaviour
{
    [HideInInspector]
    public int index;
    public Text nameAcc;
    public Text userAcc;

    public void UpdateData(int index)
    {
        this.index = index;
        UserAcc acc = LoginController.Instance.userAcc[index];
        nameAcc.text = acc.Name == string.Empty ? "Guest" : acc.Name;
        userAcc.text = acc.User;
    }

    public void Choose()
    {
        UserAcc acc = LoginController.Instance.userAcc[index];
        AudioController.Instance.AudioClick();
        LoginController.Instance.StartCoroutine(LoginController.Instance.ConnectLogin(acc.User, acc.Pass, acc.Pass == string.Empty));
    }
}
