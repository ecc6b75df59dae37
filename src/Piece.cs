#region Using Statements
using System.Collections.Generic;
using UnityEngine;
#endregion

#region Public Enums
public enum PieceState
{
    None,
    Idle,
    Selected,
    TurnLeft,
    TurnRight,
    Move,
    Attack,
    ReturnIdle,
    Die,
    DieByPawn
}

public enum PieceType
{
    Pawn,
    Bishop,
    Knight,
    Rook,
    Queen,
    King
}

/// <summary>
/// PieceType.Queen is 4, but PromotePiece 4 is Knight, so casting between them mismatches pieces.
/// </summary>
public enum PromotePiece
{
    Queen = 7,
    Rook = 6,
    Bishop = 5,
    Knight = 4

}

public enum PieceFlip
{
    None,
    Random,
    Sequentially
}

public enum AttackType { 
    AttackThenMove,
    MoveThenAttack,
    MoveAndAttack
}
#endregion

#region Piece
/// <summary>
/// A piece model on the board. Its move runs from code: turn, move (and
/// on a capture attack), then GameManager.OnMoveComplete.
/// </summary>
public class Piece : MonoBehaviour
{
    [HideInInspector]
    public int whoIam;
    public Transform piece2D;
    [HideInInspector]
    public SupportAnimator spAnimator;
    [HideInInspector]
    public PieceState currentState = PieceState.Idle;
    [HideInInspector]
    public List<GameObject> effectWeapon;
    public float timeTurn = 0.2f;
    public float timeMove = 0.5f;

    int from, to;
    Transform target;       //Cell to move to
    Piece victim;           //Piece to kill on the target cell

    void SetState(PieceState state)
    {
        currentState = state;
        if (spAnimator)
        {
            spAnimator.GetComponent<Animator>().SetTrigger(state.ToString());
        }
    }

    public void Selected()
    {
        SetState(PieceState.Selected);
    }

    public void ReturnIdle()
    {
        SetState(PieceState.ReturnIdle);
        Idle();
    }

    public void Idle()
    {
        SetState(PieceState.Idle);
    }

    public void Move()
    {
        SetState(PieceState.Move);
    }

    public void Attack()
    {
        SetState(PieceState.Attack);
        spAnimator.Attack();
    }

    /// <summary>
    /// Starts the move from cell 'from' to cell 'to': the piece turns to the cell, then moves, or
    /// attacks the piece standing there.
    /// </summary>
    public void LookAtTo(int from, int to)
    {
        this.from = from;
        this.to = to;
        target = GameManager.Instance.CellsObj[to];
        var other = GameManager.Instance.PieceObj[to];
        victim = other && other != transform ? other.GetComponent<Piece>() : null;
        RotateTo();
    }

    public void RotateTo()
    {
        SetState(transform.InverseTransformPoint(target.position).x < 0 ? PieceState.TurnLeft : PieceState.TurnRight);
        var look = Quaternion.LookRotation(target.position - transform.position).eulerAngles;
        iTween.RotateTo(gameObject, iTween.Hash("rotation", look, "time", timeTurn,
            "oncomplete", victim ? "MoveToAttack" : "MoveTo", "oncompletetarget", gameObject));
    }

    public void MoveTo()
    {
        Move();
        iTween.MoveTo(gameObject, iTween.Hash("position", target.position, "time", timeMove,
            "easetype", iTween.EaseType.linear, "oncomplete", "OnMoveDone", "oncompletetarget", gameObject));
    }

    /// <summary>
    /// Moves most of the way, then attacks; the move ends once the victim dies (CallDie).
    /// </summary>
    public void MoveToAttack()
    {
        Move();
        iTween.MoveTo(gameObject, iTween.Hash("position", Vector3.Lerp(transform.position, target.position, 0.6f), "time", timeMove * 0.6f,
            "easetype", iTween.EaseType.linear, "oncomplete", "Attack", "oncompletetarget", gameObject));
    }

    public void PauseMove()
    {
        spAnimator.GetComponent<Animator>().speed = 0;
    }

    public void ResumeMove()
    {
        spAnimator.GetComponent<Animator>().speed = 1;
    }

    public void CallDie(bool bySkill = false)
    {
        if (victim)
        {
            victim.Die(this);
            victim = null;
            MoveTo();
        }
    }

    public void CallDieByPawn()
    {
        if (victim)
        {
            victim.Die(this, true);
            victim = null;
            MoveTo();
        }
    }

    public void Die(Piece killer = null, bool byPawn = false)
    {
        SetState(byPawn ? PieceState.DieByPawn : PieceState.Die);
        EffectDie();
    }

    /// <summary>
    /// Pays the coins for this piece and fades its parts out; the piece is destroyed after.
    /// </summary>
    public void EffectDie()
    {
        currentState = PieceState.Die;
        if (GameManager.Instance)
        {
            GameManager.Instance.EffectUpdateCoin(transform.position, whoIam);
        }
        GetComponent<SparepartController>().DestroySparepart();
    }

    public void EffectWeapon(bool on)
    {
        foreach (var effect in effectWeapon)
        {
            effect.SetActive(on);
        }
    }

    public Vector3 PosTarget()
    {
        return victim ? victim.transform.position : target.position;
    }

    public void RandomState(string nameState)
    {
        spAnimator.GetComponent<Animator>().Play(nameState);
    }

    void OnMoveDone()
    {
        transform.SetParent(target, true);
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        GameManager.Instance.PieceObj[to] = transform;
        GameManager.Instance.PieceObj[from] = null;
        Idle();
        GameManager.Instance.OnMoveComplete(from, to);
    }
}

/// <summary>
/// The six piece models of one army.
/// </summary>
[System.Serializable]
public class PieceSet
{
    public Transform King;
    public Transform Queen;
    public Transform Rook;
    public Transform Knight;
    public Transform Bishop;
    public Transform Pawn;
}

/// <summary>
/// Order of the part strings in the sparepart data (field 8 + value).
/// </summary>
public enum TypePiece
{
    King,
    Queen,
    Rook,
    Knight,
    Bishop,
    Pawn
}

[System.Serializable]
public class StateElement
{
    public string name;
    public AudioClip clip;
}

[System.Serializable]
public class EffectElement
{
    public string name;
    public GameObject effect;
    public bool spawler;
    public bool setParent;
    public float timeDestroy;
    public bool alowAudio;
}
#endregion
