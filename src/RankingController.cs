/*
 * Shows the player's rank badge and a top-25 leaderboard, both fetched through Connector
 * coroutines whose callbacks update the UI. The player's rank is cached in PlayerPrefs under
 * "UserRank", and CheckRank turns that value into a badge sprite. Ranking holds the fields of one
 * leaderboard row.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RankingController : MonoBehaviour
{ 
    public static RankingController Instance;

    public Transform itemRank;
    public GameObject loadingRank;
    public Color odd;
    public Color even;

    public List<Sprite> spriteTop;
    [HideInInspector]
    public List<Ranking> listRanking;

    public Image rankUser;

    private void Awake()
    {
        Instance = this;
        rankUser.gameObject.SetActive(false);
    }

    void Start()
    {
        Instance.GetRank();
    }

    void CheckRank()
    {
        // -1 means no rank, and a rank past the end of the badge list also hides the badge. With 3
        // sprites, rank 2 shows spriteTop[2] and rank 3 shows nothing.
        int rank = PlayerPrefs.GetInt("UserRank", -1);

        if (rank == -1 || rank >= spriteTop.Count)
        {
            rankUser.gameObject.SetActive(false);
        }
        else
        {
            rankUser.gameObject.SetActive(true);
            rankUser.sprite = spriteTop[rank];
        }
    }

    void OnUploadDataCompletet(bool obj)
    {
        
    }

    public void GetRank()
    {
        StartCoroutine(Connector.Instance.GetRank(OnGetRankComplete));
    }

    /// <summary>
    /// A failed request leaves the cached rank and the badge as they were.
    /// </summary>
    void OnGetRankComplete(bool success, int rank)
    {
        if (success)
        {
            PlayerPrefs.SetInt("UserRank", rank);
            CheckRank();
        }
    }

    List<GameObject> lstRank;

    public void GetTop (string type = Constant.Beginner)
    {
        loadingRank.SetActive(true);
        StartCoroutine(Connector.Instance.GetTop(25, type, OnGetTopComplete));
    }

    void OnGetTopComplete(bool success, List<Ranking> rankings)
    {
        loadingRank.SetActive(false);

        // Rows from the previous fetch are destroyed before the new ones are built, so repeated
        // calls do not stack rows.
        if (lstRank != null && lstRank.Count > 0)
        {
            foreach (GameObject item in lstRank)
            {
                Destroy(item);
            }
        }

        lstRank = new List<GameObject>();

        listRanking = rankings;

        // Clears the cached rank while the rows are rebuilt; the badge itself is not refreshed
        // here.
        PlayerPrefs.SetInt("UserRank", -1);
        for (int i = 0; i < rankings.Count; i++)
        {

            // Each row is cloned from the itemRank template under the same parent and given its
            // position i; listRanking is already assigned, so it holds the new data when each row
            // is set up.
            GameObject g_Item = Instantiate(itemRank.gameObject, itemRank.parent, false);
            g_Item.GetComponent<ItemRank>().UpdateData(i);
            g_Item.SetActive(true);
            lstRank.Add(g_Item);
        }

        itemRank.gameObject.SetActive(false);

    }



    public Sprite GetFlag(string flag = "")
    {
        // Flag sprites load by code from a Flags folder under Resources; a code with no sprite
        // yields null, which PlayerUI treats as no flag.
        return Resources.Load<Sprite>("Flags/" + flag);
    }


}
[Serializable]
public class Ranking
{
    public string Name;

    public int Win;
    public int Lose;
    public int Draw;
    public int Surrender;
    public int Exp;


    public string ID;
    public int IndexAvatar;

    public string Code;
}
