/*
 * On-screen debug log: a singleton whose Print adds lines to a UI Text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DebugController : MonoBehaviour {

    public static DebugController Instance;

    public Text text;

    private void Awake()
    {
        if (!Instance)
        {
            Instance = this;
        }
    }
    public void Print(string str)
    {
        // Each entry is preceded by a newline, so an empty text starts with a blank line.
        text.text += "\n" + str;
    }

    IEnumerator Fps()
    {
        while (true)
        {
            yield return new WaitForSeconds(1.0f);
        }
    }
}
