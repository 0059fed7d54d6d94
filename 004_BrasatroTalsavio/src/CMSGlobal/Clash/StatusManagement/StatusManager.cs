namespace Brasatro.Talsavio.CMSGlobal.Clash.StatusManagement
{
    public static class StatusManager
    {
        /// <summary>
        /// The text of the balloon that tells of a new version.
        /// </summary>
        public static string GetUpdateMessage()
        {
            return "New version of Talsavio Clash has been detected";
        }
    }
}
