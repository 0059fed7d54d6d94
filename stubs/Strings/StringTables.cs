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
