using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A chat row: a phrase (a FORM_n key) or a face (its index in ChatController.keyFace).
/// </summary>
public class ItemForm : MonoBehaviour
{
    public Text content;
    public Image face;
    [HideInInspector]
    public int index = -1;
    [HideInInspector]
    public string key = string.Empty;

    public void UpdateData(int index, bool isForm = false, string key = "")
    {
        this.index = index;
        this.key = key;
        content.gameObject.SetActive(isForm);
        face.gameObject.SetActive(!isForm);
        if (isForm)
        {
            content.text = Translator.Text(key);
        }
        else
        {
            face.sprite = ChatController.Instance.keyFace[index];
        }
    }

    public void OnClick()
    {
        GameManager.Instance.SendMess(key, index);
        AudioController.Instance.AudioClick();
    }
}
