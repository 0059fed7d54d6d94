// Stand-in for the product's hidden string tables (strings read by number).
// It holds no text and decodes nothing: every id gives a distinct neutral placeholder such as "#5115",
// so that lookups by id stay apart. Each class below is one name under which the product's code reads a table.

/// <summary>String table read by the licence program (008).</summary>
public static class EmbeddedResourceLoader
{
    public static string GetString(int id)
    {
        return "#" + id;
    }
}

/// <summary>String table read by the shared library's exceptions (003).</summary>
public static class StringResolver
{
    public static string GetString(int id)
    {
        return EmbeddedResourceLoader.GetString(id);
    }
}

/// <summary>String table read by the AutoCAD plug-in (001) under two names.</summary>
public static class ResourceStrings
{
    public static string GetString(int id)
    {
        return EmbeddedResourceLoader.GetString(id);
    }

    public static string RESX_GetString(int id)
    {
        return EmbeddedResourceLoader.GetString(id);
    }
}

/// <summary>String table read by the AutoCAD plug-in's R220 clash labels (002).</summary>
public static class SettingKeys
{
    public static string GetString(int id)
    {
        return EmbeddedResourceLoader.GetString(id);
    }
}

namespace AppSupport
{
    /// <summary>String table read by the shared library's review model and comments (004).</summary>
    public static class StringTable
    {
        public static string GetText(int id)
        {
            return EmbeddedResourceLoader.GetString(id);
        }
    }
}
