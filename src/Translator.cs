/*
 * Reads the English text asset's key=value lines into a dictionary on the first lookup, then
 * answers each key from it, falling back to the key itself.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game's texts by key, in English from Resources/Languages/English.
/// </summary>
public static class Translator
{
    // No language switch is called in this code.
    public static System.Action<string> LanguageChanged;

    private static Dictionary<string, string> texts;

    public static string GetValidatedString(string key)
    {
        if (texts == null)
        {
            texts = new Dictionary<string, string>();
            TextAsset asset = Resources.Load<TextAsset>("Languages/English");
            foreach (string line in asset.text.Split('\n'))
            {
                int separator = line.IndexOf('=');
                // Lines without '=', or starting with it, are skipped; a repeated key keeps its
                // last value, and TrimEnd drops a Windows '\r', so "play=Play\r" maps "play" to
                // "Play".
                if (separator > 0)
                    texts[line.Substring(0, separator)] = line.Substring(separator + 1).TrimEnd('\r');
            }
        }

        string text;
        if (texts.TryGetValue(key, out text))
            return text;

        Debug.LogError("[Translator] no English text for key " + key);
        // A missing key comes back as its own text.
        return key;
    }
}
