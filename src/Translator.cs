using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's texts by key, read from the language file "Language/English" (KEY=text lines).
/// </summary>
public static class Translator
{
    static Dictionary<string, string> texts;

    static Dictionary<string, string> Texts
    {
        get
        {
            if (texts == null)
            {
                texts = new Dictionary<string, string>();
                TextAsset txt = Resources.Load<TextAsset>("Language/English");
                foreach (string line in txt.text.Split('\n'))
                {
                    int cut = line.IndexOf('=');
                    if (cut > 0)
                    {
                        texts[line.Substring(0, cut).Trim()] = line.Substring(cut + 1).Trim();
                    }
                }
            }
            return texts;
        }
    }

    /// <summary>
    /// An unknown key gives the key itself.
    /// </summary>
    public static string Text(string key)
    {
        string text;
        return Texts.TryGetValue(key, out text) ? text : key;
    }

    public static bool ContainKey(string key)
    {
        return Texts.ContainsKey(key);
    }
}
