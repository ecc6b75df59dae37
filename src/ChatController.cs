/*
 * Builds the chat panel: bubbles showing a face or text, and a picker grid of face sprites or
 * translated phrases cloned from one template. AddChat picks one of two bubble templates by who
 * sent the message, AddForm fills the picker, and COForm switches which of the two panels is
 * visible.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChatController : MonoBehaviour
{
    public Transform itemChat, itemForm, itemFormFace,itemShowFaceSever, itemShowFaceClient;
    public Image avataSever, avataClient, flagSever, flagClient;
    public Text nameSever, nameClient;

    List<GameObject> chatter;

    [HideInInspector]
    public List<string> keyForm;
    [HideInInspector]
    public List<Sprite> keyFace;

    public int maxRow = 10;
    public string pathFace = "Faces/Face_";

    public static ChatController Instance;

    void Awake()
    {
        // Instance is overwritten by each Awake; the phrase picker is then filled once.
        Instance = this;

        chatter = new List<GameObject>();

        itemChat.gameObject.SetActive(false);
        AddForm();
    }

    public void AddChat(bool isForm = false, string text = "", int keyFace = -1, bool isLocal = true)
    {
        GameObject bubble;

        // Against the computer, isLocal alone picks the template. Online, the "Sever" template is
        // used when isLocal equals the master-client flag, so the master client's messages use
        // that template on both devices: a remote message on a non-master client also gets it.
        if(GameManager.Instance.playWithComputer)
        {
            if(isLocal)
            {
                bubble = Instantiate(itemShowFaceSever.gameObject, itemShowFaceSever.parent, false);
            }
            else
            {
                bubble = Instantiate(itemShowFaceClient.gameObject, itemShowFaceClient.parent, false);
            }
        }
        else if(isLocal == PhotonNetwork.isMasterClient)
        {
            bubble = Instantiate(itemShowFaceSever.gameObject, itemShowFaceSever.parent, false);
        }
        else
        {
            bubble = Instantiate(itemShowFaceClient.gameObject, itemShowFaceClient.parent, false);
        }

        bubble.SetActive(true);

        bubble.GetComponent<ChatFace>().UpdateData(keyFace,text);
    }

    public void AddForm(bool isFace = false)
    {
        // The template stays hidden and clones are activated one by one; each call adds clones
        // without removing earlier ones.
        itemFormFace.gameObject.SetActive(false);

        if(isFace == true)
        {
            keyFace = new List<Sprite>();

            Sprite[] faces = Resources.LoadAll<Sprite>("Faces");

            for (int i = 0; i < faces.Length; i++)
            {
                if(faces[i] != null)
                {
                    keyFace.Add(faces[i]);

                    // Black side skips sprites whose names contain "White", white side skips those
                    // containing "Black", and any other side gets no items. The index passed is
                    // the position in the loaded array.
                    if(GameManager.Instance.mySide == FEN.BLACK && faces[i].name.Contains("White") == false)
                    {
                        GameObject temObj = Instantiate(itemFormFace.gameObject, itemFormFace.parent, false);
                        temObj.SetActive(true);
                        temObj.GetComponent<ItemForm>().UpdateData(i);
                    }

                    if(GameManager.Instance.mySide == FEN.WHITE && faces[i].name.Contains("Black") == false)
                    {
                        GameObject temObj = Instantiate(itemFormFace.gameObject, itemFormFace.parent, false);
                        temObj.SetActive(true);
                        temObj.GetComponent<ItemForm>().UpdateData(i);
                    }
                }
            }


        }
        else
        {
            keyForm = new List<string>();

            // Keys are probed as FORM_1, FORM_2 and on, stopping at the first missing one or after
            // FORM_99; with FORM_1 to FORM_3 defined, three items appear.
            for (int i = 1; i < 100; i++)
            {
                if (Translator.ContainKey("FORM_" + i))
                {
                    GameObject temObj = Instantiate(itemFormFace.gameObject, itemFormFace.parent, false);
                    temObj.SetActive(true);
                    temObj.GetComponent<ItemForm>().UpdateData(-1,true,"FORM_" + i);
                }
                else
                {
                    break;
                }
            }
        }
       
    }

    public void COForm()
    {
        AudioController.Instance.AudioClick();

        // The two panels are always set opposite: if the chat panel was showing, the form panel is
        // shown and chat hidden, and the reverse.
        bool chatShown = itemChat.parent.parent.gameObject.activeSelf;
        itemForm.parent.parent.gameObject.SetActive(chatShown);
        itemChat.parent.parent.gameObject.SetActive(!chatShown);
    }
    public void COForm(bool isShow)
    {
        itemForm.parent.parent.gameObject.SetActive(isShow);
        itemChat.parent.parent.gameObject.SetActive(!isShow);
    }
}
