/*
 * Connects a model to its parent Piece: on Start it registers as the Piece's spAnimator, and its
 * public methods forward moves, turns, deaths and weapon effects to that Piece. EAction dispatches
 * attacks and effects. With a skill in use, an attack spawns the skill model; otherwise the first
 * EffectElement with a matching name is shown or spawned. Any SkillController on the result is
 * aimed and moved. A SkillController's alowCallAttack decides whether the Piece's CallDie runs
 * here or later through that controller.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class SupportAnimator : MonoBehaviour
{
    public Transform targett;
    public List<StateElement> stateElement;
    public List<EffectElement> effectElement;
    Piece piece;

    void Start()
    {
        piece = transform.parent.GetComponent<Piece>();
        piece.spAnimator = this;
    }

    public void PauseMove()
    {
        piece.PauseMove();
    }

    public void ResumeMove()
    {
        // Time scale is reset first, so resuming always ends any slow motion.
        EndSlowMotion();
        piece.ResumeMove();
    }

    public void Move()
    {
        ResumeMove();
        piece.MoveTo();
        AAction("Move");
    }

    public void MoveAttack()
    {
        piece.MoveToAttack();
    }

    public void Attack()
    {
        // CallDie runs directly only when EAction finds no skill in use and no effect named
        // "Attack".
        if (!EAction("Attack"))
        {
            piece.CallDie();
        }

    }

    public void PawnAttack()
    {
        piece.CallDieByPawn();
    }

    public void AttackBySkill()
    {
        piece.CallDie(true);
    }

    /// <summary>
    /// Both turn directions call the same RotateTo.
    /// </summary>
    public void TurnLeft()
    {
        piece.RotateTo();
    }

    public void TurnRight()
    {
        piece.RotateTo();
    }

    public void Die()
    {
        piece.EffectDie();
        // The result is ignored; an unmatched "Die" still plays a state clip of that name if one
        // exists.
        EAction("Die");
    }

    public void EffectWeapon(string onoff)
    {
        // Any value other than "on" turns the weapon effects off.
        if (onoff == "on")
        {
            piece.EffectWeapon(true);
        }
        else
        {
            piece.EffectWeapon(false);
        }
    }

    public void GiveUp()
    {

    }

    public void AAction(string nameAudio)
    {
        // Only the first match plays; an unknown name plays nothing.
        foreach (StateElement it in stateElement)
        {
            if (it.name == nameAudio)
            {
                AudioController.Instance.sourceOtherAC.PlayOneShot(it.clip);
                break;
            }
        }
    }

    public bool EAction(string nameEffect)
    {
        SparepartController spart = transform.parent.GetComponent<SparepartController>();
        // A piece with a skill in use attacks through it, so the regular attack effects below are
        // skipped.
        if (nameEffect == "Attack" && spart.pieceSkill.Exists(s => s.Using))
        {
            // Every skill marked in use is handled, and true is returned even when none has a
            // model, so Attack never adds its own CallDie on this path.
            foreach (SparepartSkill it in spart.pieceSkill)
            {
                if (it.Using)
                {
                    if (it.Transform && it.Transform.gameObject!=null)
                    {
                        var myObject = Instantiate(it.Transform.gameObject, transform.position, transform.rotation);
                        var params_ = myObject.GetComponent<SkillController>();
                        if (params_!=null)
                        {
                            // Without targett, the skill aims at the Piece's target. It then
                            // either kills right away or is handed this animator so it calls
                            // AttackBySkill itself. With targett set, neither happens here.
                            if (!targett)
                            {
                                params_.target = piece.PosTarget();
                                if (!params_.alowCallAttack)
                                    piece.CallDie();
                                else
                                    params_.spAnimator = this;
                            }
                            else
                            {
                                params_.target = targett.position;
                            }
                            params_.Move();
                        }
                        else
                        {
                            // A skill model that cannot call the attack itself kills right away.
                            piece.CallDie();
                        }
                        myObject.SetActive(true);
                        // The generic attack clip plays only when the skill has no sound of its
                        // own.
                        if (params_ == null || params_.audioSkill == null)
                            AAction(nameEffect);

                        if (it.Clip != null)
                        {
                            AudioController.Instance.PlaySound(it.Clip);
                        }


                    }
                    else
                    {
                        // A skill with no model still kills and plays its clip.
                        piece.CallDie();
                        if (it.Clip != null)
                        {
                            AudioController.Instance.PlaySound(it.Clip);
                        }
                    }
                }
            }
            return true;
        }
        bool handled = false;
        foreach (EffectElement it in effectElement)
        {
            if (it.name == nameEffect)
            {

                if (!it.spawler)
                {
                    // A non-spawner effect is one reused object that fires only while inactive.
                    // WaitEndEffect turns it off after timeDestroy, so a repeat while it is still
                    // on shows nothing.
                    if (it.effect && !it.effect.activeSelf)
                    {
                        it.effect.SetActive(true);
                        StartCoroutine(WaitEndEffect(it.effect, it.timeDestroy));
                        var sParams = it.effect.GetComponent<SkillController>();
                        if (sParams != null)
                        {
                            sParams.target = piece.PosTarget();
                            sParams.Move();
                            if (!sParams.alowCallAttack)
                                piece.CallDie();
                            else
                                sParams.spAnimator = this;
                        }
                    }

                }
                else
                {
                    GameObject effectObj;
                    // Where the spawned copy goes depends on the template. If the template is
                    // active, the copy goes to this object's position. If it is inactive, the copy
                    // goes beside the template under its parent. With setParent set, it goes under
                    // this object.
                    if (!it.setParent)
                    {
                        if (it.effect.activeSelf)
                        {
                            effectObj = Instantiate(it.effect, transform.position, transform.rotation);
                        }
                        else
                        {
                            effectObj = Instantiate(it.effect, it.effect.transform.parent, false);
                        }
                    }
                    else
                    {
                        effectObj = Instantiate(it.effect, transform, false);
                    }
                    var params_ = effectObj.GetComponent<SkillController>();
                    if (params_ != null)
                    {
                        if (!targett)
                        {
                            params_.target = piece.PosTarget();
                            if (!params_.alowCallAttack)
                                piece.CallDie();
                            else
                                params_.spAnimator = this;
                        }
                        else
                        {
                            params_.target = targett.position;
                        }
                        params_.Move();
                    }
                    effectObj.SetActive(true);
                    // A timeDestroy of zero or less keeps the copy alive.
                    if (it.timeDestroy > 0)
                        Destroy(effectObj, it.timeDestroy);
                }
                if (it.alowAudio)
                {
                    AAction(nameEffect);
                }
                handled = true;
                break;
            }
        }
        // An unmatched name falls back to the state clip of the same name, and false is returned.
        if (!handled)
        {
            AAction(nameEffect);
        }
        return handled;
    }

    public void RandomAnimation(string nameState)
    {
        piece.RandomState(nameState);
    }

    IEnumerator WaitEndEffect(GameObject effect, float time)
    {
        yield return new WaitForSeconds(time);
        if (effect)
        {
            effect.SetActive(false);
        }
    }


    public void StartSlowMotion()
    {
        // WaitForSeconds uses scaled time, so the delays here and in SkillController run twice as
        // long while this is in effect.
        Time.timeScale = 0.5f;
    }

    public void EndSlowMotion()
    {
        Time.timeScale = 1f;
    }

    public void RotateCamera()
    {
    }

    public void RestoreCamera()
    {
    }

}
