/*
 * Stores single typed values in the drawing's named objects dictionary as Xrecords under string
 * keys, reads them back and deletes them. Every method picks the working database, switching to
 * the active document's database when the file names differ. It then locks the active document,
 * opens a transaction and commits. Any failure is swallowed: SetRecord then writes nothing,
 * GetRecord returns null and RemoveRecords returns false.
 */
using Brasatro.Talsavio.Autocad.R200.Clashmanagement;
using System;
using System.Collections.Specialized;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

namespace ClashEditor
{
	internal static class NamedObjectStorage
	{
		/// <summary>
		/// Replaces any entry under key with a new Xrecord holding one TypedValue. typeCode is the
		/// DXF group code that tells AutoCAD how to store value. For example, SetRecord("k", "abc",
		/// 1) stores a text value that GetRecord("k") returns as "abc".
		/// </summary>
		internal static void SetRecord(string key, object value, int typeCode)
		{
			Database database = null;
			DocumentLock documentLock = null;
			Transaction transaction = null;
			DBDictionary dictionary = null;
			Xrecord record = null;
			database = HostApplicationServices.WorkingDatabase;
			if (database == null)
			{
				return;
			}
			// The working database can be a different drawing from the active document. The active
			// document's database is used so that the data lands where the lock is taken.
			if (database.Filename != MyCommands.ActiveDocument.Database.Filename)
			{
				database = MyCommands.ActiveDocument.Database;
			}
			try
			{
				documentLock = MyCommands.ActiveDocument.LockDocument();
				try
				{
					transaction = database.TransactionManager.StartTransaction();
					try
					{
						dictionary = (DBDictionary)transaction.GetObject(database.NamedObjectsDictionaryId, OpenMode.ForWrite);
						try
						{
							// The DBDictionary indexer throws when the key is absent. The empty
							// catch turns that into "nothing to remove".
							if (dictionary[key] != null)
							{
								dictionary.Remove(key);
							}
						}
						catch
						{
						}
						record = new Xrecord();
						record.Data = new ResultBuffer(new TypedValue(typeCode, value));
						dictionary.SetAt(key, record);
						// Registers the new Xrecord with the transaction so it is committed
						// together with the dictionary entry that SetAt added.
						transaction.AddNewlyCreatedDBObject(record, true);
						transaction.Commit();
						transaction.Dispose();
					}
					finally
					{
						if (transaction != null)
						{
							transaction.Dispose();
						}
					}
				}
				finally
				{
					if (documentLock != null)
					{
						documentLock.Dispose();
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Returns the value of the first TypedValue stored under key, or null if there is no
		/// working database, the key is missing or any step fails.
		/// </summary>
		internal static object GetRecord(string key)
		{
			object result = null;
			Database database = null;
			try
			{
				database = HostApplicationServices.WorkingDatabase;
				if (database == null)
				{
					return null;
				}
				if (database.Filename != MyCommands.ActiveDocument.Database.Filename)
				{
					database = MyCommands.ActiveDocument.Database;
				}
			}
			catch
			{
			}
			DocumentLock documentLock = null;
			Transaction transaction = null;
			ResultBufferEnumerator enumerator = null;
			TypedValue typedValue = default(TypedValue);
			try
			{
				documentLock = MyCommands.ActiveDocument.LockDocument();
				try
				{
					transaction = database.TransactionManager.StartTransaction();
					try
					{
						// GetAt throws for a missing key. The outer catch then leaves result null.
						ObjectId recordId = ((DBDictionary)transaction.GetObject(database.NamedObjectsDictionaryId, OpenMode.ForRead)).GetAt(key);
						enumerator = ((Xrecord)transaction.GetObject(recordId, OpenMode.ForRead)).Data.GetEnumerator();
						while (enumerator.MoveNext())
						{
							typedValue = enumerator.Current;
							try
							{
								// Only the first value is kept. Any later values in the record are
								// read and ignored.
								if (result == null)
								{
									result = typedValue.Value;
								}
							}
							catch
							{
								result = null;
							}
						}
						transaction.Commit();
						transaction.Dispose();
					}
					finally
					{
						if (transaction != null)
						{
							transaction.Dispose();
						}
					}
				}
				finally
				{
					if (documentLock != null)
					{
						documentLock.Dispose();
					}
				}
			}
			catch (Exception)
			{
			}
			return result;
		}

		/// <summary>
		/// Deletes each key in keys from the named objects dictionary in a single transaction.
		/// </summary>
		internal static bool RemoveRecords(StringCollection keys)
		{
			bool removed = false;
			Database database = null;
			database = HostApplicationServices.WorkingDatabase;
			if (database.Filename != MyCommands.ActiveDocument.Database.Filename)
			{
				database = MyCommands.ActiveDocument.Database;
			}
			DocumentLock documentLock = null;
			Transaction transaction = null;
			DBDictionary dictionary = null;
			StringEnumerator enumerator = null;
			string key = null;
			IDisposable disposable = null;
			try
			{
				documentLock = MyCommands.ActiveDocument.LockDocument();
				try
				{
					transaction = database.TransactionManager.StartTransaction();
					try
					{
						dictionary = (DBDictionary)transaction.GetObject(database.NamedObjectsDictionaryId, OpenMode.ForWrite);
						enumerator = keys.GetEnumerator();
						try
						{
							while (enumerator.MoveNext())
							{
								key = enumerator.Current;
								try
								{
									// A key that does not exist throws here. It is skipped, and
									// the remaining keys are still processed.
									if (dictionary[key] != null)
									{
										dictionary.Remove(key);
									}
								}
								catch
								{
								}
							}
						}
						finally
						{
							disposable = enumerator as IDisposable;
							if (disposable != null)
							{
								disposable.Dispose();
							}
						}
						transaction.Commit();
						transaction.Dispose();
						// Set once the commit succeeds, even if none of the keys existed.
						removed = true;
					}
					finally
					{
						if (transaction != null)
						{
							transaction.Dispose();
						}
					}
				}
				finally
				{
					if (documentLock != null)
					{
						documentLock.Dispose();
					}
				}
			}
			catch (Exception)
			{
			}
			return removed;
		}
	}
}
