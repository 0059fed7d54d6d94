using System;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Windows;
using Brasatro.Talsavio.Licensing.Licensevalidation.Storage.Events;

namespace Brasatro.Talsavio.Licensing.Licensevalidation.Storage
{
	/// <summary>
	/// Data Object to contain an array of License Objects that can be used for validation and serialized to file.
	/// </summary>
	[Serializable()]
	public class LicenseObjects
	{

		#region Constructors


		/// <summary>
		/// Default constructor.
		/// </summary>
		public LicenseObjects()
		{
		}

		#endregion

		#region Properties


		/// <summary>
		/// Default Company Name.
		/// </summary>
		public string DefaultCompany
		{
			get;
			set;
		}

		/// <summary>
		/// Default Contact Name.
		/// </summary>
		public string DefaultCompanyContactName
		{
			get;
			set;
		}

		/// <summary>
		/// Default contact Email.
		/// </summary>
		public string DefaultCompanyContactEmail
		{
			get;
			set;
		}

		/// <summary>
		/// Default License Server.
		/// </summary>
		public string DefaultLicenseServer
		{
			get;
			set;

		}


		/// <summary>
		/// Contains the license object array for this data structure.  Updated in Memory
		/// </summary>
		public LicenseObjectCollection LicenseObjectCollection
		{
			get;
			set;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Load the License Objects data from file with the arraylist of license objects.
		/// </summary>
		public bool Load()
		{
			bool Return = false;

			try
			{

				// A missing file is not an error. It leaves an empty collection and returns false,
				// so callers can tell a first run from a loaded file.
				if (!System.IO.File.Exists((string)(Environment.GetEnvironmentVariable("PROGRAMDATA") + @"\Brasatro\" + InternalLicenseValidation.C_SLICENSEDATABASEFILE)))
				{
					LicenseObjectCollection = new LicenseObjectCollection();
                    return Return;
				}

				if (LicenseObjectCollection != null)
				{
					// Clearing empties the list for any other holder of this same collection
					// before the file is read.
					LicenseObjectCollection.Clear();
				}
				else
				{
					LicenseObjectCollection = new LicenseObjectCollection();
				}

				LicenseObjects _x = null;

				// The path is the PROGRAMDATA folder, then Brasatro, then the database file name.
				// Save builds the same path, so both must change together.
				using (Stream _fileloadstream = File.Open((string)(Environment.GetEnvironmentVariable("PROGRAMDATA") + @"\Brasatro\" + InternalLicenseValidation.C_SLICENSEDATABASEFILE), FileMode.Open))
				{

					BinaryFormatter _bf = new BinaryFormatter();
					_x = (LicenseObjects)_bf.Deserialize(_fileloadstream);
					
					LicenseObjectCollection _licObCollection = _x.LicenseObjectCollection;
				}

				DefaultCompany = _x.DefaultCompany;
				DefaultCompanyContactName = _x.DefaultCompanyContactName;
				DefaultCompanyContactEmail = _x.DefaultCompanyContactEmail;
				DefaultLicenseServer = _x.DefaultLicenseServer;

				// The collection is replaced by the one read from file, not merged into the
				// current one.
				LicenseObjectCollection = _x.LicenseObjectCollection;

				Return = true;
			}
			catch
			{
			}

			// If reading fails, the collection stays cleared or new while the Default properties
			// keep their earlier values.
			return Return;
		}

		/// <summary>
		/// Save the License Objects data to file with the arraylist of license objects.
		/// </summary>
		public bool Save<T>()
		{
			bool Return = false;

			try
			{

				// Creates the Brasatro folder under PROGRAMDATA on the first save.
				if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName((string)(Environment.GetEnvironmentVariable("PROGRAMDATA") + @"\Brasatro\" + InternalLicenseValidation.C_SLICENSEDATABASEFILE))))
				{
					System.IO.DirectoryInfo _di = System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName((string)(Environment.GetEnvironmentVariable("PROGRAMDATA") + @"\Brasatro\" + InternalLicenseValidation.C_SLICENSEDATABASEFILE)));
				}

				// FileMode.Create truncates an existing file, so the whole object, defaults
				// included, is rewritten each time.
				using (Stream _filestream = File.Open((string)(Environment.GetEnvironmentVariable("PROGRAMDATA") + @"\Brasatro\" + InternalLicenseValidation.C_SLICENSEDATABASEFILE), FileMode.Create))
				{

					BinaryFormatter _bf = new BinaryFormatter();
					_bf.Serialize(_filestream, this);
				}

				Return = true;
			}
			catch
			{
			}

			return Return;
		}

		#endregion
	}
}
