/*
 * Builds one page of the side picker for the side at a given index. It sizes the page to its
 * viewport, shows the side's name and background, and lays out a 3D preview of a full side: eight
 * pawns on one row and the back rank on the next. Clicking the page makes that side the selected
 * one and then refreshes the equipped pieces and the shop.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemSide : MonoBehaviour
{
	public Text Name;
	public Text Title;
	public Image BGTeam;
	public Vector3 localScl;
	public Vector3 localRot;
	public Vector3 startPos = Vector3.zero;
	public Vector3 offsetPos = Vector3.zero;
	public Transform parent3D;
	private int index;

	private void Start()
	{
		ResetPoint();
	}

	public void ResetPoint()
	{
		// The parent's x anchor is reset to 0 with y kept, and the page takes the grandparent's
		// full size, so each page fills the visible area.
		LayoutElement layout = GetComponent<LayoutElement>();
		RectTransform area = transform.parent.parent.GetComponent<RectTransform>();
		transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, transform.parent.GetComponent<RectTransform>().anchoredPosition.y);
		layout.preferredHeight = area.rect.height;
		layout.preferredWidth = area.rect.width;
	}

	public void UpdateData(int index)
	{
		this.index = index;
		Name.text = SelectPlayerController.Instance.SidePiece[index].Name;
		BGTeam.sprite = SelectPlayerController.Instance.SidePiece[index].BGTeam;
		// Side 0 gets the equip title; every other side gets the custom-style title.
		if (index == 0)
		{
			Title.text = "Equip your army";
		}
		else
		{
			Title.text = "Create your own style";
		}
		// Each column 0–7 gets a pawn in row 0 and a back-rank piece in row 1, ordered rook,
		// knight, bishop, queen, king, bishop, knight, rook.
		for (int i = 0; i < 8; i++)
		{
			CreatePiece(SelectPlayerController.Instance.SidePiece[index].PieceSet.Pawn, i, 0);
			switch (i)
			{
			case 0:
			case 7:
				CreatePiece(SelectPlayerController.Instance.SidePiece[index].PieceSet.Rook, i, 1);
				break;
			case 1:
			case 6:
				CreatePiece(SelectPlayerController.Instance.SidePiece[index].PieceSet.Knight, i, 1);
				break;
			case 2:
			case 5:
				CreatePiece(SelectPlayerController.Instance.SidePiece[index].PieceSet.Bishop, i, 1);
				break;
			case 3:
				CreatePiece(SelectPlayerController.Instance.SidePiece[index].PieceSet.Queen, i, 1);
				break;
			case 4:
				CreatePiece(SelectPlayerController.Instance.SidePiece[index].PieceSet.King, i, 1);
				break;
			}
		}
	}

	private void CreatePiece(Transform tran, int x, int y)
	{
		GameObject piece = Object.Instantiate(tran.gameObject);
		// For x=3 and y=1, the piece goes to startPos.x + 3·offsetPos.x and startPos.z +
		// offsetPos.z, with y fixed at startPos.y.
		piece.transform.position = new Vector3(startPos.x + offsetPos.x * x, startPos.y, startPos.z + offsetPos.z * y);
		piece.transform.localScale = localScl;
		piece.transform.localRotation = Quaternion.Euler(localRot);
		piece.GetComponent<SparepartController>().ReadSparepart();
		// With worldPositionStays false, the values set above become the position relative to
		// parent3D.
		piece.transform.SetParent(parent3D, false);
	}

	public void OnClick()
	{
		// sideSelected is set before the menu calls so they see the new side; ItemShop rows, for
		// one, take their BGItem from it.
		SelectPlayerController.Instance.sideSelected = index;
		MenuController.Instance.EquippedPiece();
		SelectPlayerController.Instance.UpdateShopData(5);
	}
}
