using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An avatar row: the avatar's picture and type; choosing it makes it the player's avatar.
/// </summary>
public class ItemAvata : MonoBehaviour
{
    public Image avatar;
    public Text type;
    [HideInInspector]
    public int index;

    public void UpdateData(int index)
    {
        this.index = index;
        Avata avata = SelectPlayerController.Instance.playerAvata[index];
        avatar.sprite = avata.sprite;
        type.text = avata.avataType.ToString();
    }

    /// <summary>
    /// Saved as AVATAR_INDEX (also in the remembered account) and shown on the player's card.
    /// </summary>
    public void OnClick()
    {
        SelectPlayerController.Instance.avataSelected = index;
        PlayerPrefs.SetInt("AVATAR_INDEX", index);
        PlayerPrefs.Save();
        LoginController.Instance.UpdateUserAvatar(index.ToString());
        MenuController.Instance.playerUI.CreateData();
        AudioController.Instance.AudioClick();
    }
}
