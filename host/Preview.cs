using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The animation preview scene: one piece whose model carries TestAnimator, and the Test buttons
/// that play its states.
/// </summary>
public static class Preview
{
    public static void Build()
    {
        var root = new GameObject("Preview");
        root.SetActive(false);
        var piece = new GameObject("Piece");
        piece.transform.SetParent(root.transform, false);
        piece.AddComponent<Piece>().effectWeapon = new List<GameObject>();
        Scenes.Fill(piece.AddComponent<SparepartController>());
        var model = new GameObject("Model");
        model.transform.SetParent(piece.transform, false);
        model.AddComponent<Animator>();
        Scenes.Fill(model.AddComponent<SupportAnimator>());
        model.AddComponent<TestAnimator>().stateElement = new List<StateElement>();
        root.AddComponent<Test>();
        root.SetActive(true);
    }
}
