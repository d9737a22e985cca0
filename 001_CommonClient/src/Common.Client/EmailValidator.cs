/*
 * Checks an email address; null, empty or unparsable input gives false, and parse errors are
 * logged.
 */
using System.Net.Mail;
using log4net;

namespace Common.Client
{
	public static class EmailValidator
	{
		private static readonly ILog log = LogManager.GetLogger(a.bl.놙뇉());

		public static bool IsValid(string email)
		{
			bool valid = false;
			try
			{
				if (string.IsNullOrEmpty(email))
				{
					return valid;
				}
				MailAddress address = new MailAddress(email);
				// The parsed address must equal the input exactly, with no display name, no ".@",
				// no double quote and no trailing dot.
				valid = address.Address == email && string.IsNullOrEmpty(address.DisplayName) && !email.Contains(a.bl.놙녺()) && !email.Contains(a.bl.놛()) && !email.EndsWith(a.bl.녳뇘());
			}
			catch (System.Exception exception)
			{
				log.Error(a.bl.놙뇜() + email + a.bl.놙뇔(), exception);
			}
			return valid;
		}
	}
}
