/*
 * Fills a player card (avatar, country flag, name) from the local menu selections or from passed
 * values, and switches to a custom avatar decoded from a stored string when the avatar index is
 * -1. isSever picks which stored string is read, and only a card with isSever false shows a
 * loading indicator while its string is still empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerUI : MonoBehaviour {
	public bool isSever;
    public Image Avatar;
    public Image Flag;
	public Text Name;
	public Transform loadingSprite;

	public void CreateData ()
	{
		UpdateData(SelectPlayerController.Instance.nameUser, SelectPlayerController.Instance.avataSelected.ToString (), SelectPlayerController.Instance.colorSelected, MenuController.Instance.country);
	}

	public void UpdateAvatar()
	{
		// A sprite is assigned only when decoding returns one, so a failed decode keeps the
		// previous avatar.
		if (isSever) {
			Sprite avataSever = MenuController.SpriteFromString (SelectPlayerController.Instance.strSeverAvatar, 0.5f);

			if (avataSever) {
				Avatar.sprite = avataSever;
			}
		} else {
			if (SelectPlayerController.Instance.strClientAvatar != string.Empty) {

				loadingSprite.gameObject.SetActive (false);
				
				Sprite avata = MenuController.SpriteFromString (SelectPlayerController.Instance.strClientAvatar, 0.5f);

				if (avata) {
					Avatar.sprite = avata;
				}
			} else {
				
				loadingSprite.gameObject.SetActive (true);
			}
		}
	}

    public void UpdateData(string Name, string indexImage, int indexColor, string flag)
    {
        // A numeric index picks a preset, -1 means a custom avatar, and text that does not parse
        // leaves the avatar unchanged. Any index outside the preset list, such as the saved
        // default -2, shows the last preset: with 10 presets, 12 and -2 both give preset 9.
        int indexAvatar = -1;
        if (int.TryParse(indexImage, out indexAvatar))
        {
            if (indexAvatar != -1)
            {

				if (isSever == false)
				{
					loadingSprite.gameObject.SetActive(false);
				}

				if (indexAvatar >= 0 && indexAvatar < SelectPlayerController.Instance.playerAvata.Count)
					Avatar.sprite = SelectPlayerController.Instance.playerAvata[indexAvatar].sprite;
				else
					Avatar.sprite = SelectPlayerController.Instance.playerAvata[SelectPlayerController.Instance.playerAvata.Count - 1].sprite;
            }
            else
            {
                UpdateAvatar ();
            }
        }

        Sprite flagSprite = RankingController.Instance.GetFlag(flag);

        // The flag shows only when a code was given and a sprite was found for it.
        if (flag != string.Empty && flagSprite)
        {
            Flag.gameObject.SetActive(true);
            Flag.sprite = flagSprite;
        }
        else
        {
            Flag.gameObject.SetActive(false);
        }

        if (Name == string.Empty)
            Name = "Guest";

        this.Name.text = Name.ToUpper();

    }
}
