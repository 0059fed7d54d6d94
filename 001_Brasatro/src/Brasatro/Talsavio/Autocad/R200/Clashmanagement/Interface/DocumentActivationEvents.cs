/*
 * Relays AutoCAD's document create, destroy, activate and deactivate notifications through its own
 * static events, dropping repeats. For each kind of notification it keeps the last document, or
 * file name, it saw and raises its own event only when the new one differs and is not null. The
 * created and activated handlers share one field, so activating the document that was just created
 * raises nothing. Every exception is swallowed, including one thrown by a subscriber.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Brasatro.Talsavio.CMSGlobal.Exceptions;

namespace Brasatro.Talsavio.Autocad.R200.Clashmanagement.Interface
{
	public static class DocumentActivationEvents
	{
		/// <summary>
		/// Shared by OnDocumentCreated and OnDocumentActivated. If document A is created and then
		/// activated, DocumentCreated fires but ActiveDocumentChanged does not, because this field
		/// already holds A.
		/// </summary>
		private static Document lastActiveDocument;

		/// <summary>
		/// Cleared by OnDocumentCreated. This lets a file that is reopened and closed again raise
		/// DocumentDestroyed a second time.
		/// </summary>
		private static string lastDestroyedFileName;

		private static Document lastDocumentToBeActivated;

		private static Document lastDocumentToBeDeactivated;

		public static event DocumentCollectionEventHandler ActiveDocumentChanged;

		public static event DocumentCollectionEventHandler DocumentToBeActivated;

		public static event DocumentDestroyedEventHandler DocumentDestroyed;

		public static event DocumentCollectionEventHandler DocumentToBeDeactivated;

		public static event DocumentCollectionEventHandler DocumentCreated;

		/// <summary>
		/// Runs once, before the class is first used, including when a handler is first added to
		/// one of its events. Subscribing is therefore enough to hook the document manager.
		/// </summary>
		static DocumentActivationEvents()
		{
			Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentActivated += new DocumentCollectionEventHandler(OnDocumentActivated);
			Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentCreated += new DocumentCollectionEventHandler(OnDocumentCreated);
			Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentDestroyed += new DocumentDestroyedEventHandler(OnDocumentDestroyed);
			Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentToBeActivated += new DocumentCollectionEventHandler(OnDocumentToBeActivated);
			Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentToBeDeactivated += new DocumentCollectionEventHandler(OnDocumentToBeDeactivated);
		}

		private static void OnDocumentDestroyed(object sender, DocumentDestroyedEventArgs e)
		{
			// If a subscriber throws, the catch below skips the update of the last-seen value. The
			// same notification can then be relayed again.
			try
			{
				// The same file name destroyed twice in a row, with no document created between,
				// is passed on once. A null name is recorded but never passed on.
				if (DocumentActivationEvents.lastDestroyedFileName != e.FileName)
				{
					if (e.FileName != null && DocumentActivationEvents.DocumentDestroyed != null)
					{
						DocumentActivationEvents.DocumentDestroyed(sender, e);
					}
					DocumentActivationEvents.lastDestroyedFileName = e.FileName;
				}
			}
			catch (ClashTestException)
			{
			}
			catch
			{
			}
		}

		private static void OnDocumentCreated(object sender, DocumentCollectionEventArgs e)
		{
			try
			{
				// A new document means a later destroy of the same file name is a new close.
				DocumentActivationEvents.lastDestroyedFileName = null;
				// This compares against lastActiveDocument, which activation also sets. A created
				// document is announced only if it is not the one last activated.
				if (DocumentActivationEvents.lastActiveDocument != e.Document)
				{
					if (e.Document != null && DocumentActivationEvents.DocumentCreated != null)
					{
						DocumentActivationEvents.DocumentCreated(sender, e);
					}
					DocumentActivationEvents.lastActiveDocument = e.Document;
				}
			}
			catch (ClashTestException)
			{
			}
			catch
			{
			}
		}

		private static void OnDocumentToBeActivated(object sender, DocumentCollectionEventArgs e)
		{
			try
			{
				if (DocumentActivationEvents.lastDocumentToBeActivated != e.Document)
				{
					if (e.Document != null)
					{
						if (DocumentActivationEvents.DocumentToBeActivated != null)
						{
							DocumentActivationEvents.DocumentToBeActivated(sender, e);
						}
					}
					// A null document is stored here as well. After that, the next event for the
					// previously seen document counts as new and is relayed.
					DocumentActivationEvents.lastDocumentToBeActivated = e.Document;
				}
			}
			catch (ClashTestException)
			{
			}
			catch
			{
			}
		}

		private static void OnDocumentToBeDeactivated(object sender, DocumentCollectionEventArgs e)
		{
			try
			{
				if (DocumentActivationEvents.lastDocumentToBeDeactivated != e.Document)
				{
					if (e.Document != null && DocumentActivationEvents.DocumentToBeDeactivated != null)
					{
						DocumentActivationEvents.DocumentToBeDeactivated(sender, e);
					}
					DocumentActivationEvents.lastDocumentToBeDeactivated = e.Document;
				}
			}
			catch (ClashTestException)
			{
			}
			catch
			{
			}
		}

		private static void OnDocumentActivated(object sender, DocumentCollectionEventArgs e)
		{
			try
			{
				// Activating A, then B, then A raises three events. Activating A twice in a row
				// raises one.
				if (DocumentActivationEvents.lastActiveDocument != e.Document)
				{
					if (e.Document != null && DocumentActivationEvents.ActiveDocumentChanged != null)
					{
						DocumentActivationEvents.ActiveDocumentChanged(sender, e);
					}
					DocumentActivationEvents.lastActiveDocument = e.Document;
				}
			}
			catch (ClashTestException)
			{
			}
			catch
			{
			}
		}
	}
}
