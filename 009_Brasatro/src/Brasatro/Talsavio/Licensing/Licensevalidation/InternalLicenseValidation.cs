/*
 * Wraps one cmsCryptoLicense instance and exposes its license state, storage locations and server
 * settings, most of them as properties that read or write straight through to that instance.
 * License records live in a LicenseObjects store, keyed by host assembly. The Load overloads find
 * the record for a validation key and assembly, write its key to a temporary file, validate that
 * file and then delete it. SaveFile and Save write records back to the store, or hand the data to
 * an exported register.exe that runs as its own process. InitializeLicense turns a validation
 * result into a user-facing message or throws LicensingException. The registration and About
 * windows are built here, and their events are relayed to this class's own events.
 * SaveFile(string), Save(7 arguments) and Load(string, Assembly) each replace _cmsCryptoLicense
 * with a new instance, so values set on the earlier instance no longer apply after they run.
 */
using Brasatro.Talsavio.Licensing.Licensevalidation.Events;
using Brasatro.Talsavio.Licensing.Licensevalidation.Storage;
using Brasatro.Talsavio.Licensing.Licensevalidation.Windows;
using Brasatro.Talsavio.Licensing.Licensevalidation.Windows.ViewModel;
using EmbeddedResources;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace Brasatro.Talsavio.Licensing.Licensevalidation
{
    /// <summary>
    /// The fixed Guid gives the class a stable identity when it is exposed through COM interop.
    /// </summary>
    [Guid("B0A0F327-D951-431E-BFC1-563103366ED8")]
    public class InternalLicenseValidation
    {
        /// <summary>
        /// Appended to USERPROFILE to form the data source in InitializeLicense(string, Assembly).
        /// It is internal static rather than const, so code in the same assembly can change it
        /// before that call.
        /// </summary>
        internal static string C_SLICENSEDATABASEFILE = "LicenseDatabase.xml";
        /// <summary>
        /// Backing field for ActiveFeature; the property stores and returns it without any other
        /// processing.
        /// </summary>
        private ApplicationFeatures _afActiveFeature;

        private const string C_LICENSETABLENAME = "'{16E40E1C-8845-40D5-9AC4-07ADBACBFD24}'";

        /// <summary>
        /// Set from _LicenseObjects.LicenseObjectCollection by the Load overloads and by the
        /// key-and-assembly constructor. Save(7 arguments) reads and indexes it, so one of those
        /// must have run first.
        /// </summary>
        private LicenseObjectCollection _LicenseObjectCollection;
        /// <summary>
        /// Holds the records that matched the last ReadLicenseData call. Save(7 arguments) checks
        /// its Count, so it stays null until Load or SaveFile() has run. If it is null, that check
        /// throws and the surrounding catch ends the save with no effect.
        /// </summary>
        private ObservableCollection<LicenseObject> _LicenseDataTable;

        public string _sLicenseServer;

        /// <summary>
        /// The license engine that nearly every member forwards to. Because it is replaced in
        /// several methods, a reference taken from this public field earlier may point to an
        /// instance this object no longer uses.
        /// </summary>
        public cmsCryptoLicense _cmsCryptoLicense;
        /// <summary>
        /// Starts empty and is filled only in InitializeLicense(string, Assembly).
        /// </summary>
        private string C_CONNECTIONSTRING = string.Empty;
        /// <summary>
        /// Created eagerly, so Load() recreates it only if something has set it to null.
        /// </summary>
        private LicenseObjects _LicenseObjects = new LicenseObjects();
        /// <summary>
        /// Collects the scheme, host, path and port set through IsLicenseServerSecure and
        /// LicenseServerPort. Each of those setters rebuilds LicenseServer from the whole builder.
        /// As a result, a URL assigned directly through LicenseServer is overwritten the next time
        /// either of them is set.
        /// </summary>
        private UriBuilder _ServiceURLBuilder = new UriBuilder();
        private short iNumberofUsers = 10;

        #region constructors

        /// <summary>
        /// Creates an engine with no validation key. The key, host assembly and storage paths must
        /// be set through properties before any validation.
        /// </summary>
        public InternalLicenseValidation()
        {
            _cmsCryptoLicense = new cmsCryptoLicense();
        }

        /// <summary>
        /// Only builds the engine with the given key. Nothing is loaded or validated until a Load
        /// or InitializeLicense call.
        /// </summary>
        public InternalLicenseValidation(string sValidationKey)
        {
            _cmsCryptoLicense = new cmsCryptoLicense(sValidationKey);
        }

        /// <summary>
        /// Loads from the registry path and settings path given. The bool from Load is not kept, so
        /// callers read IsLicenseValid or Status afterwards to learn the outcome.
        /// </summary>
        public InternalLicenseValidation(Assembly _assy, string sStoragePath, string sSettingsPath)
        {
            _cmsCryptoLicense = new cmsCryptoLicense();
            // HostAssembly is assigned before Load, so the assembly is already on the engine when
            // validation runs.
            HostAssembly = _assy;
            bool bIsLoaded = Load(sStoragePath, sSettingsPath);
            // The back-reference is set only after the first validation. StatusExceptionMessage
            // returns an empty string for as long as it is unset.
            _cmsCryptoLicense.InternalLicenseValidation = this;
        }

        /// <summary>
        /// Loads the store and reads the records matching this key and assembly. The first match's
        /// key goes through a temporary file under the user's AppData folder and is validated
        /// there. The outer catch swallows every failure, so this constructor never throws.
        /// </summary>
        public InternalLicenseValidation(string sValidationKey, Assembly _Assembly)
        {
            try
            {
                _cmsCryptoLicense = new cmsCryptoLicense(sValidationKey);
                _cmsCryptoLicense._AssemblyToValidate = _Assembly;
                // Set to true before anything is loaded, so it stays true when no record matches.
                // Only the inner catch below sets it to false.
                IsLicenseInitialized = true;
                LicenseObjects.Load();
                _LicenseObjectCollection = _LicenseObjects.LicenseObjectCollection;

                // Only the first matching record, index 0, is used below.
                var _LicenseDataRows = LicenseObjects.LicenseObjectCollection.ReadLicenseData(sValidationKey, _Assembly);
                if (_LicenseDataRows.Count > 0)
                {
                    try
                    {
                        // Gives %USERPROFILE%\AppData\<LicenseFileID>, a file placed directly in
                        // AppData and not in its Local or Roaming subfolders.
                        _cmsCryptoLicense.FileStoragePath =
                            Environment.GetEnvironmentVariable("USERPROFILE") + @"\" + "AppData" + @"\" +
                            _LicenseDataRows[0].LicenseFileID;
                        _cmsCryptoLicense.LicenseServer = _LicenseDataRows[0].LicenseServer;
                        _cmsCryptoLicense.LicenseServiceSettingsPath =
                            _LicenseDataRows[0].LicenseServiceSettingsPath;
                        // The stored key is written just before ValidateLicenseContents and
                        // deleted just after. If validation throws, the Delete is skipped, the
                        // file remains, and the catch marks the license as not initialized.
                        File.WriteAllText(_cmsCryptoLicense.FileStoragePath, _LicenseDataRows[0].LicenseKey);
                        var bIsLoaded = _cmsCryptoLicense.ValidateLicenseContents();
                        File.Delete(_cmsCryptoLicense.FileStoragePath);
                        IsLicenseInitialized = true;
                    }
                    catch
                    {
                        IsLicenseInitialized = false;
                    }
                }
            }
            catch
            {
            }
        }

        #endregion constructors

        #region Events

        /// <summary>
        /// Raised only by _Registration_OnLicenseRequested, when a registration window created by
        /// ShowRegistrationWindow raises its own event.
        /// </summary>
        public event LicenseEventHandler OnLicenseRequested;

        /// <summary>
        /// Raised only by _Registration_OnLicenseLoaded, relaying the same event from a
        /// registration window.
        /// </summary>
        public event LicenseEventHandler OnLicenseLoaded;

        #endregion Events

        #region Properties

        public ApplicationFeatures ActiveFeature
        {
            get { return _afActiveFeature; }
            set
            {
                _afActiveFeature = value;
            }
        }

        public LicenseObjects LicenseObjects
        {
            get { return _LicenseObjects; }
        }

        /// <summary>
        /// Assigned only by the key-and-assembly constructor. It stays false for objects built any
        /// other way unless a caller sets it.
        /// </summary>
        public Boolean IsLicenseInitialized { get; set; }

        /// <summary>
        /// Gets or sets the validation key.
        /// </summary>
        /// <value>
        /// The validation key.
        /// </value>
        public String ValidationKey
        {
            // The key is stored on the engine. After Load(string, Assembly) or Save(7 arguments)
            // swap engines, this returns the key passed to those methods.
            get
            {
                return _cmsCryptoLicense.KeyValidation;
            }
            set
            {
                _cmsCryptoLicense.KeyValidation = value;
            }
        }

        public String AllowedDomains
        {
            get { return _cmsCryptoLicense.AllowedDomains; }
        }

        #endregion Properties

        #region methods

        /// <summary>
        /// Writes the embedded register.exe bytes into sFolder and returns the full path. On any
        /// failure, such as a missing folder or a locked file, it returns an empty string, and
        /// starting a process with that empty name then fails in the Save overloads.
        /// </summary>
        public string ExportRegisterExe(string sFolder)
        {
            try
            {
                File.WriteAllBytes(sFolder + "\\" + "register.exe", LicenseResources.Register);
                return sFolder + "\\" + "register.exe";
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }


        public void WriteDatabase()
        {

        }

        /// <summary>
        /// Passes the method name and the parallel name and value arrays to the engine. Any
        /// exception yields an empty string, so callers cannot tell a failure apart from an empty
        /// reply.
        /// </summary>
        public string QueryWebService(string sMethodName, string[] saParamaterNames, string[] saParamaterValues)
        {
            try
            {
                return _cmsCryptoLicense.ConsumeLicenseWebService(sMethodName, saParamaterNames, saParamaterValues);
            }
            catch (Exception ex)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns true only when the engine reports HasValidLicense and IsLicensedFor agrees.
        /// bConsiderHigherFeatures is passed through unchanged. Exceptions leave the result false.
        /// </summary>
        public bool CheckIfFeatureIsValid(int iFeatureID, bool bConsiderHigherFeatures)
        {
            bool bIsCorrectFeature = false;
            try
            {
                if (_cmsCryptoLicense.HasValidLicense)
                {
                    bIsCorrectFeature = _cmsCryptoLicense.IsLicensedFor(iFeatureID, bConsiderHigherFeatures);
                }
                else
                {
                    bIsCorrectFeature = false;
                }
            }
            catch
            {
            }
            return bIsCorrectFeature;
        }

        #endregion methods

        #region Properties

        /// <summary>
        /// Unlike ActivationsAreFloating, which reads the same value, this getter has no try block,
        /// so engine exceptions reach the caller.
        /// </summary>
        public bool IsFloatingLicense
        {
            get { return _cmsCryptoLicense.IsFloatingLicense; }
        }
        /// <summary>
        /// Gets the machine code.
        /// </summary>
        /// <value>
        /// The machine code.
        /// </value>
        public String LocalMachineCodeString
        {
            get
            {
                try
                {
                    return _cmsCryptoLicense.GetMachineCode();
                }
                catch
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Delegates to SetToUnChecked, which puts the engine back into its unchecked state.
        /// </summary>
        public void ResetStatus()
        {
            _cmsCryptoLicense.SetToUnChecked();
        }

        public long LicenseID
        {
            get { return _cmsCryptoLicense.LicenseID; }
        }

        /// <summary>
        /// DateTime.ToBinary packs the ticks and the DateTimeKind into one long.
        /// DateTime.FromBinary turns the value back into the same date.
        /// </summary>
        public long ActivationDateCode
        {
            get { return _cmsCryptoLicense.LicenseActivationDate.ToBinary(); }
        }

        /// <summary>
        /// Returns the engine's "UserData" table, or null on failure. InitializeLicense and Save
        /// index it for "Company", "ExpirationDate" and "License" without a null check, so a null
        /// here surfaces as a NullReferenceException in those callers.
        /// </summary>
        public System.Collections.Hashtable UserData
        {
            get
            {
                try
                {
                    return _cmsCryptoLicense.GetUserData("UserData");
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns false instead of throwing when the engine fails.
        /// </summary>
        public bool HasUserData
        {
            get
            {
                try
                {
                    return _cmsCryptoLicense.HasUserData;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// A local auto-property that is not forwarded. The path setters below change the engine's
        /// StorageMode, not this one.
        /// </summary>
        public StorageMode StorageMode { get; set; }

        public String EvaluationServer { get; set; }

        /// <summary>
        /// Gets or sets the host assembly.
        /// </summary>
        /// <value>
        /// The host assembly.
        /// </value>
        public System.Reflection.Assembly HostAssembly
        {
            get
            {
                return (_cmsCryptoLicense._AssemblyToValidate);
            }
            set
            {
                // The value is stored before GetName is tried. A null value therefore still clears
                // the assembly, and the NullReferenceException from GetName is swallowed, leaving
                // AssemblyName unchanged.
                _cmsCryptoLicense._AssemblyToValidate = value;
                try
                {
                    _cmsCryptoLicense.AssemblyName = value.GetName();
                }
                catch (Exception ex)
                {
                }
            }
        }

        /// <summary>
        /// Gets or sets the file storage path.
        /// </summary>
        /// <value>
        /// The file storage path.
        /// </value>
        public String FileStoragePath
        {
            get
            {
                return _cmsCryptoLicense.FileStoragePath;
            }
            set
            {
                // Any non-empty path switches the engine to File mode. Null or empty stores the
                // path but leaves the mode as it was.
                _cmsCryptoLicense.FileStoragePath = value;
                if (!string.IsNullOrEmpty(value))
                {
                    _cmsCryptoLicense.StorageMode = StorageMode.File;
                }
            }
        }

        public String AssemblyStoragePath
        {
            get
            {
                return _cmsCryptoLicense.AssemblyStoragePath;
            }
            set
            {
                // Same pattern as FileStoragePath. Of the three storage-path setters, the last one
                // given a non-empty value decides the engine's mode.
                _cmsCryptoLicense.AssemblyStoragePath = value;
                if (!string.IsNullOrEmpty(value))
                {
                    _cmsCryptoLicense.StorageMode = StorageMode.Assembly;
                }
            }
        }

        public String RegistryStoragePath
        {
            get
            {
                return _cmsCryptoLicense.RegistryStoragePath;
            }
            set
            {
                // A non-empty path selects Registry mode. Load(string, string) goes through this
                // setter, so each call to it switches the engine to Registry mode.
                _cmsCryptoLicense.RegistryStoragePath = value;
                if (!string.IsNullOrEmpty(value))
                {
                    _cmsCryptoLicense.StorageMode = StorageMode.Registry;
                }
            }
        }

        /// <summary>
        /// Gets or sets the license file identifier.
        /// </summary>
        /// <value>
        /// The license file identifier.
        /// </value>
        public String LicenseFileID { get; set; }

        #endregion Properties

        #region Internal

        /// <summary>
        /// True only for E_EVAL, E_FULL and E_NETWORK_USER_LOCKED. Every other status, including
        /// combined flag values, gives false.
        /// </summary>
        public bool IsLicenseValid
        {
            get
            {
                if (_cmsCryptoLicense.IntIsLicenseValid == LicenseStatus.E_EVAL)
                    return true;
                if (_cmsCryptoLicense.IntIsLicenseValid == LicenseStatus.E_FULL)
                    return true;
                if (_cmsCryptoLicense.IntIsLicenseValid == LicenseStatus.E_NETWORK_USER_LOCKED)
                    return true;
                return false;
            }
        }

        public string LicenseDatabaseFile { get; set; }

        public bool IsEvaluationLicense
        {
            get
            {
                return _cmsCryptoLicense.IsFreeTrialLicense();
            }
        }

        public int NumberOfUsers
        {
            get
            {
                return _cmsCryptoLicense.NumberOfUsers;
            }
        }

        /// <summary>
        /// Gets or sets the license code.
        /// </summary>
        /// <value>
        /// The license code.
        /// </value>
        public String LicenseCode
        {
            get
            {
                try
                {
                    return _cmsCryptoLicense.LicenseKey;
                }
                catch
                {
                    return string.Empty;
                }
            }
            set { _cmsCryptoLicense.LicenseKey = value; }
        }

        public int LicenseServerPort
        {
            get
            {
                // Ports above 1024, other than 80, are returned as set. For example, 8080 returns
                // 8080.
                if (_ServiceURLBuilder.Port != 80)
                {
                    if (_ServiceURLBuilder.Port > 1024)
                        return _ServiceURLBuilder.Port;
                }

                // Any other port, such as 80, 443, 1024 or the builder's default, is replaced by
                // 7473 and returned. The builder keeps 7473 for later rebuilds, but LicenseServer
                // itself is not updated by this getter.
                return _ServiceURLBuilder.Port = 7473;
            }
            set
            {
                // UriBuilder.Port rejects values below -1 or above 65535 with
                // ArgumentOutOfRangeException, and then LicenseServer is not rebuilt.
                _ServiceURLBuilder.Port = value;
                _cmsCryptoLicense.LicenseServer = _ServiceURLBuilder.Uri.AbsoluteUri;

            }
        }

        public String LicenseServer
        {
            get
            {
                return _cmsCryptoLicense.LicenseServer;
            }
            set
            {
                // Does not touch _ServiceURLBuilder, so a later LicenseServerPort or
                // IsLicenseServerSecure assignment replaces this URL with the builder's.
                _cmsCryptoLicense.LicenseServer = value;

            }
        }

        public short UserCount
        {
            get
            {
                try
                {
                    return _cmsCryptoLicense.NumberOfUsers;
                }
                catch
                {
                    // Falls back to 10 users when the engine throws.
                    return 10;
                }
            }
            set { iNumberofUsers = value; }
        }

        public bool ActivationsAreFloating
        {
            get
            {
                try
                {
                    return _cmsCryptoLicense.IsFloatingLicense;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns -1 when the engine throws, so callers can tell failure apart from a real count
        /// of zero or more.
        /// </summary>
        public int MaxActivations
        {
            get
            {
                try
                {
                    return _cmsCryptoLicense.MaxCount;
                }
                catch
                {
                    return -1;
                }
            }
        }

        /// <summary>
        /// Returns -1 on failure, like MaxActivations.
        /// </summary>
        public int CurrentActivationCount
        {
            get
            {
                try
                {
                    return _cmsCryptoLicense.GetCurrentCount();
                }
                catch
                {
                    return -1;
                }
            }
        }

        /// <summary>
        /// Only trial licenses can expire here, and only when RemainingDays is exactly 0. Non-trial
        /// licenses always report false.
        /// </summary>
        public bool EvaluationExpired
        {
            get
            {
                if (_cmsCryptoLicense.IsFreeTrialLicense())
                    return _cmsCryptoLicense.RemainingDays == 0;
                else
                    return false;
            }
        }

        public int RemainingUsageDays
        {
            get { return _cmsCryptoLicense.RemainingDays; }
        }

        public int MaxUsageDays
        {
            get
            {
                // Untimed licenses report 0 instead of the engine's value.
                if (_cmsCryptoLicense.IsTimedLicense)
                    return (_cmsCryptoLicense.MaxUsageDays);
                else
                    return 0;
            }
        }

        public String StatusExceptionMessage
        {
            get
            {
                // Empty until the engine has a back-reference to this object. That reference is
                // set by the assembly-and-paths constructor, SaveFile(string), Save(7 arguments)
                // and Load(string, Assembly).
                if (_cmsCryptoLicense.InternalLicenseValidation != null)
                {
                    // When the engine has a message for the current status, the mapped Status text
                    // is returned instead. Otherwise the engine's own null or empty message is
                    // returned, which costs a second CreateLicenseMessage call.
                    if (!string.IsNullOrEmpty(_cmsCryptoLicense.CreateLicenseMessage(_cmsCryptoLicense.IntIsLicenseValid).Message))
                        return (Status);
                    else return _cmsCryptoLicense.CreateLicenseMessage(_cmsCryptoLicense.IntIsLicenseValid).Message;
                }
                else
                    return string.Empty;
            }
        }

        public String Status
        {
            get
            {
                // Converts the engine's raw status through StatusToString, so only the exact
                // combinations listed there give a specific text.
                return (StatusToString(_cmsCryptoLicense.IntIsLicenseValid));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is license server secure.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is license server secure; otherwise, <c>false</c>.
        /// </value>
        public bool IsLicenseServerSecure
        {
            get
            {
                return (_cmsCryptoLicense.LicenseServer.StartsWith("https://"));
            }
            set
            {
                // True selects https and false selects http. The scheme takes effect on the next
                // rebuild, which happens at the end of this setter.
                _ServiceURLBuilder.Scheme = value ? "https://" : "http://";
                if (value == true)
                {
                    // Host localhost and path LicenseValidationServices are filled in only when no
                    // server is set. The LicenseServerPort setter already writes a URL, so setting
                    // the port first makes LicenseServer non-empty and these defaults are then
                    // skipped.
                    if (string.IsNullOrEmpty(_cmsCryptoLicense.LicenseServer))
                    {
                        _ServiceURLBuilder.Host = "localhost";
                        _ServiceURLBuilder.Path = "LicenseValidationServices";
                    }
                }
                // Runs for both true and false, so any URL assigned directly through LicenseServer
                // is replaced by the builder's current pieces.
                _cmsCryptoLicense.LicenseServer = _ServiceURLBuilder.Uri.AbsoluteUri;
            }
        }

        /// <summary>
        /// Another name for LicenseServer. Save() passes it as the -u argument.
        /// </summary>
        public String LicenseServiceURL
        {
            get
            {
                return _cmsCryptoLicense.LicenseServer;
            }
            set
            {
                _cmsCryptoLicense.LicenseServer = value;
            }
        }

        public String LicenseServiceSettingsFilePath
        {
            get
            {
                return _cmsCryptoLicense.LicenseServiceSettingsPath;
            }
            set
            {
                _cmsCryptoLicense.LicenseServiceSettingsPath = value;
            }
        }

        #endregion Internal

        #region Database

        public void SaveFile()
        {
            // Looks up the records for the current key and host assembly, then builds a record
            // from the current properties. The record is keyed by the host assembly's file name
            // without extension, for example Tool for C:\App\Tool.exe.
            var sLicense = string.Empty;
            try
            {
                _LicenseDataTable = LicenseObjects.LicenseObjectCollection.ReadLicenseData(this.ValidationKey, this.HostAssembly);

                LicenseObject licObj = new LicenseObject();
                licObj.HostAssembly = Path.GetFileNameWithoutExtension(this.HostAssembly.Location);
                licObj.LicenseFileID = this.LicenseFileID;
                licObj.LicenseKey = this.LicenseCode;
                licObj.LicenseServiceSettingsPath = this.LicenseServiceSettingsFilePath;
                licObj.RegistryStoragePath = this.RegistryStoragePath;
                licObj.ValidationKey = this.ValidationKey;
                licObj.LicenseServer = this.LicenseServer;

                // When a matching record exists and DoesLicenseExist confirms it, only the
                // LicenseKey and LicenseServer of that stored entry are updated. Its settings and
                // registry paths keep their old values.
                if (_LicenseDataTable.Count > 0)
                {
                    if (LicenseObjects.LicenseObjectCollection.DoesLicenseExist(this.ValidationKey,
                        this.HostAssembly, licObj))
                    {
                        LicenseObjects.LicenseObjectCollection[licObj.HostAssembly].LicenseKey = this.LicenseCode;
                        LicenseObjects.LicenseObjectCollection[licObj.HostAssembly].LicenseServer =
                            this.LicenseServer;
                    }
                }
                else
                {
                    // With no match, the new record is added. An exception from Add, such as a
                    // duplicate key, is ignored.
                    try
                    {
                        LicenseObjects.LicenseObjectCollection.Add(licObj);
                    }
                    catch
                    {
                    }
                }

            }
            catch (Exception ex)
            {
            }
            finally
            {
                // The store is saved in finally, so it is written even when reading or updating
                // failed part way.
                LicenseObjects.Save<LicenseObjects>();
            }
        }

        #endregion Database

        #region Validation

        /// <summary>
        /// Saves the license.
        /// </summary>
        /// <param name="sFileName">Name of the s file.</param>
        public void SaveFile(string sFileName)
        {
            try
            {
                _cmsCryptoLicense = new cmsCryptoLicense(this.ValidationKey);
                _cmsCryptoLicense._AssemblyToValidate = System.Reflection.Assembly.LoadFrom(this.HostAssembly.Location);
                _cmsCryptoLicense.FileStoragePath = this.FileStoragePath;
                var bLoaded = _cmsCryptoLicense.ValidateLicenseContents();
                _cmsCryptoLicense.InternalLicenseValidation = this;
            }
            catch (Exception ex)
            {
            }
            // Switches whichever engine is now current to File mode at sFileName, even if
            // rebuilding the engine above failed, so WriteLicenseContents writes to that file.
            this.FileStoragePath = sFileName;
            try
            {
                var bSuccess = _cmsCryptoLicense.WriteLicenseContents();
            }
            catch (Exception ex)
            {
                // A LicensingException passes through as itself. Any other exception type fails
                // the cast and surfaces as InvalidCastException.
                throw ((LicensingException)ex);
            }
        }

        /// <summary>
        /// Records the given values in the in-memory collection (the store is not saved here),
        /// writes the entry's key to %USERPROFILE%\AppData\&lt;LicenseFileID&gt; and rebuilds the
        /// engine from sValidationKey and the assembly at sHostAssembly. The file name comes from
        /// the LicenseFileID property, not from the LicenseFileName argument. Every exception is
        /// swallowed.
        /// </summary>
        public void Save(string sHostAssembly, string LicenseFileName, string sLicenseServiceSettingsPath, string sRegistryStoragePath, string sLicenseServer, string sLicenseKey, string sValidationKey)
        {
            LicenseObject licObj = new LicenseObject();
            licObj.HostAssembly = sHostAssembly;
            licObj.LicenseFileID = LicenseFileName;
            licObj.LicenseKey = sLicenseKey;
            licObj.LicenseServiceSettingsPath = sLicenseServiceSettingsPath;
            licObj.RegistryStoragePath = sRegistryStoragePath;
            licObj.ValidationKey = sValidationKey;
            try
            {
                // With no matching records, the new record is added. With a match, only the key of
                // the entry indexed by sHostAssembly is refreshed from LicenseCode.
                if (_LicenseDataTable.Count > 0)
                {
                    if (_LicenseObjectCollection.DoesLicenseExist(this.ValidationKey,
                        this.HostAssembly, licObj))
                    {
                        _LicenseObjectCollection[licObj.HostAssembly].LicenseKey = this.LicenseCode;
                    }
                }

                else
                {
                    try
                    {
                        _LicenseObjectCollection.Add(licObj);
                    }
                    catch { }
                }

                using (var sw = new StreamWriter(Environment.GetEnvironmentVariable("USERPROFILE") + @"\" + "AppData" + @"\" + LicenseFileID))
                {
                    sw.WriteLine(_LicenseObjectCollection[licObj.HostAssembly].LicenseKey);
                }
                _cmsCryptoLicense = new cmsCryptoLicense(sValidationKey);
                _cmsCryptoLicense._AssemblyToValidate = System.Reflection.Assembly.LoadFrom(sHostAssembly);
                // Load(string, string) assigns its first argument to RegistryStoragePath, so the
                // entry's key becomes the registry path, and the engine switches to Registry mode
                // before validating.
                var bLoaded = Load(_LicenseObjectCollection[licObj.HostAssembly].LicenseKey, _LicenseObjectCollection[licObj.HostAssembly].LicenseServiceSettingsPath);
                _cmsCryptoLicense.InternalLicenseValidation = this;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Exports register.exe into the user profile folder, runs it with sArgs, waits for it to
        /// exit and deletes it. Every failure, including a failed start, is swallowed.
        /// </summary>
        public void Save(string sArgs)
        {
            try
            {
                System.Diagnostics.ProcessStartInfo psi = new ProcessStartInfo();
                psi.FileName = this.ExportRegisterExe(Environment.GetEnvironmentVariable("USERPROFILE"));
                Console.WriteLine(psi.FileName);
                Console.WriteLine(sArgs);
                // Blocks until a line arrives on standard input, or until input ends, before the
                // process starts.
                Console.ReadLine();
                psi.Arguments = sArgs;
                psi.Verb = "runas";
                psi.UseShellExecute = false;
                System.Diagnostics.Process p = new Process() { StartInfo = psi };
                p.Start();
                p.WaitForExit();
                File.Delete(psi.FileName);
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// Saves the license.
        /// </summary>
        public void Save()
        {
            // Unlike Save(string), nothing here is caught. A failed export, a null UserData or a
            // missing "License" entry throws to the caller, and the exported file is left in
            // place.
            System.Diagnostics.ProcessStartInfo psi = new ProcessStartInfo();
            psi.FileName = this.ExportRegisterExe(Environment.GetEnvironmentVariable("USERPROFILE"));
            // Builds: ValKey, the quoted host assembly path, then -f file path, -r registry path,
            // -s settings path, -u service URL and -c the license from UserData. QuoteArgument
            // wraps each value, and a null value becomes an empty quoted pair.
            psi.Arguments = "ValKey" + @" " + QuoteArgument(this.HostAssembly.Location) + " " + "-f" + " " + QuoteArgument(this.FileStoragePath) + " " + "-r" + " " + QuoteArgument(this.RegistryStoragePath) + " " + "-s" + " " + QuoteArgument(this.LicenseServiceSettingsFilePath) + " " + "-u" + " " + QuoteArgument(this.LicenseServiceURL) + " " + "-c" + " " + QuoteArgument(this.UserData["License"].ToString());
            Console.WriteLine(psi.FileName);
            Console.WriteLine(psi.Arguments);
            // Waits for a line of console input before the process starts, as in Save(string).
            var sl = Console.ReadLine();
            psi.Verb = "runas";
            psi.UseShellExecute = false;
            System.Diagnostics.Process p = new Process() { StartInfo = psi };
            var b = p.Start();
            p.WaitForExit();
            File.Delete(psi.FileName);
        }

        /// <summary>
        /// Quotes one value by the usual Windows argument-splitting rules. Backslashes stay literal
        /// unless a quote follows them. For example, a\"b becomes "a\\\"b", C:\a b\ becomes "C:\a
        /// b\\", and null becomes "".
        /// </summary>
        private static string QuoteArgument(string sValue)
        {
            var sb = new StringBuilder("\"");
            int iBackslashes = 0;
            foreach (char c in sValue ?? string.Empty)
            {
                if (c == '\\')
                {
                    // Backslashes are counted instead of written, because how many to emit depends
                    // on whether the next character is a quote.
                    iBackslashes++;
                    continue;
                }
                // Before a quote, each pending backslash is doubled and one more escapes the quote
                // itself. Before any other character, the backslashes are written unchanged.
                sb.Append('\\', c == '"' ? iBackslashes * 2 + 1 : iBackslashes);
                iBackslashes = 0;
                sb.Append(c);
            }
            // Trailing backslashes sit in front of the closing quote, so they are doubled to keep
            // that quote from being escaped.
            sb.Append('\\', iBackslashes * 2);
            return sb.Append('"').ToString();
        }

        /// <summary>
        /// Saves the license.
        /// </summary>
        public void SaveLicense()
        {
            try
            {
                // Writes through whichever storage mode the engine currently has. Exceptions
                // follow the same cast rule as SaveFile(string).
                _cmsCryptoLicense.WriteLicenseContents();
            }
            catch (Exception ex)
            {
                throw ((LicensingException)ex);
            }
        }

        public String InitializeLicense(string StoragePath)
        {
            // Paths starting with SOFTWARE\ are treated as registry keys, and existing files as
            // license files. Any other value leaves the engine's mode and paths unchanged. A null
            // path throws inside the try and is rethrown as LicensingException carrying that
            // message.
            var lEx = new LicensingException();
            try
            {
                if (StoragePath.StartsWith("SOFTWARE\\"))
                {
                    _cmsCryptoLicense.StorageMode = StorageMode.Registry;
                    _cmsCryptoLicense.RegistryStoragePath = StoragePath;
                }
                else if (System.IO.File.Exists(StoragePath))
                {
                    _cmsCryptoLicense.StorageMode = StorageMode.File;
                    _cmsCryptoLicense.FileStoragePath = StoragePath;
                }
            }
            catch (Exception ex)
            {
                lEx.LicenseMessage = ex.Message;
                throw lEx;
            }

            // Success requires ValidateLicenseContents to return true and the status to be the
            // enum's zero value. Validation sits outside the try, so its exceptions reach the
            // caller unwrapped, as do failures reading UserData.
            if (_cmsCryptoLicense.ValidateLicenseContents())
            {
                if (_cmsCryptoLicense.IntIsLicenseValid != 0)
                {
                    lEx.LicenseMessage = "No valid license is loaded.";
                    throw lEx;
                }
                else
                {
                    if (this._cmsCryptoLicense.IsFreeTrialLicense())
                    {
                        return "Evaluation license applied." + System.Environment.NewLine + "This license will expire on: " + this.UserData["ExpirationDate"].ToString();
                    }
                    else
                    {
                        return "Licensed to: " + System.Environment.NewLine + this.UserData["Company"].ToString();
                    }
                }
            }
            else
            {
                lEx.LicenseMessage = "No valid license is loaded.";
                throw lEx;
            }
        }

        public String InitializeLicense(string StoragePath, StorageMode _StorageMode)
        {
            // Always validates from the registry using the engine's current RegistryStoragePath,
            // whatever StoragePath and _StorageMode are.
            this._cmsCryptoLicense.StorageMode = StorageMode.Registry;
            this._cmsCryptoLicense.RegistryStoragePath = this.RegistryStoragePath;

            if (this._cmsCryptoLicense.ValidateLicenseContents())
            {
                // Success here depends on a non-empty Company entry rather than on the status
                // code. A null UserData or a missing entry throws a NullReferenceException to the
                // caller.
                if (string.IsNullOrEmpty(this.UserData["Company"].ToString()))
                {
                    var ex = new LicensingException();
                    ex.LicenseMessage = "No valid license is loaded.";
                    throw ex;
                }
                else
                {
                    if (this._cmsCryptoLicense.IsFreeTrialLicense())
                    {
                        // The trial message also names the licensee, unlike the one-argument
                        // overload.
                        return "Evaluation license applied." + System.Environment.NewLine + "This license will expire on: " + this.UserData["ExpirationDate"].ToString() + System.Environment.NewLine + "This application is Licensed to: " + this.UserData["Company"].ToString();
                    }
                    else
                    {
                        return "Licensed to: " + System.Environment.NewLine + this.UserData["Company"].ToString();
                    }
                }
            }
            else
            {
                var ex = new LicensingException();
                ex.LicenseMessage = "No valid license is loaded.";
                throw ex;
            }
        }

        /// <summary>
        /// Loads the license.
        /// </summary>
        /// <returns></returns>
        public bool Load()
        {
            // Re-reads the store, takes the first record that matches the current key and
            // HostAssembly, and returns false when none matches. The key is written to the current
            // FileStoragePath, validated and deleted. Nothing is caught, so a null or empty
            // FileStoragePath makes File.WriteAllText throw.
            if (_LicenseObjects == null)
            {
                _LicenseObjects = new LicenseObjects();
            }

            LicenseObjects.Load();
            _LicenseObjectCollection = _LicenseObjects.LicenseObjectCollection;

            _LicenseDataTable = LicenseObjects.LicenseObjectCollection.ReadLicenseData(this.ValidationKey, this.HostAssembly);
            if (_LicenseDataTable.Count == 0) return false;
            File.WriteAllText(_cmsCryptoLicense.FileStoragePath, _LicenseDataTable[0].LicenseKey);
            var bIsLoaded = _cmsCryptoLicense.ValidateLicenseContents();
            File.Delete(_cmsCryptoLicense.FileStoragePath);
            return bIsLoaded;
        }


        /// <summary>
        /// Loads the license.
        /// </summary>
        /// <returns></returns>
        public bool Load(string sValidationKey, System.Reflection.Assembly _Assembly)
        {
            // When no record matches, the LicensingException thrown below is caught at the end, so
            // the method returns false and never throws.
            try
            {
                if (_LicenseObjectCollection == null)
                {
                    _LicenseObjectCollection = new LicenseObjectCollection();
                }

                LicenseObjects.Load();
                _LicenseObjectCollection = _LicenseObjects.LicenseObjectCollection;
                _LicenseDataTable = LicenseObjects.LicenseObjectCollection.ReadLicenseData(sValidationKey, _Assembly);
                if (_LicenseDataTable.Count > 0)
                {
                    // For example, LicenseFileID lic.dat gives %USERPROFILE%\AppData\lic.dat.
                    // Setting FileStoragePath below selects File mode, and the following
                    // Load(string, string) call then switches the engine to Registry mode with
                    // this path as its registry path.
                    var sFileName = Environment.GetEnvironmentVariable("USERPROFILE") + @"\" + "AppData" + @"\" + _LicenseDataTable[0].LicenseFileID;
                    var sLicenseServiceSettingsPath = _LicenseDataTable[0].LicenseServiceSettingsPath;
                    _cmsCryptoLicense = new cmsCryptoLicense(sValidationKey);
                    _cmsCryptoLicense._AssemblyToValidate = _Assembly;
                    this.FileStoragePath = sFileName;
                    this.LicenseServiceSettingsFilePath = sLicenseServiceSettingsPath;
                    var bLoaded = Load(sFileName, sLicenseServiceSettingsPath);
                    _cmsCryptoLicense.InternalLicenseValidation = this;
                }
                else
                {
                    throw new LicensingException();
                }
                // The final result is that of the parameterless Load, which validates the stored
                // key through the FileStoragePath chosen above. The earlier Load result in bLoaded
                // is not returned.
                return Load();
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Treats sStoragePath as a registry path, so a non-empty value selects Registry mode.
        /// Returns false, never throwing, when validation fails with an exception.
        /// </summary>
        public bool Load(string sStoragePath, string sSettingsPath)
        {
            try
            {
                this.RegistryStoragePath = sStoragePath;
                this.LicenseServiceSettingsFilePath = sSettingsPath;
                return _cmsCryptoLicense.ValidateLicenseContents();
            }
            catch { return false; }
        }

        public String InitializeLicense()
        {
            var sLicense = "";
            try
            {
                // Both branches apply the same status test. The outcome therefore depends only on
                // IntIsLicenseValid being zero; the return value of ValidateLicenseContents just
                // picks which branch runs.
                if (_cmsCryptoLicense.ValidateLicenseContents())
                {
                    if (_cmsCryptoLicense.IntIsLicenseValid != 0)
                    {
                        throw new LicensingException() { LicenseMessage = "No valid license is loaded." };
                    }
                }
                else if (_cmsCryptoLicense.IntIsLicenseValid != 0)
                {
                    throw new LicensingException() { LicenseMessage = "No valid license is loaded." };
                }
            }
            catch (Exception e)
            {
                // Replaces every exception, including the "No valid license is loaded." thrown
                // just above, so callers always see the administrator-privilege message on
                // failure.
                throw new LicensingException() { LicenseMessage = "System requires an administrator privelge." };
            }
            try
            {
                // Any failure while building the text, such as a null UserData or a missing entry,
                // falls back to the plain evaluation message below.
                if (IsEvaluationLicense)
                {
                    sLicense = "Evaluation license applied." + System.Environment.NewLine + "This license will expire on: " + this.UserData["ExpirationDate"].ToString();
                }
                else
                {
                    sLicense = "Licensed to: " + System.Environment.NewLine + this.UserData["Company"].ToString();
                }
            }
            catch
            {
                sLicense = "Evaluation license applied.";
            }

            return sLicense;
        }

        public String InitializeLicense(string sValidationKey, System.Reflection.Assembly _Assembly)
        {
            var sLicense = "";
            // For example, a USERPROFILE of X gives "Data Source=X\LicenseDatabase.xml;Version=3".
            C_CONNECTIONSTRING = "Data Source=" + System.Environment.GetEnvironmentVariable("USERPROFILE") + "\\" + C_SLICENSEDATABASEFILE + ";Version=3";
            try
            {
                try
                {
                    // Load(string, Assembly) swaps in a new engine for this key and assembly
                    // before the status check below. It reports problems by returning false, not
                    // by throwing.
                    var bLoaded = Load(sValidationKey, _Assembly);
                }
                catch
                {
                    Save(_Assembly.Location, FileStoragePath, LicenseServiceSettingsFilePath, RegistryStoragePath, LicenseServiceURL, LicenseCode, sValidationKey);
                }

                // Same acceptance rule as InitializeLicense(): only a zero status passes, and
                // every failure becomes the administrator-privilege message.
                if (_cmsCryptoLicense.ValidateLicenseContents())
                {
                    if (_cmsCryptoLicense.IntIsLicenseValid != 0)
                    {
                        throw new LicensingException() { LicenseMessage = "No valid license is loaded." };
                    }
                }
                else if (_cmsCryptoLicense.IntIsLicenseValid != 0)
                {
                    throw new LicensingException() { LicenseMessage = "No valid license is loaded." };
                }
            }
            catch (Exception e)
            {
                throw new LicensingException() { LicenseMessage = "System requires an administrator privelge." };
            }
            try
            {
                // If UserData is null or lacks the entry, the catch below returns "Evaluation
                // license applied." whatever the license type.
                if (IsEvaluationLicense)
                {
                    sLicense = "Evaluation license applied." + System.Environment.NewLine + "This license will expire on: " + this.UserData["ExpirationDate"].ToString();
                }
                else
                {
                    sLicense = "Licensed to: " + System.Environment.NewLine + this.UserData["Company"].ToString();
                }
            }
            catch
            {
                sLicense = "Evaluation license applied.";
            }
            return sLicense;
        }

        public void Dispose()
        {
            try
            {
                // Disposes the engine and ignores any exception. The field still refers to that
                // instance afterwards.
                _cmsCryptoLicense.Dispose();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Based on the status value, returns the appropriate status string
        /// </summary>
        /// <param name="_LicStatus">License status value from call to license server</param>
        /// <returns></returns>
        /// <remarks></remarks>
        internal String StatusToString(LicenseStatus _LicStatus)
        {
            // The switch matches exact values only. A status matches when it equals one of the
            // listed flag combinations; a status with any extra bit set goes to the fallback. For
            // example, E_NETWORK_FULL | E_NETWORK_USER_LOCKED gives the locked-seat text. C#
            // rejects duplicate case labels, so every listed combination is a distinct value.
            switch (_LicStatus)
            {
                case LicenseStatus.E_ADMIN_LOCKED:
                    return "Failed - Locked by Administrator";

                case LicenseStatus.E_ADMIN_LOCKED | LicenseStatus.E_EVAL_EXPIRED:
                    return "License has expired";

                case LicenseStatus.E_ADMIN_LOCKED | LicenseStatus.E_NETWORK_ADMIN_LOCKED:
                    return "This license is locked for network administration";

                case LicenseStatus.E_ADMIN_LOCKED | LicenseStatus.E_NETWORK_ADMIN_LOCKED | LicenseStatus.E_NETWORK_FULL:
                    return "This license is locked from network administration";

                case LicenseStatus.E_ADMIN_LOCKED | LicenseStatus.E_NETWORK_ADMIN_LOCKED | LicenseStatus.E_NETWORK_FULL | LicenseStatus.E_NETWORK_USER_LOCKED:
                    return "Failed - This network license is locked by network administration";

                case LicenseStatus.E_ADMIN_LOCKED | LicenseStatus.E_NOT_FLOATING:
                    return "This is not a floating license";

                case LicenseStatus.E_ADMIN_LOCKED | LicenseStatus.E_NOT_FLOATING | LicenseStatus.E_TIMED:
                    return "This is not a floating timed license";

                case LicenseStatus.E_ADMIN_LOCKED | LicenseStatus.E_NOT_FLOATING | LicenseStatus.E_TIMED | LicenseStatus.E_TIMED_EXPIRED:
                    return "License has expired";

                case LicenseStatus.E_ADMIN_LOCKED | LicenseStatus.E_NOT_FLOATING | LicenseStatus.E_TIMED | LicenseStatus.E_TIMED_EXPIRED | LicenseStatus.E_NOT_ACTIVE:
                    return "License not yet active";

                case LicenseStatus.E_NETWORK_ADMIN_LOCKED:
                    return "This license is locked for network administration";

                case LicenseStatus.E_NETWORK_ADMIN_LOCKED | LicenseStatus.E_NETWORK_FULL:
                    return "This license is locked from network administration";

                case LicenseStatus.E_NETWORK_ADMIN_LOCKED | LicenseStatus.E_NETWORK_FULL | LicenseStatus.E_NETWORK_USER_LOCKED:
                    return "Failed - This network license is locked by network administration";

                case LicenseStatus.E_NETWORK_FULL:
                    return "Failed - All network licenses are in use";

                case LicenseStatus.E_NETWORK_FULL | LicenseStatus.E_NETWORK_USER_LOCKED:
                    return "Failed - This network seat is locked by network administration";

                case LicenseStatus.E_NETWORK_USER_LOCKED:
                    return "Failed - This network seat is locked by network administration";

                case LicenseStatus.E_NOT_ACTIVE:
                    return "License not yet active";

                case LicenseStatus.E_NOT_ACTIVE | LicenseStatus.E_NOT_LICENSED:
                    return "License not yet active";

                case LicenseStatus.E_NOT_ACTIVE | LicenseStatus.E_NOT_LICENSED | LicenseStatus.E_NOT_VALID_LICENSE:
                    return "This application has not been licensed.";

                case LicenseStatus.E_NOT_FLOATING:
                    return "This is not a floating license.";

                case LicenseStatus.E_NOT_FLOATING | LicenseStatus.E_TIMED:
                    return "This is not a floating timed license.";

                case LicenseStatus.E_NOT_FLOATING | LicenseStatus.E_TIMED | LicenseStatus.E_TIMED_EXPIRED:
                    return "License has expired.";

                case LicenseStatus.E_NOT_FLOATING | LicenseStatus.E_TIMED | LicenseStatus.E_TIMED_EXPIRED | LicenseStatus.E_NOT_ACTIVE:
                    return "License not yet active.";

                case LicenseStatus.E_NOT_FLOATING | LicenseStatus.E_TIMED | LicenseStatus.E_TIMED_EXPIRED | LicenseStatus.E_NOT_ACTIVE | LicenseStatus.E_INVALID_ACTIVATION:
                    return "License not yet active.";

                case LicenseStatus.E_NOT_LICENSED:
                    return "Could not validate the application's license!";

                case LicenseStatus.E_NOT_LICENSED | LicenseStatus.E_NOT_VALID_LICENSE:
                    return "This application has not been licensed.";

                case LicenseStatus.E_NOT_VALID_LICENSE:
                    return "This application has not been licensed.";

                case LicenseStatus.E_TIMED:
                    return "Timed license is unlocked.";

                case LicenseStatus.E_TIMED | LicenseStatus.E_TIMED_EXPIRED:
                    return "License has expired.";

                case LicenseStatus.E_TIMED | LicenseStatus.E_TIMED_EXPIRED | LicenseStatus.E_NOT_ACTIVE:
                    return "License not yet active.";

                case LicenseStatus.E_TIMED | LicenseStatus.E_TIMED_EXPIRED | LicenseStatus.E_NOT_ACTIVE | LicenseStatus.E_INVALID_ACTIVATION:
                    return "License not yet active (non-floating license).";
            }

            // Reached by every status without its own case, including E_EVAL and E_FULL unless
            // their values equal one of the listed combinations.
            return "This license type is unknown - it may be corrupt.";
        }

        #endregion Validation

        #region Registration

        public DialogResult ShowRegistrationWindow()
        {
            try
            {
                // The window is shown modally, with its two events relayed to this object's events
                // while it is open.
                Registration _Registration = new Registration(this);
                _Registration.InternalLicenseValidation = this;
                _Registration.Reason = "1";
                _Registration.OnLicenseRequested += new LicenseEventHandler(_Registration_OnLicenseRequested);
                _Registration.OnLicenseLoaded += new LicenseEventHandler(_Registration_OnLicenseLoaded);
                // ShowDialog returns a nullable bool here. .Value throws when it is null, and the
                // catch turns that into Cancel. An exception here skips the unsubscribe lines.
                bool bResult = _Registration.ShowDialog().Value;
                // Removing a newly built delegate works because delegates compare equal when they
                // share the same target and method.
                _Registration.OnLicenseRequested -= new LicenseEventHandler(_Registration_OnLicenseRequested);
                _Registration.OnLicenseLoaded -= new LicenseEventHandler(_Registration_OnLicenseLoaded);
                if (bResult)
                {
                    return DialogResult.OK;
                }
            }
            catch (Exception ex)
            {
            }
            return DialogResult.Cancel;
        }

        /// <summary>
        /// Builds a window bound to the view model but relays no events, and returns null on
        /// failure. The caller is responsible for showing it.
        /// </summary>
        public Registration ShowRegistrationWindow(LicenseObjectViewModel vmLicenceObject)
        {
            try
            {
                return new Registration(vmLicenceObject);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public Registration ShowRegistrationWindow(string _sTitle, string sWebPageId)
        {
            try
            {
                // The relay handlers stay attached for the window's lifetime, because this method
                // returns without showing the window or unsubscribing.
                Registration _Registration = new Registration(this, _sTitle, sWebPageId);
                _Registration.OnLicenseRequested += new LicenseEventHandler(_Registration_OnLicenseRequested);
                _Registration.OnLicenseLoaded += new LicenseEventHandler(_Registration_OnLicenseLoaded);
                return _Registration;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        #endregion Registration

        #region Properties

        public StringCollection PropertiesList
        {
            get
            {
                // Lists each engine property as "Name Value", for example "LicenseID 42". A getter
                // that throws ends the loop, and the entries gathered so far are returned.
                StringCollection _Results = new StringCollection();
                try
                {
                    PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(_cmsCryptoLicense);
                    foreach (PropertyDescriptor property in properties)
                    {
                        _Results.Add(string.Format(@"{0} {1}", property.Name, property.GetValue(_cmsCryptoLicense)));
                    }
                }
                catch
                {
                }
                return _Results;
            }
        }

        #endregion Properties

        #region About Window

        public About ShowAboutWindow(string sEndUserAgreement, string sCaption, string sCopyright, string sVersion, string sRegisterTitle, string sWebPageID, System.Drawing.Bitmap bmpImage)
        {
            try
            {
                // The bitmap is converted to an ImageSource for the view model. Any failure,
                // including in the conversion, returns null.
                return new About(new LicenseObjectViewModel(this, sEndUserAgreement, sCaption, sCopyright, sVersion, sRegisterTitle, sWebPageID, BitmapToImageConverter.ToImageSource(bmpImage)));
            }
            catch (Exception ex)
            {
            }
            return null;
        }

        #endregion About Window

        private void _Registration_OnLicenseLoaded(object sender, LicenseEventsArgs e)
        {
            // The null check avoids a NullReferenceException when nobody has subscribed. The
            // sender and arguments are passed on unchanged, so subscribers see the registration
            // window as the sender.
            if (OnLicenseLoaded != null)
            {
                OnLicenseLoaded(sender, e);
            }
        }

        private void _Registration_OnLicenseRequested(object sender, LicenseEventsArgs e)
        {
            // Relays the request in the same way, with the window's sender and arguments
            // unchanged.
            if (OnLicenseRequested != null)
            {
                OnLicenseRequested(sender, e);
            }
        }
    }
}
