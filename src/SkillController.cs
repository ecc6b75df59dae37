/*
 * Moves a spawned skill object toward a target with iTween, then lets it trigger the hit, spawn a
 * destroy effect and shrink away. Move runs after target and spAnimator are set. It picks a
 * straight move by speed or by time, or a two-leg arc through MoveParabal and OnMaxHeight. Each
 * move path ends in OnMoveComplete, which detaches the object, calls AttackBySkill when allowed
 * and starts the timed shrink. With TypeAction.None no move runs; Start instead schedules
 * WaitOnAttack.
 */
using System.Collections;
using UnityEngine;

public class SkillController : MonoBehaviour
{
    public TypeAction typeMove;
    public float speed;
    public bool runInfinite;
    [HideInInspector]
    public Vector3 target;
    [HideInInspector]
    public Vector3 newTarget;
    [HideInInspector]
    public SupportAnimator spAnimator;

    public bool alowCallAttack;
    public float timeDelayAttack;

    public Transform effectDestroy;
    public float timeLife = 2;
    public float timeDelay = 2;

    public bool lookTo;
    public GameObject objectLook;
    public Vector3 offsetLook;

    [Header("Parabal move")]
    public bool parabalMove;
    public float maxHeight = 5;

    public AudioClip audioSkill;

    void Start()
    {
        if (spAnimator)
        {
            spAnimator.AAction("AttackEffect");
        }
        // With no movement, the hit comes from WaitOnAttack after timeLife seconds.
        // StopAllCoroutines first clears any coroutine already running on this component.
        if (alowCallAttack && typeMove == TypeAction.None && spAnimator)
        {
            StopAllCoroutines();
            StartCoroutine(WaitOnAttack());
        }
        if (lookTo)
        {
            objectLook.transform.LookAt(target + offsetLook);
        }
        AudioController.Instance.PlaySound(audioSkill, false);
    }

    public void Move()
    {
        // newTarget keeps the unshifted point. The arc and the destroy effect use it, while the
        // straight moves use target with offsetLook added.
        newTarget = target;
        target += offsetLook;
        if (!parabalMove)
        {
            switch (typeMove)
            {
                case TypeAction.BySpeed:
                    if (runInfinite)
                    {
                        // The travel time is measured from the first child's position to the
                        // shifted target. The target is then moved 100 units ahead along the
                        // object's forward axis, so the object keeps flying past, and
                        // OnMoveComplete fires on a timer after that time rather than on arrival.
                        float time = Vector3.Distance(target, transform.GetChild(0).position) / speed;
                        target = transform.position + transform.rotation * new Vector3(0, 0, 100);
                        iTween.MoveTo(gameObject, iTween.Hash(
                            "position", target,
                            "speed", speed, "easeType", iTween.EaseType.linear
                        ));
                        Invoke("OnMoveComplete", time);

                    }
                    else
                    {
                        iTween.MoveTo(gameObject, iTween.Hash(
                            "position", target,
                            "speed", speed, "oncomplete", "OnMoveComplete", "oncompletetarget", gameObject, "easeType", iTween.EaseType.linear
                        ));
                    }
                        
                    break;
                case TypeAction.ByTime:
                    // In ByTime mode speed is the duration in seconds, not a rate.
                    iTween.MoveTo(gameObject, iTween.Hash(
                        "position", target,
                        "time", speed,
                        "oncomplete", "OnMoveComplete", "oncompletetarget", gameObject, "easeType", iTween.EaseType.linear
                ));
                    break;
                default:
                    break;
            }
        }
        else
        {
            MoveParabal();
        }
    }

    void MoveParabal()
    {
        // The peak sits a quarter of the way to newTarget, at world height maxHeight. In ByTime
        // mode the climb takes a quarter of speed and the descent in OnMaxHeight the other three
        // quarters: speed 2 gives 0.5 s up and 1.5 s down. In BySpeed mode both legs use the same
        // rate.
        Vector3 targett = Vector3.Lerp(transform.position, newTarget, 0.25f);
        targett.y = maxHeight;
        switch (typeMove)
        {
            case TypeAction.BySpeed:
                iTween.MoveTo(gameObject, iTween.Hash(
                    "position", targett,
                    "speed", speed, "oncomplete", "OnMaxHeight", "oncompletetarget", gameObject, "easeType", iTween.EaseType.easeOutCubic
                ));
                break;
            case TypeAction.ByTime:
                iTween.MoveTo(gameObject, iTween.Hash(
                    "position", targett,
                    "time", (speed * 0.25f),
                    "oncomplete", "OnMaxHeight", "oncompletetarget", gameObject, "easeType", iTween.EaseType.easeOutCubic
            ));
                break;
            default:
                break;
        }
    }

    void OnMaxHeight()
    {
        switch (typeMove)
        {
            case TypeAction.BySpeed:
                iTween.MoveTo(gameObject, iTween.Hash(
                    "position", newTarget,
                    "speed", speed, "oncomplete", "OnMoveComplete", "oncompletetarget", gameObject, "easeType", iTween.EaseType.easeInCubic
                ));
                break;
            case TypeAction.ByTime:
                iTween.MoveTo(gameObject, iTween.Hash(
                           "position", newTarget,
                           "time",(speed * 0.75f),
                           "oncomplete", "OnMoveComplete", "oncompletetarget", gameObject, "easeType", iTween.EaseType.easeInCubic
                   ));
                break;
            default:
                break;
        }
    }

    void OnMoveComplete()
    {
        // Unparenting with world position kept leaves the object where it landed, independent of
        // what it was attached to.
        transform.SetParent(null, true);
        if (alowCallAttack && spAnimator)
        {
            spAnimator.AttackBySkill();
        }
        if (effectDestroy)
        {
            GameObject effect = Instantiate(effectDestroy.gameObject, newTarget, Quaternion.identity);
            Destroy(effect.gameObject, timeDelay);
        }       
            StartCoroutine(DestroyObject(timeLife));
    }

    IEnumerator DestroyObject(float timeLife)
    {
        // After timeLife seconds the object scales to zero over one second, and iTween then calls
        // DestroyObj to remove it.
        yield return new WaitForSeconds(timeLife);

            iTween.ScaleTo(transform.gameObject, iTween.Hash(
                "x", 0f,
                "y", 0f,
                "z", 0f,
                "time", 1.0f,
                "oncomplete", "DestroyObj", "oncompletetarget", transform.gameObject,
                "easetype", iTween.EaseType.linear
            ));

    }

    void DestroyObj()
    {
            Destroy(transform.gameObject);

    }

    void CallAttack()
    {
        spAnimator.AttackBySkill();
    }

    IEnumerator WaitOnAttack()
    {
        // timeLife doubles as the delay before the hit here. The destroy effect spawns at
        // newTarget and is itself destroyed after timeDelay.
        yield return new WaitForSeconds(timeLife);
        spAnimator.AttackBySkill();
        if (effectDestroy)
        {
            GameObject effect = Instantiate(effectDestroy.gameObject, newTarget, Quaternion.identity);
            Destroy(effect.gameObject, timeDelay);
        }
    }
}
