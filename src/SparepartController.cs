/*
 * Persists, rebuilds and fades the equipment and skill loadout of one piece, keyed by Name. Each
 * slot's item models are copied under the slot's Parent and optional OtherParent. The loadout is
 * saved through MenuController as ';'-separated strings: the item in use per slot, owned flags per
 * slot, and two more for skills. ReadSparepart loads or creates the item strings and chains into
 * ReadSkillSparepart, which calls CreateSparepart to build the models and collect their materials.
 * TrySparepart previews items without saving, and DestroySparepart fades the collected materials
 * before destroying the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SparepartController : MonoBehaviour
{
    public string Name;
    public List<SparepartPiece> pieceSparepart;
    public List<SparepartSkill> pieceSkill;
    [HideInInspector]
    public List<Material> pieceMaterial;
    public Shader destroyShader;

    /// <summary>
    /// Holds the shown item index per slot as strings, with "x" for an empty slot. CreateSparepart
    /// sets it and SetSparepart changes it.
    /// </summary>
    string[] currentSperapart;

    public bool turnOffEffect;

    public string setupSparepart = string.Empty, setupDataSparepart = string.Empty;

    public string skillSparepart = string.Empty, skillDataSparepart = string.Empty;

    Action CallBack;

    public void ReadSparepart()
    {
        setupSparepart = MenuController.ReadString(Name);
        setupDataSparepart = MenuController.ReadString("Data" + Name);
        // With no saved string, the items' current Using and Owned flags are saved as the initial
        // state.
        if (setupSparepart == string.Empty)
        {
            SaveSparepart();
        }
        else
        {
            // A string without ';' is rewritten from the current flags. The split below then reads
            // the freshly saved strings, because SaveSparepart also updates both fields.
            if (!setupSparepart.Contains(";"))
            {
                SaveSparepart();
            }
            string[] ID = setupSparepart.Split(';');
            string[] Data = setupDataSparepart.Split(';');
            // Each saved section ends with ';', so the last split entry is empty and is skipped.
            // Example: "2;x;" splits into 2, x and an empty entry. Slot 0 gets item 2 in use; "x"
            // fails to parse, so slot 1 has nothing in use.
            for (int i = 0; i < Data.Length - 1; i++)
            {
                for (int j = 0; j < Data[i].Length; j++)
                {
                    // Owned flags are read back one character per item, in item order.
                    pieceSparepart[i].SparepartItem[j].Owned = MenuController.ConvertBool(Data[i][j].ToString());
                    // Every slot is cleared before the saved index is set, so one item per slot is
                    // in use.
                    pieceSparepart[i].SparepartItem[j].Using = false;
                }
                int usingIndex = 0;
                if (int.TryParse(ID[i].ToString(), out usingIndex))
                {
                    pieceSparepart[i].SparepartItem[usingIndex].Using = true;
                }
            }
        }
        ReadSkillSparepart();
    }

    public void SaveSparepart()
    {
        // id gets one entry per slot, either the index of the item in use or "x", each followed by
        // ';'. data gets each item's owned flag plus a ';' per slot.
        string id = string.Empty, data = string.Empty;
        foreach (SparepartPiece slot in pieceSparepart)
        {
            bool used = false;
            for (int b = 0; b < slot.SparepartItem.Count; b++)
            {
                if (slot.SparepartItem[b].Using)
                {
                    id += b + ";";
                    used = true;
                }
                data += MenuController.BoolConvert(slot.SparepartItem[b].Owned);
            }
            if (!used)
            {
                id += "x" + ";";
            }
            data += ";";
        }
        setupSparepart = id;
        setupDataSparepart = data;
        MenuController.SaveString(Name, id);
        MenuController.SaveString("Data" + Name, data);
    }

    public void ReadSkillSparepart()
    {
        skillSparepart = MenuController.ReadString("Skill" + Name);
        skillDataSparepart = MenuController.ReadString("SkillData" + Name);
        // Only the owned-flags string decides whether skills were saved before. An empty one makes
        // the current flags the saved state.
        if (skillDataSparepart == string.Empty)
        {
            SaveSkillSparepart();
        }
        else
        {
            string[] Data = skillDataSparepart.Split(';');
            for (int i = 0; i < Data.Length - 1; i++)
            {
                pieceSkill[i].Owned = MenuController.ConvertBool(Data[i]);
                pieceSkill[i].Using = false;
            }
            // An empty index: no skill was in use at save time.
            if (skillSparepart != string.Empty)
                pieceSkill[int.Parse(skillSparepart)].Using = true;
        }

        // Item and skill strings are joined with '=' so CreateSparepart can split them. For
        // example, "2;x;=1" means item 2 in slot 0, nothing in slot 1 and skill 1 in use.
        CreateSparepart(setupSparepart + "=" + skillSparepart);
    }

    public void SaveSkillSparepart()
    {
        string id = string.Empty, data = string.Empty;
        for (int i = 0; i < pieceSkill.Count; i++)
        {
            // Each skill adds its owned flag and ';'. id keeps the index of the last skill found
            // in use, or stays empty when none is.
            data += MenuController.BoolConvert(pieceSkill[i].Owned) + ";";
            if (pieceSkill[i].Using)
            {
                id = i.ToString();
            }
        }
        skillSparepart = id;
        skillDataSparepart = data;
        MenuController.SaveString("Skill" + Name, skillSparepart);
        MenuController.SaveString("SkillData" + Name, skillDataSparepart);
    }

    public void BuySkill(int i)
    {
        // The coin charge is not checked here; CheckSkillPrice is the separate affordability test.
        MenuController.Instance.GetCoins(-(int)pieceSkill[i].Price, true);
        pieceSkill[i].Owned = true;
        SaveSkillSparepart();
    }

    public void UseSkill(int i)
    {
        // At most one skill is in use: all are cleared before the chosen one is set and saved.
        foreach (SparepartSkill it in pieceSkill)
        {
            it.Using = false;
        }
        pieceSkill[i].Using = true;
        skillSparepart = i.ToString();
        SaveSkillSparepart();
    }

    public bool CheckSkillPrice(int i)
    {
        if (pieceSkill[i].Owned)
        {
            return true;
        }
        else
        {
            return MenuController.Instance.coinCount >= pieceSkill[i].Price;
        }
    }

    public bool CheckSperapart(int i, int j)
    {
        // An "x" entry never equals an index, so an empty slot never counts as showing item j.
        return currentSperapart[i].ToString() == j.ToString();
    }

    public void TrySparepart(int i, int j)
    {
        // Nothing is rebuilt when item j is already shown in slot i. The change is only shown and
        // recorded in currentSperapart; UseSparepart or BuySparepart do the saving.
        if (!CheckSperapart(i, j))
        {
            Transform model = pieceSparepart[i].SparepartItem[j].Transform;
            Transform parent = pieceSparepart[i].Parent;
            if (model)
            {
                if (parent.childCount > 0)
                {
                    Destroy(parent.GetChild(0).gameObject);
                }
                GameObject myObject = Instantiate(model.gameObject, parent, false);
                if (myObject.GetComponent<ItemSparepart>())
                {
                    myObject.GetComponent<ItemSparepart>().UpdateConfig(true, this);
                }
                if (pieceSparepart[i].OtherParent)
                {
                    if (pieceSparepart[i].OtherParent.childCount > 0)
                    {
                        Destroy(pieceSparepart[i].OtherParent.GetChild(0).gameObject);
                    }
                    GameObject myObject2 = Instantiate(model.gameObject, pieceSparepart[i].OtherParent, false);
                    if (myObject2.GetComponent<ItemSparepart>())
                    {
                        myObject2.GetComponent<ItemSparepart>().UpdateConfig(true, this);
                    }
                }
            }
            SetSparepart(i, j, false);
        }
    }

    public void ScrapSparepart(int i, int j)
    {
        // The slot is marked empty in currentSperapart only when a model was present. With isScrap
        // set, j has no effect in SetSparepart.
        Transform parent = pieceSparepart[i].Parent;
        if (parent.childCount > 0)
        {
            Destroy(parent.GetChild(0).gameObject);
            if (pieceSparepart[i].OtherParent)
            {
                if (pieceSparepart[i].OtherParent.childCount > 0)
                {
                    Destroy(pieceSparepart[i].OtherParent.GetChild(0).gameObject);
                }
            }
            SetSparepart(i, j, true);
        }
        // Whether or not a model was removed, every item in the slot stops being in use and the
        // empty slot is saved.
        foreach (SparepartItem it in pieceSparepart[i].SparepartItem)
        {
            it.Using = false;
        }
        SaveSparepart();
    }

    public void BuySparepart(int i, int j)
    {
        // The bought item is shown and marked owned but not in use; UseSparepart does that. The
        // price is cast to int, so any fraction is dropped from the charge.
        TrySparepart(i, j);
        MenuController.Instance.GetCoins(-(int)pieceSparepart[i].SparepartItem[j].Price, true);
        pieceSparepart[i].SparepartItem[j].Owned = true;
        SaveSparepart();
    }

    public bool CheckPrice(int i, int j)
    {
        if (pieceSparepart[i].SparepartItem[j].Owned)
        {
            return true;
        }
        else
        {
            return MenuController.Instance.coinCount >= pieceSparepart[i].SparepartItem[j].Price;
        }
    }

    public void UseSparepart(int i, int j)
    {
        TrySparepart(i, j);
        foreach (SparepartItem it in pieceSparepart[i].SparepartItem)
        {
            it.Using = false;
        }
        pieceSparepart[i].SparepartItem[j].Using = true;
        SaveSparepart();
    }

    public void CreateSparepart(string data = "")
    {
       
        if (data == string.Empty)
        {
            data = setupSparepart;
        }
        else
        {
            // The part after '=' is the skill index. A missing, empty or "-1" part stores "-1" and
            // leaves the Using flags as they are.
            var sections = data.Split('=');
            data = sections[0];

            if (sections.Length == 2 && sections[1]!=string.Empty && sections[1] != "-1")
            {
                skillSparepart = sections[1];
                foreach (SparepartSkill it in pieceSkill)
                {
                    it.Using = false;
                }
                pieceSkill[int.Parse(sections[1])].Using = true;
            }
            else
            {
                skillSparepart = "-1";
            }
        }
        // Materials are gathered afresh on each build, so the fade acts only on the models shown
        // now.
        pieceMaterial = new List<Material>();


        int i = 0;
        string[] ids = data.Split(';');

        foreach (SparepartPiece slot in pieceSparepart)
        {
            GameObject myObject = null;
            GameObject myObject2 = null;
            int itemIndex = 0;
            // The string may hold fewer slots than pieceSparepart; a slot it lacks holds no item.
            if (i == ids.Length)
            {
                Array.Resize(ref ids, i + 1);
                ids[i] = "x";
            }
            // An entry that does not parse, such as "x" or the empty one after the last ';',
            // leaves the slot with no model and no materials.
            if (int.TryParse(ids[i], out itemIndex))
            {
                if (slot.Parent != null)
                {

                    if (slot.Parent.childCount > 0)
                    {
                        Destroy(slot.Parent.GetChild(0).gameObject);
                    }

                    myObject = Instantiate(slot.SparepartItem[itemIndex].Transform.gameObject, slot.Parent, false);

                    if (slot.OtherParent != null)
                    {
                        if (slot.OtherParent.childCount > 0)
                        {
                            Destroy(slot.OtherParent.GetChild(0).gameObject);
                        }
                        myObject2 = Instantiate(slot.SparepartItem[itemIndex].Transform.gameObject, slot.OtherParent, false);
                    }

                    // For a weapon slot, the child objects of each new copy become the Piece's
                    // weapon effects, replacing any earlier list.
                    if (slot.Sparepart == Sparepart.Weapon && myObject.transform.childCount > 0)
                    {

                        Piece piece = GetComponent<Piece>();
                        piece.effectWeapon = new List<GameObject>();
                        foreach (Transform effect in myObject.transform)
                        {
                            piece.effectWeapon.Add(effect.gameObject);

                        }
                        if (myObject2 != null && myObject2.transform.childCount > 0)
                        {
                            foreach (Transform effect in myObject2.transform)
                            {
                                piece.effectWeapon.Add(effect.gameObject);
                            }
                        }
                    }
                }
                else
                {
                    // Without a Parent, the item's own Transform object is used in place and no
                    // copy is made.
                    myObject = slot.SparepartItem[itemIndex].Transform.gameObject;
                }

                if (myObject.GetComponent<ItemSparepart>())
                {
                    myObject.GetComponent<ItemSparepart>().UpdateConfig(true, this);

                }
                if (myObject2 && myObject2.GetComponent<ItemSparepart>())
                {
                    myObject2.GetComponent<ItemSparepart>().UpdateConfig(true, this);
                }

                // Renderer.material returns the renderer's own material instance, so later color
                // and shader changes affect only this piece.
                Material material = myObject.GetComponent<Renderer>().material;
                pieceMaterial.Add(material);
                if (myObject2 != null)
                {
                    material = myObject2.GetComponent<Renderer>().material;
                    pieceMaterial.Add(material);
                }
            }
            i++;
        }

        currentSperapart = ids;
        if (turnOffEffect)
        {
            GetComponent<Piece>().EffectWeapon(false);
        }
    }

    public void DestroySparepart(Action callBack = null)
    {
        if (destroyShader != null)
            foreach (Material material in pieceMaterial)
            {
                material.shader = destroyShader;
            }

        StartCoroutine(BlurSpearepart(0.1f));

        if (callBack != null)
        {
            CallBack = callBack;
        }
    }
    /// <summary>
    /// Alpha drops by speed every speed seconds, so with 0.1 the fade takes about ten steps,
    /// roughly one second of scaled time. The callback then runs and the whole object is destroyed.
    /// </summary>
    IEnumerator BlurSpearepart(float speed)
    {
        float alpha = 1;
        while (alpha >= 0)
        {
            alpha -= speed;
            ChangeAlpha(alpha);
            yield return new WaitForSeconds(speed);
        }
        if (CallBack != null)
        {
            CallBack();
        }
        Destroy(gameObject);
    }

    void ChangeAlpha(float a)
    {
        foreach (Material m in pieceMaterial)
        {
            // Only the alpha channel changes; red, green and blue are kept from each material.
            m.color = new Color(m.color.r, m.color.g, m.color.b, a);
        }
    }

    void SetSparepart(int i, int j, bool isScrap)
    {
        // newSparepart refers to the same array as currentSperapart, so slot i's entry is changed
        // in place.
        string[] newSparepart = currentSperapart;
        for (int t = 0; t < currentSperapart.Length; t++)
        {
            if (t == i)
            {
                if (isScrap)
                {
                    newSparepart[t] = "x";
                }
                else
                {
                    newSparepart[t] = j.ToString();
                }
            }
            else
            {
                newSparepart[t] = currentSperapart[t];
            }
        }
        currentSperapart = newSparepart;
    }
}
/// <summary>
/// One equipment slot: its item choices, the parent the shown model goes under, and an optional
/// second parent that gets an identical copy.
/// </summary>
[System.Serializable]
public class SparepartPiece
{
    public string Name;
    [Multiline]
    public string Description;
    public Sparepart Sparepart;
    public Transform Parent;
    public Transform OtherParent;
    public List<SparepartItem> SparepartItem;
    public bool CanSee = true;
}
[System.Serializable]
public class ColorPiece
{
    public string Name;
    public string Description;
    public Sprite Sprite;
}
/// <summary>
/// One selectable item. Using and Owned are the flags the save strings store.
/// </summary>
[System.Serializable]
public class SparepartItem
{
    public string Name;
    [Multiline]
    public string Description;
    public Transform Transform;
    public float Price;
    public bool Using;
    public bool Owned;
    public bool InShop;
    public Sprite Sale;
}
/// <summary>
/// A skill is an item whose Transform, if set, is spawned by SupportAnimator on attack, with Clip
/// played alongside.
/// </summary>
[System.Serializable]
public class SparepartSkill : SparepartItem
{
    public string pathGif;
    public Sprite Sprite;

    public AudioClip Clip;
}
