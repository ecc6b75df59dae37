/*
 * Fills one row of a room browser from PhotonManager's roomInfo array and, on click, joins that
 * room as a viewer. UpdateData must run first, because it stores the room name that OnClick passes
 * to JoinRoom.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemRoom : MonoBehaviour
{
	public Text Name;
	public Text State;
	private string roomName = string.Empty;

	public void UpdateData(int index, string label)
	{
		// Rows past the current room count are hidden instead of filled.
		if (index >= PhotonManager.Instance.roomInfo.Length)
		{
			gameObject.SetActive(false);
			return;
		}
		label = "Playing";
		// The room's "e" property picks the mode label: "b" and "p" map to named modes, and any
		// other value maps to "Beginner".
		switch (PhotonManager.Instance.roomInfo[index].CustomProperties["e"].ToString())
		{
		case "b":
			label = "Unlimit time";
			break;
		case "p":
			label = "Blitz";
			break;
		default:
			label = "Beginner";
			break;
		}
		if (index % 2 == 0)
		{
			GetComponent<Image>().color = RankingController.Instance.odd;
		}
		else
		{
			GetComponent<Image>().color = RankingController.Instance.even;
		}
		// Rooms with fewer than four players stay clickable; fuller rooms are tinted red and their
		// button is disabled.
		if (PhotonManager.Instance.roomInfo[index].PlayerCount < 4)
		{
			roomName = PhotonManager.Instance.roomInfo[index].Name;
			Name.text = RoomViewerController.Instance.RandomName(index);
			transform.GetComponent<Button>().interactable = true;
			// The shown count is clamped to at least 2, so a room with one player reads "2/"
			// followed by MaxPlayers.
			State.text = label + " " + Mathf.Clamp(PhotonManager.Instance.roomInfo[index].PlayerCount, 2, 5) + "/" + PhotonManager.Instance.roomInfo[index].MaxPlayers;
		}
		else
		{
			roomName = "<color=red>" + PhotonManager.Instance.roomInfo[index].Name + "</color>";
			Name.text = "<color=red>" + RoomViewerController.Instance.RandomName(index) + "</color>";
			transform.GetComponent<Button>().interactable = false;
			State.text = label + " <color=red>FULL</color>";
		}
	}

	public void OnClick()
	{
		MenuController.Instance.typeGame = TypePlay.Viewer;
		PhotonManager.Instance.JoinRoom(roomName);
	}
}
