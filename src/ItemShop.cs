/*
 * Shows one shop entry, either a sparepart at spc.pieceSparepart[i].SparepartItem[j] or a skill at
 * spc.pieceSkill[j], with its price or owned/using state and the matching buttons. Try, Buy and
 * Use call into the SparepartController, redraw the row with isReupdate true and then ask
 * SelectPlayerController to refresh. UpdateData schedules ReUpdate two seconds later, and ReUpdate
 * calls UpdateData again, so the row keeps re-reading state while it exists. The first call also
 * instantiates a 3D preview of the part; later calls skip that step.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemShop : MonoBehaviour
{
	public Image background;
	public Text name;
	public Text price;
	public Image Sale;
	public Image Skill;
	public Image BGItem;
	public Transform parent;
	/// <summary>
	/// ReUpdate and the button handlers read these i and j fields. UpdateData does not assign them,
	/// so whoever creates the row must set them; p is only forwarded to EquippedBuy.
	/// </summary>
	[HideInInspector]
	public int i;
	[HideInInspector]
	public int j;
	[HideInInspector]
	public int p;
	[HideInInspector]
	public bool owned;
	[HideInInspector]
	public bool inUse;
	private SparepartController spc;
	public Button butBuy;
	public Button butScrap;
	public Button butUse;
	public Button butTry;
	private bool isSkill;

	public void UpdateData(SparepartController spc, int i, int j, bool isSkill = false, bool isReupdate = false)
	{
		this.spc = spc;
		this.isSkill = isSkill;
		Color color = RankingController.Instance.odd;
		// The colour alternates by j: even rows take the even colour and odd rows the odd colour.
		if (j % 2 == 0)
		{
			color = RankingController.Instance.even;
		}
		background.color = color;
		Skill.gameObject.SetActive(isSkill);
		// The preview container sits two levels above parent and is hidden for skills, which show
		// the Skill image instead.
		parent.parent.gameObject.SetActive(!isSkill);
		BGItem.sprite = SelectPlayerController.Instance.SidePiece[SelectPlayerController.Instance.sideSelected].BGItem;
		if (!isSkill)
		{
			SparepartItem sparepartItem = spc.pieceSparepart[i].SparepartItem[j];
			if (sparepartItem != null)
			{
				name.text = sparepartItem.Name;
				if (sparepartItem.Sale)
				{
					Sale.sprite = sparepartItem.Sale;
				}
				Sale.gameObject.SetActive(sparepartItem.Sale);
				if (sparepartItem.Owned)
				{
					price.text = Translator.Text("STORE_OWNED");
					price.color = Color.green;
				}
				else
				{
					price.text = sparepartItem.Price.ToString();
					price.fontStyle = FontStyle.Normal;
					price.color = Color.yellow;
				}
				// Using overrides Owned, so an owned item that is equipped shows the using text in
				// green.
				if (sparepartItem.Using)
				{
					price.text = Translator.Text("STORE_USING");
					price.color = Color.green;
				}
				owned = sparepartItem.Owned;
				inUse = sparepartItem.Using;
				// Only the first call builds a preview, so the periodic refreshes don't stack
				// duplicate copies under parent.
				if (!isReupdate)
				{
					GameObject preview = Object.Instantiate(sparepartItem.Transform.gameObject);
					preview.transform.SetParent(parent, false);
					ItemSparepart itemSparepart = preview.GetComponent<ItemSparepart>();
					if (itemSparepart)
					{
						itemSparepart.UpdateConfig(false, null);
					}
				}
				CheckButton();
			}
		}
		else
		{
			SparepartSkill sparepartSkill = spc.pieceSkill[j];
			if (sparepartSkill != null)
			{
				name.text = sparepartSkill.Name;
				if (sparepartSkill.Sale)
				{
					Sale.sprite = sparepartSkill.Sale;
				}
				Sale.gameObject.SetActive(sparepartSkill.Sale);
				if (sparepartSkill.Owned)
				{
					price.text = Translator.Text("STORE_OWNED");
					price.fontStyle = FontStyle.Italic;
					price.color = Color.green;
				}
				else
				{
					price.text = sparepartSkill.Price.ToString();
					price.fontStyle = FontStyle.Normal;
					price.color = Color.yellow;
				}
				if (sparepartSkill.Using)
				{
					price.text = Translator.Text("STORE_USING");
					price.color = Color.green;
				}
				if (sparepartSkill.Sprite)
				{
					Skill.sprite = sparepartSkill.Sprite;
				}
				else if (sparepartSkill.pathGif != string.Empty && Skill.transform.GetComponent<GifImage>() == null)
				{
					Skill.gameObject.AddComponent<GifImage>();
					GifImage gif = Skill.GetComponent<GifImage>();
					gif.gifPath = sparepartSkill.pathGif;
					gif.Gif();
				}
				owned = sparepartSkill.Owned;
				inUse = sparepartSkill.Using;
				CheckButton();
			}
		}
		// Each call schedules the next refresh, including the calls made by ReUpdate and by the
		// button handlers.
		Invoke("ReUpdate", 2f);
	}

	public void ReUpdate()
	{
		UpdateData(spc, i, j, isSkill, true);
	}

	private void CheckButton()
	{
		// With an owned part that isn't in use, Try and Use show and Buy hides; with an equipped
		// part, only Buy can show, and only while it is unowned.
		butTry.gameObject.SetActive(!isSkill && !inUse);
		butBuy.gameObject.SetActive(!owned);
		butUse.gameObject.SetActive(owned && !inUse);
	}

	public void OnClick()
	{
		MenuController.Instance.EquippedBuy(i, j, owned, p);
	}

	public void Try()
	{
		if (spc)
		{
			if (!isSkill)
			{
				spc.TrySparepart(i, j);
			}
			// Skills have no try step, but the row is still redrawn.
			UpdateData(spc, i, j, isSkill, true);
			SelectPlayerController.Instance.ReUpdate();
		}
	}

	public void Buy()
	{
		if ((bool)spc)
		{
			if (!isSkill)
			{
				if (spc.CheckPrice(i, j))
				{
					spc.BuySparepart(i, j);
					UpdateData(spc, i, j, isSkill, true);
				}
				else
				{
					// This message stays until the next refresh rewrites the price label, at most
					// about two seconds later.
					price.text = Translator.Text("STORE_NOT_ENOUGH");
					price.color = Color.red;
				}
			}
			else if (spc.CheckSkillPrice(j))
			{
				spc.BuySkill(j);
				UpdateData(spc, i, j, isSkill, true);
			}
			else
			{
				price.text = Translator.Text("STORE_NOT_ENOUGH");
				price.color = Color.red;
			}
			SelectPlayerController.Instance.ReUpdate();
		}
	}

	public void Use()
	{
		if (spc)
		{
			if (!isSkill)
			{
				spc.UseSparepart(i, j);
			}
			else
			{
				spc.UseSkill(j);
			}
			UpdateData(spc, i, j, isSkill, true);
			SelectPlayerController.Instance.ReUpdate();
		}
	}
}
