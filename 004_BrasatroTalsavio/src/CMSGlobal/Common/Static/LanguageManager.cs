using System.Globalization;

namespace Brasatro.Talsavio.CMSGlobal.Common.Static
{
    /// <summary>
    /// The language of the palette's texts and their lookup by key. No table of translated texts ships with the
    /// library, so a key stands for its own text in every language.
    /// </summary>
    public static class LanguageManager
    {
        public static string CurrentLanguage { get; set; } = CultureInfo.CurrentUICulture.Name;

        public static string GetString(string sLanguage, string sKey, bool bUseDefault)
        {
            return sKey;
        }
    }
}
