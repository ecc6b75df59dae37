/*
 * Animates a coin reward: a second after Start it triggers the fly-out animation and tweens to its
 * parent's origin, while Update waits until it is within 0.5 units of GameManager's target to play
 * the collect sound, credit the coins and destroy itself.
 */
using UnityEngine.UI;
using UnityEngine;

public class EffectCoin : MonoBehaviour
{
    public Image sprite;
    bool checkTarget = false;
    /// <summary>
    /// Stays -1 unless UpdateData runs before the coin arrives.
    /// </summary>
    int coin = -1;

    void Start()
    {
        Invoke("FlyToBag", 1f);
    }

    void Update()
    {
        if (checkTarget)
        {
            if (Vector3.Distance(transform.position,
                GameManager.Instance.targetFlyOut.transform.position) <= 0.5f)
            {
                // Cleared first so the award and destroy run only once.
                checkTarget = false;
                OnMoveComplete();
            }
        }
    }

    void FlyToBag()
    {
        GetComponent<Animator>().SetTrigger("FlyOut");
        iTween.MoveTo(gameObject, iTween.Hash("position", Vector3.zero,
            "islocal", true, "time", 0.5f, "easeType", iTween.EaseType.easeInOutCubic));
        checkTarget = true;
    }

    void OnMoveComplete()
    {
        AudioController.Instance.PlaySound(GameManager.Instance.collectCoin, false);

        MenuController.Instance.GetCoins(coin, false);

        Destroy(gameObject);
    }

    public void UpdateData(int coin)
    {
        this.coin = coin;
    }
}
