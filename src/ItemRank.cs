/*
 * Fills one row of a leaderboard from RankingController's listRanking entry at a given index. The
 * row shows a one-based position, the stats, a background colour that alternates by index, a badge
 * for top places and a country flag. The avatar comes either from SelectPlayerController's
 * built-in sprites or, for avatar index -1, from a base64 string that Connector returns by ID
 * through OnDownloadComplete.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemRank : MonoBehaviour
{
	public Text index;
	public Text name;
	public Text win;
	public Text lose;
	public Text draw;
	public Text surrender;
	public Text exp;
	public Image avatar;
	public Image rank;
	public Image flag;

	public void UpdateData(int index)
	{
		// Only the first spriteTop.Count rows get a badge; with three sprites, rows 0–2 show one
		// and later rows hide the image.
		if (index < RankingController.Instance.spriteTop.Count)
		{
			rank.sprite = RankingController.Instance.spriteTop[index];
			rank.gameObject.SetActive(true);
		}
		else
		{
			rank.gameObject.SetActive(false);
		}
		Ranking ranking = RankingController.Instance.listRanking[index];
		// Index 0 displays as "1".
		this.index.text = (index + 1).ToString();
		if (index % 2 == 0)
		{
			GetComponent<Image>().color = RankingController.Instance.odd;
		}
		else
		{
			GetComponent<Image>().color = RankingController.Instance.even;
		}
		name.text = ranking.Name;
		win.text = ranking.Win.ToString();
		lose.text = ranking.Lose.ToString();
		draw.text = ranking.Draw.ToString();
		exp.text = ranking.Exp.ToString();
		surrender.text = ranking.Surrender.ToString();
		// The flag is hidden for an empty code and also when GetFlag finds no sprite for the code.
		if (ranking.Code == string.Empty)
		{
			flag.gameObject.SetActive(false);
		}
		else
		{
			flag.gameObject.SetActive(true);
			Sprite flagSprite = RankingController.Instance.GetFlag(ranking.Code);
			if (flagSprite)
			{
				flag.sprite = flagSprite;
			}
			else
			{
				flag.gameObject.SetActive(false);
			}
		}
		LoadImage(ranking.ID, ranking.IndexAvatar);
	}

	private void LoadImage(string id, int index)
	{
		// Indices inside the built-in list pick that sprite, -1 requests a download by ID, and any
		// other value leaves the current sprite as it is.
		if (index >= 0 && index < SelectPlayerController.Instance.playerAvata.Count)
		{
			avatar.sprite = SelectPlayerController.Instance.playerAvata[index].sprite;
		}
		else if (index == -1)
		{
			Connector.Instance.DownloadCustomAvatar(id, OnDownloadComplete);
		}
	}

	private void OnDownloadComplete(string base64)
	{
		// The callback checks the Image and the decoded sprite with Unity's bool conversion and
		// keeps the old avatar if either fails.
		if (avatar)
		{
			Sprite sprite = MenuController.SpriteFromString(base64, 0.25f);
			if (sprite)
			{
				avatar.sprite = sprite;
			}
		}
	}
}
