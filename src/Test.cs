/*
 * Each public method forwards one state change to the Piece held by TestAnimator.Instance, so a
 * TestAnimator's Start must already have run, or Instance is null.
 */
using UnityEngine;

public class Test : MonoBehaviour
{
    public void Idel()
    {
        TestAnimator.Instance.piece.Idle();
    }

    public void Selected()
    {
        TestAnimator.Instance.piece.Selected();
    }
    public void Move()
    {
        TestAnimator.Instance.piece.Move();
    }
    public void Attack()
    {
        TestAnimator.Instance.piece.Attack();
    }
    public void Die()
    {
        TestAnimator.Instance.piece.Die(null,false);
    }

    public void ReturnIdle()
    {
        TestAnimator.Instance.piece.ReturnIdle();
    }
}
