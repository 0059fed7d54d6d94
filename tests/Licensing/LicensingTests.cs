/*
 * Exercises the licensing library from outside: the static InitializeLicense facade,
 * InternalLicenseValidation and the LicenseObjects store it saves to. Private members are reached
 * by reflection, both to hand in a key the way the registration window and the licence program do
 * and to reset the facade's cached _License field. The tests share the static facade and the
 * stored licence database, so the second test deletes the database file and nulls the facade in
 * its finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Brasatro.Talsavio.CMSGlobal.Controls.ViewModels;
using Brasatro.Talsavio.Licensing.CMSClashlicensing;
using Brasatro.Talsavio.Licensing.Licensevalidation;
using Brasatro.Talsavio.Licensing.Licensevalidation.Events;
using Brasatro.Talsavio.Licensing.Licensevalidation.Storage;
using Xunit;

namespace Brasatro.Tests.Licensing
{
    public class LicensingTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so the environment is ensured before every
        /// test, whatever order they run in.
        /// </summary>
        public LicensingTests()
        {
            TestEnvironment.Ensure();
        }

        [Fact]
        public void Facade_RefusesWithoutLicence_AndSavesAnEnteredKeyStillRefused()
        {
            // With no stored licence, the load, the validity flag and the feature check all
            // refuse, and Status carries the validation-failure text; the test assembly is taken
            // as host.
            Assert.False(InitializeLicense.Load());
            Assert.False(InitializeLicense.IsLicenseValid);
            Assert.False(InitializeLicense.CheckIfFeatureIsValid(ApplicationFeatures.CMSClashViewer, true));
            Assert.Equal("Could not validate the application's license!", InitializeLicense.Status);
            Assert.Same(typeof(LicensingTests).Assembly, InitializeLicense.HostAssembly);

            // The registration window hands the key to the licence validation, which passes it on to the facade.
            var license = (InternalLicenseValidation)typeof(InitializeLicense).GetProperty("License", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // A null sender and an args object carrying the key stand in for the registration
            // window raising its licence-loaded event.
            typeof(InternalLicenseValidation).GetMethod("_Registration_OnLicenseLoaded", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(license, new object[] { null, new LicenseEventsArgs() { LicenseCode = "ENTERED-KEY" } });

            // A fresh store reads the saved database back, so the key is checked as persisted, not
            // as held in memory.
            var store = new LicenseObjects();
            Assert.True(store.Load());
            // Single throws unless exactly one record carries the library's name.
            LicenseObject record = store.LicenseObjectCollection.GetLicenceObject("Brasatro.Talsavio.Licensing").Single();
            Assert.Equal("ENTERED-KEY", record.LicenseKey);
            Assert.Equal("CMSClash.lic", record.LicenseFileID);
            // Saving the key does not validate it: the flag stays false and Status changes to the
            // not-licensed text.
            Assert.False(InitializeLicense.IsLicenseValid);
            Assert.Equal("This application has not been licensed.", InitializeLicense.Status);
        }

        [Fact]
        public void KeyEnteredInTheLicenceProgram_IsTheKeyThePlugInsLoad_StillRefused()
        {
            FieldInfo facade = typeof(InitializeLicense).GetField("_License", BindingFlags.NonPublic | BindingFlags.Static);
            try
            {
                // The licence program's registration window hands the entered key straight to the facade.
                typeof(InitializeLicense).GetMethod("SaveEnteredLicense", BindingFlags.NonPublic | BindingFlags.Static)
                    .Invoke(null, new object[] { null, new LicenseEventsArgs() { LicenseCode = "PROGRAM-KEY" } });

                // A plug-in runs in a process of its own; in Navisworks the shared library asks first.
                facade.SetValue(null, null);
                // Constructing the view model is expected to rebuild the nulled facade from the
                // store, which is how the program's saved key reaches it.
                new ClashResultsUpdatedViewModel(null);
                Assert.Equal("PROGRAM-KEY", ((InternalLicenseValidation)facade.GetValue(null)).LicenseCode);
                Assert.False(InitializeLicense.IsLicenseValid);
                Assert.Equal("This application has not been licensed.", InitializeLicense.Status);
            }
            finally
            {
                // The other tests start without a stored key.
                File.Delete(Path.Combine(Environment.GetEnvironmentVariable("PROGRAMDATA"), "Brasatro", "LicenseDatabase.xml"));
                // Nulling the field again makes the next use of the facade build it anew.
                facade.SetValue(null, null);
            }
        }

        [Fact]
        public void InitializeLicenseOverloads_ThrowTheLicenceMessage()
        {
            var license = new InternalLicenseValidation("overloads", typeof(LicensingTests).Assembly);
            // The overloads without a storage path throw the administrator message; those given a
            // registry path throw the no-valid-licence message, with or without
            // StorageMode.Registry.
            Assert.Equal("System requires an administrator privelge.", Assert.Throws<LicensingException>(() => license.InitializeLicense()).Message);
            Assert.Equal("No valid license is loaded.", Assert.Throws<LicensingException>(() => license.InitializeLicense("SOFTWARE\\Brasatro")).Message);
            Assert.Equal("No valid license is loaded.", Assert.Throws<LicensingException>(() => license.InitializeLicense("SOFTWARE\\Brasatro", StorageMode.Registry)).Message);
            Assert.Equal("System requires an administrator privelge.", Assert.Throws<LicensingException>(() => license.InitializeLicense("overloads", typeof(LicensingTests).Assembly)).Message);
        }

        [Fact]
        public void LicenceStore_KeepsSavedRecordAndDefaultServerOverReload()
        {
            // Apart from the facade's record (the licensing library's): a saved record is updated by its host's name.
            Assembly host = typeof(LicensingTests).Assembly;
            var license = new InternalLicenseValidation("store", host);
            license.LicenseFileID = "store.lic";
            license.LicenseCode = "STORED-KEY";
            license.LicenseServer = "http://licence.test/";
            license.LicenseObjects.DefaultLicenseServer = "http://licence.test/";
            license.SaveFile();
            // The second save must change the key of the record already saved for this name and
            // host, since the Single below fails if it added another.
            license.LicenseCode = "CHANGED-KEY";
            license.SaveFile();

            var store = new LicenseObjects();
            Assert.True(store.Load());
            Assert.Equal("http://licence.test/", store.DefaultLicenseServer);
            LicenseObject record = store.LicenseObjectCollection.ReadLicenseData("store", host).Single();
            Assert.Equal("CHANGED-KEY", record.LicenseKey);
            // DoesLicenseExist matches on the name: the same host and record under "other" are not
            // found.
            Assert.True(store.LicenseObjectCollection.DoesLicenseExist("store", host, record));
            Assert.False(store.LicenseObjectCollection.DoesLicenseExist("other", host, record));
        }
    }
}
