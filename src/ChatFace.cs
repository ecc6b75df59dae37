/*
 * Shows a short-lived chat bubble: Start can scatter and rock it, and UpdateData fills it with a
 * face sprite or translated text, opens it, then closes and destroys it.
 */
using UnityEngine;

public class ChatFace : MonoBehaviour
{
    public bool randomPosition;
    public bool randomRostation;
    private Animator ani;

    void Start()
    {
        if (randomPosition)
        {
            Vector2 pos = Vector2.zero;
            // Offsets reach up to 300 units either side horizontally and 200 vertically, applied
            // as a world position.
            pos.x = 300 * Random.Range(-1f, 1f);
            pos.y = 200 * Random.Range(-1f, 1f);
            transform.position = pos;
        }


        if (randomRostation)
        {
            // The tilt starts at a random angle within 20 degrees either way and ping-pongs to its
            // mirror, each leg taking 0.5 to 1 second.
            float rot = 20 * Random.Range(-1f, 1f);
            transform.localRotation = Quaternion.Euler(new Vector3(0, 0, rot));
            iTween.RotateTo(gameObject, iTween.Hash("rotation", new Vector3(0, 0, -rot),
                "time", Random.Range(1f, 2f) * 0.5f, "easetype",
                iTween.EaseType.linear, "looptype", iTween.LoopType.pingPong));
        }
    }

    public void UpdateData(int keyFace = -1, string keyForm = "")
    {
        if (keyFace != -1)
        {
            // An out-of-range face index returns before the animator is fetched, so nothing is
            // opened, closed or destroyed.
            if (keyFace >= ChatController.Instance.keyFace.Count) return;
            transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite = ChatController.Instance.keyFace[keyFace];
            transform.GetChild(1).gameObject.SetActive(false);
        }
        else
        {
            transform.GetChild(1).GetComponent<UnityEngine.UI.Text>().text = Translator.Text(keyForm);
            transform.GetChild(0).gameObject.SetActive(false);
        }
        ani = GetComponent<Animator>();
        ani.SetTrigger("Open");
        // Close relies on ani being assigned here; the object is destroyed one second after the
        // Close trigger, four seconds after opening.
        Invoke("Close", 3f);
    }

    void Close()
    {
        ani.SetTrigger("Close");
        Destroy(gameObject, 1f);
    }
}
