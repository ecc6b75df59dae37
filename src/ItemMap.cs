using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A map row: the map's picture and name; choosing it makes it the map of the next match.
/// </summary>
public class ItemMap : MonoBehaviour
{
    public Image picture;
    public Text title;
    [HideInInspector]
    public int index;

    public void UpdateData(int index)
    {
        this.index = index;
        Map map = SelectPlayerController.Instance.playerMap[index];
        picture.sprite = map.sprite;
        title.text = map.name;
    }

    public void OnClick()
    {
        SelectPlayerController.Instance.mapSelected = index;
        AudioController.Instance.AudioClick();
    }
}
