using System;

namespace Brasatro.Talsavio.Licensing.Licensevalidation.Storage
{
    /// <summary>
    /// One licence record of the licence database: the host assembly it belongs to, its key and where it is kept.
    /// </summary>
    [Serializable]
    public class LicenseObject
    {
        public string HostAssembly { get; set; }

        public string LicenseFileID { get; set; }

        public string LicenseKey { get; set; }

        public string LicenseServiceSettingsPath { get; set; }

        public string RegistryStoragePath { get; set; }

        public string ValidationKey { get; set; }

        public string LicenseServer { get; set; }
    }
}
