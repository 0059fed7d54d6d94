using System.Data.SqlClient;

namespace Brasatro.Talsavio.Autocad.AutoCAD.Projectwise.Database
{
    /// <summary>
    /// The ProjectWise document lookup: where a file lies on the server, its folder in the project and the folder it is
    /// copied to. One shared connection, whose connection string the caller sets before each lookup.
    /// </summary>
    public static class pwDatabase
    {
        public static readonly SqlConnection pwConnectionString = new SqlConnection();

        /// <summary>
        /// Looks the file up by name; every part is empty when the document is not found.
        /// </summary>
        public static void GetProjectwisePath(string sFileName, out string sServerPath, out string sFolderInProject, out string sCopyFolder)
        {
            sServerPath = sFolderInProject = sCopyFolder = "";
            using (var connection = new SqlConnection(pwConnectionString.ConnectionString))
            using (var command = new SqlCommand("SELECT ServerPath, FolderInProject, CopyFolder FROM Documents WHERE FileName = @FileName", connection))
            {
                command.Parameters.AddWithValue("@FileName", sFileName);
                connection.Open();
                using (var reader = command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        sServerPath = reader[0] as string ?? "";
                        sFolderInProject = reader[1] as string ?? "";
                        sCopyFolder = reader[2] as string ?? "";
                    }
                }
            }
        }
    }
}
