/*
 * Lists joinable rooms in a scroll list of pooled rows cloned from a template, and supplies room
 * names read from the NameRoom text asset. RequestRoomList reads the room array held by
 * PhotonManager and keeps the rooms whose custom property "s" equals "s". It labels each kept room
 * with a colored, translated level taken from property "e" and hides any pooled rows it did not
 * fill. Instance is set in Start, so it is unset until this component has started.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoomViewerController : MonoBehaviour
{
    public bool alowRequest = false;

    public static RoomViewerController Instance;

    public Transform itemRoom;

    /// <summary>
    /// Pool of row components that only grows; unused rows are deactivated rather than destroyed.
    /// </summary>
    private List<ItemRoom> lstRoom;

    public List<string> roomName;

    private void Start()
    {
        Instance = this;

        lstRoom = new List<ItemRoom>();

        ReadNameRoom();
    }

    void ReadNameRoom()
    {
        roomName = new List<string>();

        TextAsset txt = Resources.Load("NameRoom") as TextAsset;

        string[] lstString = txt.text.Split('\r', '\n');

        foreach (string item in lstString)
        {
            // A "\r\n" line end leaves an empty string between the two, skipped here.
            if (item != string.Empty)
                roomName.Add(item);
        }
    }

    public string RandomName(int index)
    {
        string room = string.Empty;

        // An index inside the name list gives a fixed name, and any other index draws one at
        // random. With 10 names, index 3 returns the fourth name and index 12 a random one.
        if (roomName.Count <= index)
        {
            room = roomName[Random.Range(0, roomName.Count)];
        }
        else
        {
            room = roomName[index];
        }

        return room;
    }

    public void RequestRoomList()
    {
        print(PhotonManager.Instance.roomInfo.Length);

        RoomInfo[] roomsInfo = PhotonManager.Instance.roomInfo;
        int index = 0;

        // With no rooms at all, every pooled row is hidden.
        if (roomsInfo.Length > 0)
        {
            foreach (RoomInfo room in roomsInfo)
            {
                if (room.CustomProperties["s"] != null)
                {
                    print(room.CustomProperties["s"].ToString());
                    if (room.CustomProperties["s"].ToString() == "s")
                    {
                        // A new row is cloned only when the pool has no row for this position yet.
                        if(index > lstRoom.Count -1)
                        {
                            GameObject room_Item = Instantiate(itemRoom.gameObject, itemRoom.parent, false);
                            lstRoom.Add(room_Item.GetComponent<ItemRoom>());
                        }

                        lstRoom[index].gameObject.SetActive(true);

                        string level = string.Empty;

                        // Each level is wrapped in rich-text color tags: white, yellow or red for
                        // beginner, experienced or professional.
                        switch (room.CustomProperties["e"].ToString())
                        {
                            case Constant.Beginner:
                                level = "<color=white>" + Translator.Text("SETT_LR_L_BEGINNER") + "</color>";
                                break;
                            case Constant.Experien:
                                level = "<color=yellow>" + Translator.Text("SETT_LR_L_EXPERIEN") + "</color>";
                                break;
                            case Constant.Professional:
                                level = "<color=red>" + Translator.Text("SETT_LR_L_PROFESSI") + "</color>";
                                break;

                            default:
                                break;
                        }

                        // A value of "e" that matches no case falls back to a white beginner label
                        // read under a separate translation key.
                        if (level == string.Empty)
                        {
                            level = "<color=white>" + Translator.Text("SETT_AI_L_BEGINNER") + "</color>";
                        }

                        // index counts only listed rooms, so buttons stay packed with no gaps for
                        // skipped rooms; a row reads its room by the room's place in roomsInfo.
                        lstRoom[index].UpdateData(System.Array.IndexOf(roomsInfo, room), level);

                        index++;
                    }
                }
            }
        }
        else
        {
            foreach (ItemRoom item in lstRoom)
            {
                item.gameObject.SetActive(false);
            }
        }
        // Rows left from a longer list are hidden.
        for (int i = index; i < lstRoom.Count; i++)
            lstRoom[i].gameObject.SetActive(false);


    }
}
