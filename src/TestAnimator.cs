/*
 * Sits on a child of a Piece and forwards turn, move, attack and death calls to it; AAction plays
 * a sound clip looked up by name.
 */
using System.Collections.Generic;
using UnityEngine;

public class TestAnimator : MonoBehaviour
{
    public List<StateElement> stateElement;
    public static TestAnimator Instance;
    public Piece piece;
    void Start()
    {
        // Needs a Piece on the direct parent; Instance then points at whichever copy started last.
        piece = transform.parent.GetComponent<Piece>();
        Instance = this;
    }

    public void PauseMove()
    {
        piece.PauseMove();
    }

    public void ResumeMove()
    {
        piece.ResumeMove();
    }

    public void Move()
    {
        piece.MoveTo();
    }

    public void MoveAttack()
    {
        piece.MoveToAttack();
    }

    public void Attack()
    {
        // Resolves a hit: CallDie kills the stored victim, then the piece finishes its move; with
        // no victim nothing happens.
        piece.CallDie(false);
    }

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
    }

    public void GiveUp()
    {
        Die();
    }

    public void AAction(string nameAudio)
    {
        foreach (StateElement element in stateElement)
        {
            if (element.name == nameAudio)
            {
                AudioSource.PlayClipAtPoint(element.clip, transform.position, 1);
                break;
            }
        }
    }

    public void EAction(string nameEffect)
    {
    }
}
