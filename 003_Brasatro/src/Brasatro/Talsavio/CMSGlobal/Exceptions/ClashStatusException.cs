/*
 * Exception holding a clash report's old and new status. When either is Resolved, Message and
 * ToString both return string 155 from StringResolver, and they fall back to the base text if that
 * lookup throws.
 */
using System;
using Downloads;

namespace Brasatro.Talsavio.CMSGlobal.Exceptions
{
	public class ClashStatusException : Exception
	{
		private ClashReports.Status oldValue;
		private ClashReports.Status newValue;
		public ClashStatusException()
		{
		}
		public ClashReports.Status OldValue
		{
			get {
				return oldValue;
			}
			set {
				oldValue = value;
			}
		}
		public ClashReports.Status NewValue
		{
			get {
				return newValue;
			}
			set {
				newValue = value;
			}
		}
		public override string Message
		{
			get {
				// Errors from the lookup are swallowed, so reading Message does not throw here.
				try {
					if (OldValue == ClashReports.Status.Resolved || NewValue == ClashReports.Status.Resolved)
					{
						return StringResolver.GetString(155);
					}
				}
				catch {
				}
				return base.Message;
			}
		}
		public override string ToString()
		{
			try {
				// In the Resolved case the result holds no type name or stack trace.
				if (OldValue == ClashReports.Status.Resolved || NewValue == ClashReports.Status.Resolved)
				{
					return StringResolver.GetString(155);
				}
			}
			catch {
			}
			return base.ToString();
		}
	}
}
