/*
 * Keeps the current language code in a static field and reads localized strings for it through
 * AY_Data, registering a "Data/<language>" resource category under that code before the first
 * lookup and again on every language change. One GetText overload returns the raw string; the
 * other formats it with extra arguments.
 */
using RalbeVex.Public;

public abstract class AY_Localization
{
    protected AY_Localization() { }

    private static string language = "en";
    public static string Language {
        get { return language; }
        set { language = value; }
    }


    private static bool init = false;
    public static void InitLanguage() {
        init = true;
        string resourceCat = "Data/" + Language;
        AY_Data.AddResourceCategory(Language, resourceCat);
    }

    public static string GetText(string key, params string[] dyncStrings) {
        if (!init) {
            InitLanguage();
        }

        // The cast selects the string overload with a null default. A missing key therefore comes
        // back as "Unknow{0}", and Format fills that placeholder with the first dynamic string.
        string str = GetText(key, (string)null);
        return string.Format(str, dyncStrings);
    }

    public static string GetText(string key, string def = null) {
        if (!init) {
            InitLanguage();
        }

        string str = AY_Data.GetString(Language, key, def);
        if (string.IsNullOrEmpty(str)) {
            str = "Unknow{0}";
        }

        return str;
    }

    /// <summary>
    /// 切换语言.
    /// </summary>
    public static void ChangeLanguage(string language) {
        // The Language setter alone registers nothing; only this method and InitLanguage add the
        // resource category for a code.
        Language = language;
        string strLanguageRes = "Data/" + Language;
        AY_Data.AddResourceCategory(Language, strLanguageRes);

        OnLanguageChanged();
    }

    /// <summary>
    /// 语言切换的回调.
    /// </summary>
    private static void OnLanguageChanged() {
    }

}
