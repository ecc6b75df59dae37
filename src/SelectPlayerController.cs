/*
 * Holds the player's menu choices (name, avatar, side, piece, color, map) and builds the selection
 * lists for avatars, sides, maps and the piece shop by cloning template objects and giving each
 * clone its index. Awake restores saved choices from PlayerPrefs. Start builds the avatar and side
 * lists, uploads a saved custom avatar if it has not been loaded yet, and sets up a random map
 * scene. The shop shows one piece of the selected side: UpdateShopData swaps in that piece's 3D
 * model, then a coroutine waits for the model's sparepart data before adding shop rows. Other
 * scripts read the selections through the static Instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SelectPlayerController : MonoBehaviour
{
    public static SelectPlayerController Instance;
    [HideInInspector]
    public string nameUser = string.Empty;

    /// <summary>
    /// Filled from the NameAI text asset, one name per non-empty line.
    /// </summary>
    public List<string> nameAI;

    [Header("CONFIG PIECE SIDE")]
    public List<PieceSide> SidePiece;

    [HideInInspector]
    public int avataSelected;
    [HideInInspector]
    public int sideSelected;
    [HideInInspector]
    public int pieceSelected;
    [HideInInspector]
    public int colorSelected;
    [HideInInspector]
    public int mapSelected;

    /// <summary>
    /// Encoded custom avatar strings: the player's own, saved under "AVATAR", and the two that
    /// PlayerUI reads when isSever is true or false.
    /// </summary>
    [HideInInspector]
    public string strMyAvatar;
    [HideInInspector]
    public string strSeverAvatar;
    [HideInInspector]
    public string strClientAvatar;
    #region Ava
    [Header("AVATA SELECTION")]
    public GameObject itemAvata;
    public List<Avata> playerAvata;
    private List<GameObject> lstAvata;
    

    #endregion

    #region SIDE
    [Header("SIDE SELECTION")]
    public GameObject itemsSide;
    private List<GameObject> lstSide;
    #endregion

    #region ITEM SHOP
    [Header("ITEM SHOP")]
    public GameObject itemShop;
    public GameObject comingSoon;
    private List<ShopData> lstItemShop;
    public Transform parent3DShop;
    public Image BGHero;
    #endregion

    #region MAP
    [Header("MAP SELECTION")]
    public GameObject itemMap;
    public List<Map> playerMap;
    private List<GameObject> lstMap;
    #endregion
    void Awake()
    {
        Instance = this;

        ReadNameAI();

        strMyAvatar = PlayerPrefs.GetString("AVATAR",string.Empty);
        // -2 is the default when nothing is saved; PlayerUI shows the last preset for it, since it
        // is neither -1 nor a valid list index.
        avataSelected = PlayerPrefs.GetInt("AVATAR_INDEX", -2);
        nameUser = MenuController.ReadString("NAME");
        // A name that was never saved falls back to the device name.
        if (nameUser == string.Empty)
        {
            nameUser = SystemInfo.deviceName;
        }
        LoginController.Instance.UpdateUserAvatar(avataSelected.ToString());
    }

    void ReadNameAI()
    {
        nameAI = new List<string>();

        TextAsset txt = Resources.Load("NameAI") as TextAsset;

        // Splitting on both characters leaves empty strings at "\r\n" line ends, and those are
        // skipped below.
        string[] lstString = txt.text.Split('\r', '\n');

        foreach (string item in lstString)
        {
            if (item != string.Empty)
                nameAI.Add(item);
        }
    }

    void Start()
    {
        UpdateAvataData();
        UpdateSideData();

		// The upload runs only while "LOADED_AVATAR" is not "True". OnUploadComplete stores the
		// result as "True" or "False", so a failed upload is tried again on the next start.
		if (strMyAvatar != string.Empty && PlayerPrefs.GetString ("LOADED_AVATAR", "False") == "False")
		{
			Connector.Instance.UploadCustomAvatar(strMyAvatar, OnUploadComplete);
		}

        // One map is picked at random, its scene object is instantiated, and its light color,
        // skybox material and camera animator trigger are applied to the scene.
        int indexMap = Random.Range(0, playerMap.Count);

        Instantiate(playerMap[indexMap].transform);

        MenuController.Instance.sunLight.color = playerMap[indexMap].lightColor;
        Camera.main.GetComponent<Skybox>().material = playerMap[indexMap].skyBox;
        Camera.main.GetComponent<Animator>().SetTrigger(playerMap[indexMap].trigerName);
    }

	void OnUploadComplete(bool success)
	{
		PlayerPrefs.SetString ("LOADED_AVATAR", success.ToString ());
		PlayerPrefs.Save ();
	}

    public void CreateGame()
    {
        MenuController.Instance.CreateGame(avataSelected, pieceSelected, colorSelected);
    }

    void UpdatePadding(GameObject itemChild, RectTransform parentRect, HorizontalOrVerticalLayoutGroup horizontalGroup)
    {
        if (horizontalGroup != null)
        {
            // The side padding centers a 250-wide item in the parent: with an 800-wide parent each
            // side gets 400 - 125 = 275.
            horizontalGroup.padding.left = (int)(parentRect.sizeDelta.x / 2 - (250 * 0.5f));
            horizontalGroup.padding.right = (int)(parentRect.sizeDelta.x / 2 - (250 * 0.5f));
        }
    }


    #region AVATA
    public void UpdateAvataData()
    {
        // The first call clones one item per avatar. Later calls refresh each existing item,
        // replace a destroyed one in place and append items for newly added avatars. The template
        // is hidden at the end in both cases.
        if (lstAvata == null)
        {
            lstAvata = new List<GameObject>();

            for (int i = 0; i < playerAvata.Count; i++)
            {
                GameObject ava = Instantiate(itemAvata, itemAvata.transform.parent, false);
                ava.GetComponent<ItemAvata>().UpdateData(i);
                ava.SetActive(true);

                lstAvata.Add(ava);
            }
        }
        else
        {
            for (int i = 0; i < playerAvata.Count; i++)
            {
                if (i < lstAvata.Count && lstAvata[i] != null)
                {
                    lstAvata[i].GetComponent<ItemAvata>().UpdateData(i);
                }
                else
                {
                    GameObject ava = Instantiate(itemAvata, itemAvata.transform.parent, false);
                    ava.GetComponent<ItemAvata>().UpdateData(i);

                    if (i >= lstAvata.Count)
                    {
                        lstAvata.Add(ava);
                    }
                    else
                    {
                        lstAvata[i] = ava;
                    }
                }

                lstAvata[i].SetActive(true);
            }
        }

        itemAvata.gameObject.SetActive(false);
    }

    public void UpdateAvataData(string type)
    {
        AvataType currentType;

        // A type string that matches no case shows all avatars.
        switch (type)
        {
            case "Female":
                currentType = AvataType.Female;
                break;
            case "Male":
                currentType = AvataType.Male;
                break;
            case "Other":
                currentType = AvataType.Other;
                break;
            default:
                currentType = AvataType.All;
                break;
        }  

        if (lstAvata == null)
        {
            UpdateAvataData();
        }

        if (currentType != AvataType.All)
        {
            // Items and avatars share indices, so item n is shown only when avatar n has the
            // chosen type.
            for (int n = 0; n < lstAvata.Count; n++)
            {
                lstAvata[n].gameObject.SetActive(playerAvata[n].avataType == currentType);
            }
        }
        else
        {
            for (int i = 0; i < lstAvata.Count; i++)
            {
                lstAvata[i].gameObject.SetActive(true);
            }
        }
    }
    #endregion




    #region Side
    public void UpdateSideData()
    {
        // Side items are built once; later calls only keep the template hidden.
        if (lstSide == null)
        {
            lstSide = new List<GameObject>();


            for (int i = 0; i < SidePiece.Count; i++)
            {
                GameObject side = Instantiate(itemsSide, itemsSide.transform.parent, false);
                side.SetActive(true);

                side.GetComponent<ItemSide>().UpdateData(i);
                lstSide.Add(side);
            }
        }

        itemsSide.SetActive(false);
    }

    /// <summary>
    /// These start at 800 by 480, so the first frame at any other screen size also triggers a
    /// reset.
    /// </summary>
    float oldWidth = 800;
    float oldHeight = 480;

    void LateUpdate()
    {
        // On any change of screen size, ResetPoint runs once on every side item.
        if (Screen.width != oldWidth || Screen.height != oldHeight)
        {
            oldWidth = Screen.width;
            oldHeight = Screen.height;

            if (lstSide != null)
            {
                foreach (GameObject item in lstSide)
                {
                    item.GetComponent<ItemSide>().ResetPoint();
                }
            }
        }
    }


    /// <summary>
    /// lastIndex is compared with sideSelected to decide whether the shop is rebuilt. currentIntex
    /// remembers the last piece shown, so a call with -1 can show it again.
    /// </summary>
    int lastIndex = -1;
    int currentIntex = -1;

    public void UpdateShopData(int index = -1)
    {
        // -1 repeats the last piece shown; before any piece has been shown, it does nothing.
        if (index == -1)
        {
            if (currentIntex != -1)
                UpdateShopData(currentIntex);
            return;
        }

        if (lastIndex != sideSelected)
        {
            // Old shop rows are destroyed and the list is replaced before WaitDataShop adds rows
            // for the new piece.
            if (lstItemShop != null)
            {
                foreach (ShopData item in lstItemShop)
                {
                    Destroy(item.Object);
                }
            }

            lstItemShop = new List<ShopData>();

            PieceSet currentPieceSet = SidePiece[sideSelected].PieceSet;
            // Index 0 to 5 selects the pawn, bishop, knight, rook, queen or king of the selected
            // side, and the king also sets the hero background. Any other index builds no model
            // but is still recorded as currentIntex.
            switch (index)
            {
                case 0:
                    UpdateShopData(currentPieceSet.Pawn, 0);
                    break;
                case 1:
                    UpdateShopData(currentPieceSet.Bishop, 1);
                    break;
                case 2:
                    UpdateShopData(currentPieceSet.Knight, 2);
                    break;
                case 3:
                    UpdateShopData(currentPieceSet.Rook, 3);
                    break;
                case 4:
                    UpdateShopData(currentPieceSet.Queen, 4);
                    break;
                case 5:
                    UpdateShopData(currentPieceSet.King, 5);

                    BGHero.sprite = SidePiece[sideSelected].BGHero;
                    break;
                default:
                    break;
            }
            currentIntex = index;
            itemShop.SetActive(false);
        }
        // EnableShop fires the shop animator's Open trigger 0.1 seconds later, also when nothing
        // was rebuilt.
        Invoke("EnableShop", 0.1f);
    }

    void EnableShop ()
	{
		MenuController.Instance.shopMess.SetTrigger ("Open");
    }


    public void UpdateShopData(Transform tran, int index)
    {
        // Stopping coroutines first ends any WaitDataShop still waiting on a previous model, so it
        // cannot add rows for that piece.
        StopAllCoroutines();
        // Only the first child of the model holder is removed before the new model is placed.
        if (parent3DShop.childCount > 0)
        {
            Destroy(parent3DShop.GetChild(0).gameObject);
        }
        GameObject objectShop = Instantiate(tran.gameObject, parent3DShop, false);
        SparepartController psc = objectShop.GetComponent<SparepartController>();

        psc.ReadSparepart();

        // WaitDataShop then polls setupDataSparepart on the new model until it is non-empty.
        StartCoroutine(WaitDataShop(psc, index));
    }


    IEnumerator WaitDataShop(SparepartController psc, int index)
    {
        // Checks every 0.1 seconds and keeps waiting for as long as the field stays empty, until
        // StopAllCoroutines ends it.
        while (psc.setupDataSparepart == string.Empty)
        {
            yield return new WaitForSeconds(0.1f);
        }

        if (psc != null)
        {
            for (int i = 0; i < psc.pieceSparepart.Count; i++)
            {
                // Each visible sparepart group adds one row per item, with i the group and j the
                // item. The row's ShopData keeps the piece index and the group's Sparepart.
                if (psc.pieceSparepart[i].CanSee)
                {
                    for (int j = 0; j < psc.pieceSparepart[i].SparepartItem.Count; j++)
                    {
                        GameObject item = Instantiate(itemShop, itemShop.transform.parent, false);
                        item.SetActive(true);

                        ItemShop shopItem = item.GetComponent<ItemShop>();
                        shopItem.UpdateData(psc, i, j, false, false);
                        shopItem.i = i;
                        shopItem.j = j;

                        ShopData shopData = new ShopData();
                        shopData.Object = item;
                        shopData.ID = index;
                        shopData.Sparepart = psc.pieceSparepart[i].Sparepart;

                        lstItemShop.Add(shopData);
                    }
                }
            }

            if (psc.pieceSkill.Count > 0)
            {
                for (int i = 0; i < psc.pieceSkill.Count; i++)
                {
                    // Skills marked for the shop add rows with i fixed at 0, j the skill index and
                    // the fourth UpdateData argument true; their ShopData gets no Sparepart.
                    if (psc.pieceSkill[i].InShop)
                    {
                        GameObject item = Instantiate(itemShop, itemShop.transform.parent, false);
                        item.SetActive(true);

                        ItemShop shopItem = item.GetComponent<ItemShop>();
                        shopItem.UpdateData(psc, 0, i, true, false);
                        shopItem.i = 0;
                        shopItem.j = i;

                        ShopData shopData = new ShopData();
                        shopData.Object = item;
                        shopData.ID = index;

                        lstItemShop.Add(shopData);
                    }
                }
            }

            
            // The coming-soon notice shows only when neither loop added a row.
            if (lstItemShop.Count == 0)
            {
                comingSoon.SetActive(true);
            }
            else
            {
                comingSoon.SetActive(false);
            }
        }
    }



    public void ReUpdate()
    {
    }
    #endregion


    #region MAP
    public void UpdateMapData()
    {
        // Uses the same build-or-refresh scheme as UpdateAvataData: it clones one item per map on
        // the first call, then refreshes items, replaces destroyed ones and appends new ones.
        if (lstMap == null)
        {
            lstMap = new List<GameObject>();

            for (int i = 0; i < playerMap.Count; i++)
            {
                GameObject map = Instantiate(itemMap, itemMap.transform.parent, false);
                map.GetComponent<ItemMap>().UpdateData(i);
                map.SetActive(true);
                lstMap.Add(map);
            }
        }
        else
        {
            for (int i = 0; i < playerMap.Count; i++)
            {
                if (i < lstMap.Count && lstMap[i] != null)
                {
                    lstMap[i].GetComponent<ItemMap>().UpdateData(i);
                }
                else
                {
                    GameObject map = Instantiate(itemMap, itemMap.transform.parent, false);
                    map.GetComponent<ItemMap>().UpdateData(i);

                    if (i >= lstMap.Count)
                    {
                        lstMap.Add(map);
                    }
                    else
                    {
                        lstMap[i] = map;
                    }
                }

                lstMap[i].SetActive(true);
            }
        }
        itemMap.gameObject.SetActive(false);
    }
    #endregion
}

/// <summary>
/// One preset avatar; its position in playerAvata is the index that avataSelected and PlayerUI use.
/// </summary>
[System.Serializable]
public class Avata
{
    public string name;
    public Sprite sprite;
    public AvataType avataType;
    [Multiline]
    public string description;
}

/// <summary>
/// One menu map; Start instantiates its transform and applies skyBox, lightColor and trigerName to
/// the scene and the main camera.
/// </summary>
[System.Serializable]
public class Map
{
    public string name;
    public Sprite sprite;
    public Transform transform;
    public Material skyBox;
    public string trigerName;
    [Multiline]
    public string description;
    public Color lightColor;
}




/// <summary>
/// One playable side; UpdateShopData reads its PieceSet for piece models and BGHero for the king's
/// background.
/// </summary>
[System.Serializable]
public class PieceSide
{
    public string Name;
    public Sprite BGTeam;
    public Sprite BGHero;
    public Sprite BGItem;
    [Multiline]
    public string Description;
    public bool Unlocked;
    public PieceSet PieceSet;

}


/// <summary>
/// Tracks one shop row so it can be destroyed when the shop is rebuilt; ID is the piece index, and
/// Sparepart is set only for sparepart rows.
/// </summary>
[System.Serializable]
public class ShopData
{
    public GameObject Object;
    public int ID;
    public Sparepart Sparepart;
}
