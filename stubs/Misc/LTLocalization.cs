// Stand-in for the localization plug-in (LTLocalization): keeps the language chosen by the game.
using UnityEngine;

public static class LTLocalization
{
    static LTLocalization()
    {
        Engine.Resetting += () => Language = SystemLanguage.Chinese;
    }

    public static SystemLanguage Language { get; private set; } = SystemLanguage.Chinese;

    public static void ManualSetLanguage(SystemLanguage language)
    {
        Language = language;
    }
}
