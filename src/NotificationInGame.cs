/*
 * Scrolls a horizontal ticker of text messages taken from contentMes. UpdateData clones the
 * itemMes template once per message and lines the clones up in a row that starts at the
 * container's right edge. Update then moves every clone left at speed units per second. When the
 * head item has moved its own width past x = 0, it is either recycled to the tail or the whole
 * ticker is hidden. Update does nothing until UpdateData has run, so contentMes must be filled
 * first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class NotificationInGame : MonoBehaviour {
	public float space = 50f;
	public float speed = 10f;
	[HideInInspector]
	public List<string> contentMes;
	private List<float> listLenght;
	private List<RectTransform> listRect;
	public bool allowLoop = false;
	public GameObject itemMes;
	private bool mesRun = false;
	public static NotificationInGame Instance;
	void Awake () {
		Instance = this;
	}
	void Start () {
		// The Connector request is made only once a REWARD key has been saved.
		if (!PlayerPrefs.HasKey("REWARD"))
			return;
		
		Connector.Instance.GetNotification ();
	}
	
	public void UpdateData () {
		listRect = new List<RectTransform> ();
		listLenght = new List<float> ();
		// Each item starts space units after the previous item ends; for example, with a container
		// width of 600, space 50 and a first item 200 wide, the items sit at x 600 and 850.
		for (int i = 0; i < contentMes.Count; i++) {
			GameObject item = Instantiate (itemMes.gameObject);
			item.transform.SetParent(transform, false);
			Text itemText = item.GetComponent<Text>();
			itemText.text = contentMes[i];
			item.GetComponent<RectTransform>().sizeDelta = new Vector2 (itemText.preferredWidth, 30);
			item.SetActive(true);
			listRect.Add (item.GetComponent<RectTransform>());
			listLenght.Add (itemText.preferredWidth);
			if (i == 0) {
				listRect[i].anchoredPosition = new Vector2 (transform.GetComponent<RectTransform> ().rect.width, listRect[i].anchoredPosition.y);
			} else {
				listRect[i].anchoredPosition = new Vector2 (listRect[i-1].anchoredPosition.x + listLenght[i-1] + space, listRect[i].anchoredPosition.y);
			}
		}
		// The template is hidden only after the clones have been made, and each clone was
		// activated explicitly.
		itemMes.SetActive (false);
		mesRun = true;
	}

	void Update () {
		if(!mesRun)
			return;
		for (int i = 0; i < listRect.Count; i++) {			
			listRect[i].anchoredPosition = new Vector2 (listRect[i].anchoredPosition.x - speed * Time.deltaTime, listRect[i].anchoredPosition.y);
			if (listRect[0].anchoredPosition.x <= -listLenght[0]) {
				if (allowLoop) {
					// The recycled item goes after the last item plus space but never left of the
					// container width, so it re-enters from the right; for example, last at 300
					// and width 200 gives 550, which is raised to 600 in a 600-wide container.
					float firstPos = listRect[listRect.Count-1].anchoredPosition.x + listLenght[listLenght.Count-1] + space;
					if(firstPos < transform.GetComponent<RectTransform>().rect.width){
						firstPos = transform.GetComponent<RectTransform> ().rect.width;
					}
					listRect [0].anchoredPosition = new Vector2 (firstPos, listRect [0].anchoredPosition.y);
					// Both lists rotate together so that listLenght[i] stays the width of
					// listRect[i]; the return ends this frame's pass early.
					RectTransform tempRect = listRect[0];
					listRect.RemoveAt(0);
					listRect.Add(tempRect);
					float tempLenght = listLenght[0];
					listLenght.RemoveAt(0);
					listLenght.Add(tempLenght);
					return;
				} else {
					// Without looping, the whole ticker is hidden as soon as the head item leaves.
					gameObject.SetActive(false);
					mesRun = false;
				}
			}
		}
	}
}
