// Stand-in for cmsCryptoLicense, the commercial licence engine that InternalLicenseValidation wraps (no registry serves it).
// It keeps what it is given (paths, keys, storage mode) and refuses every licence and every licence-server call:
// its status starts and stays non-valid. It has no key format and makes no keys.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace Brasatro.Talsavio.Licensing.Licensevalidation
{
    public enum StorageMode
    {
        File,
        Registry,
        Assembly
    }

    [Flags]
    public enum LicenseStatus
    {
        E_FULL = 0,
        E_EVAL = 0,
        E_NETWORK_USER_LOCKED = 1,
        E_ADMIN_LOCKED = 2,
        E_EVAL_EXPIRED = 4,
        E_NETWORK_ADMIN_LOCKED = 8,
        E_NETWORK_FULL = 16,
        E_NOT_FLOATING = 32,
        E_TIMED = 64,
        E_TIMED_EXPIRED = 128,
        E_NOT_ACTIVE = 256,
        E_NOT_LICENSED = 512,
        E_NOT_VALID_LICENSE = 1024,
        E_INVALID_ACTIVATION = 2048
    }

    public class cmsCryptoLicense : IDisposable
    {
        public Assembly _AssemblyToValidate;
        private LicenseStatus _status = LicenseStatus.E_NOT_LICENSED;

        public cmsCryptoLicense()
        {
        }

        public cmsCryptoLicense(string sKeyValidation)
        {
            KeyValidation = sKeyValidation;
        }

        public string KeyValidation { get; set; }
        public AssemblyName AssemblyName { get; set; }
        public StorageMode StorageMode { get; set; }
        public string FileStoragePath { get; set; }
        public string RegistryStoragePath { get; set; }
        public string AssemblyStoragePath { get; set; }
        public string LicenseServer { get; set; }
        public string LicenseServiceSettingsPath { get; set; }
        public string LicenseKey { get; set; }
        public InternalLicenseValidation InternalLicenseValidation { get; set; }

        public LicenseStatus IntIsLicenseValid
        {
            get { return _status; }
        }

        public bool HasValidLicense
        {
            get { return false; }
        }

        public bool IsTimedLicense
        {
            get { return false; }
        }

        public bool IsFloatingLicense
        {
            get { return false; }
        }

        public bool HasUserData
        {
            get { return false; }
        }

        public int RemainingDays
        {
            get { return 0; }
        }

        public int MaxUsageDays
        {
            get { return 0; }
        }

        public int MaxCount
        {
            get { return 0; }
        }

        public short NumberOfUsers
        {
            get { return 0; }
        }

        public long LicenseID
        {
            get { return 0; }
        }

        public DateTime LicenseActivationDate
        {
            get { return DateTime.MinValue; }
        }

        public string AllowedDomains
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Reads the licence from the file store when there is one, and refuses it: no licence found, or not valid.
        /// </summary>
        public bool ValidateLicenseContents()
        {
            if (StorageMode == StorageMode.File && File.Exists(FileStoragePath))
            {
                LicenseKey = File.ReadAllText(FileStoragePath).Trim();
            }
            _status = string.IsNullOrEmpty(LicenseKey) ? LicenseStatus.E_NOT_LICENSED : LicenseStatus.E_NOT_VALID_LICENSE;
            return false;
        }

        /// <summary>
        /// Writes the licence key to the file store; the other stores are the engine's own and are not kept here.
        /// </summary>
        public bool WriteLicenseContents()
        {
            if (StorageMode != StorageMode.File || string.IsNullOrEmpty(FileStoragePath))
            {
                return false;
            }
            File.WriteAllText(FileStoragePath, LicenseKey ?? string.Empty);
            return true;
        }

        public bool IsLicensedFor(int iFeatureID, bool bConsiderHigherFeatures)
        {
            return false;
        }

        public bool IsFreeTrialLicense()
        {
            return false;
        }

        public int GetCurrentCount()
        {
            return 0;
        }

        public Hashtable GetUserData(string sName)
        {
            return new Hashtable();
        }

        /// <summary>
        /// A code for this machine, from its name, as a licence request carries it.
        /// </summary>
        public string GetMachineCode()
        {
            using (SHA1 sha = SHA1.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName));
                return BitConverter.ToString(hash, 0, 8).Replace("-", string.Empty);
            }
        }

        public string ConsumeLicenseWebService(string sMethodName, string[] saParameterNames, string[] saParameterValues)
        {
            throw new LicensingException() { LicenseMessage = "The licence server refused the request." };
        }

        public LicensingException CreateLicenseMessage(LicenseStatus _Status)
        {
            return new LicensingException() { LicenseMessage = InternalLicenseValidation?.StatusToString(_Status) };
        }

        public void SetToUnChecked()
        {
            _status = LicenseStatus.E_NOT_LICENSED;
        }

        public void Dispose()
        {
        }
    }
}
