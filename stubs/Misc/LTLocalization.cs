// Stand-in for the localization plug-in (LTLocalization): keeps the language chosen by the game, and its text
// component shows a label's entry in that language. The entries are the plug-in's data, read from the host's
// localization.csv (key,中文,English a line).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class LTLocalization
{
    static Dictionary<string, string[]> entries;

    static LTLocalization()
    {
        Engine.Resetting += () => Language = SystemLanguage.Chinese;
    }

    public static SystemLanguage Language { get; private set; } = SystemLanguage.Chinese;

    public static string DataPath => Path.Combine(AppContext.BaseDirectory, "localization.csv");

    public static void ManualSetLanguage(SystemLanguage language)
    {
        Language = language;
    }

    public static string GetText(string key)
    {
        if (entries == null)
        {
            entries = new Dictionary<string, string[]>();
            foreach (var row in File.ReadAllLines(DataPath).Select(line => line.Split(','))) entries[row[0]] = row;
        }
        return entries[key][Language == SystemLanguage.English ? 2 : 1];
    }
}

// The plug-in's text component: its object's Text shows the entry for key, on start and on TextLocalizationChange.
public class LocalizationText : MonoBehaviour
{
    public string key;

    void Start() => TextLocalizationChange();

    void TextLocalizationChange() => GetComponent<Text>().text = LTLocalization.GetText(key);
}
