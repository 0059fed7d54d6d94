/*
 * Carries license registration data between an event raiser and its handlers: company contact
 * details, a user count, the license and machine codes, a license server address and a set of
 * stored licenses. Each value sits in a private field behind a plain get/set property with no
 * checks or conversion, so handlers read back exactly what was assigned.
 */
using System;


namespace Brasatro.Talsavio.Licensing.Licensevalidation.Events {
    public class LicenseEventsArgs : EventArgs
    {

		#region private Fields.


        /// <summary>
        /// Like the other string fields, this stays null until its property is set.
        /// </summary>
        private string cCompanyName;

        private string cCompanyContactEmail;

        private string cCompanyContactName;

        /// <summary>
        /// Stays 0 until NumberOfUsers is set; the setter accepts any Int32, negatives included.
        /// </summary>
        private Int32 iNumberOfUsers;

        private string cLicenseCode;

        private string cLicenseServerURL;

        private string cMachineCode;


        /// <summary>
        /// Keeps the reference handed to the LicenseObjects setter, so raiser and handler share one
        /// instance and see each other's changes to it.
        /// </summary>
        private Storage.LicenseObjects cMachineLicenses;




		#endregion

		#region Constructor

        /// <summary>
        /// Sets nothing, so a fresh instance has null strings, a user count of 0 and no licenses.
        /// </summary>
        public LicenseEventsArgs()
        {


        }

		#endregion

		#region Properties

        public string CompanyName
        {

            set
            {
                cCompanyName = value;
            }
            get
            {
                return cCompanyName;
            }
        }

        public string CompanyContactEmail
        {

            set
            {
                cCompanyContactEmail = value;
            }
            get
            {
                return cCompanyContactEmail;
            }
        }


        public string CompanyContactName
        {
            set
            {

                cCompanyContactName = value;
            }
            get
            {
                return cCompanyContactName;
            }

        }


        public Int32 NumberOfUsers
        {
            set
            {
                iNumberOfUsers = value;
            }
            get
            {
                return iNumberOfUsers;
            }
        }


        public string LicenseCode
        {
            set
            {
                cLicenseCode = value;
            }
            get
            {
                return cLicenseCode;
            }
        }

        /// <summary>
        /// Stored as given; no URL format check is made here.
        /// </summary>
        public string LicenseServerURL
        {
            set
            {
                cLicenseServerURL = value;
            }
            get
            {
                return cLicenseServerURL;
            }
        }


        public string MachineCode
        {
            set
            {
                cMachineCode = value;
            }
            get
            {
                return cMachineCode;
            }
        }

        public Brasatro.Talsavio.Licensing.Licensevalidation.Storage.LicenseObjects LicenseObjects
        {
            get
            {
                return cMachineLicenses;
            }
            set
            {
                cMachineLicenses = value;
            }

        }


		#endregion
	}
}
