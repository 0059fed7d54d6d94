namespace Brasatro.Talsavio.CMSGlobal.DirectoryUtilities
{
    /// <summary>
    /// A sub-folder of a root folder, created when asked, and a file name in it; ToString gives the path.
    /// </summary>
    public class Directory
    {
        private readonly string path;

        public Directory(string sSubFolder, string sRootFolder, string sFileName, bool bCreate)
        {
            string folder = System.IO.Path.Combine(sRootFolder, sSubFolder);
            if (bCreate)
            {
                System.IO.Directory.CreateDirectory(folder);
            }
            path = System.IO.Path.Combine(folder, sFileName);
        }

        public override string ToString()
        {
            return path;
        }
    }
}
