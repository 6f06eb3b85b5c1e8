/*
 * Collects localized browsing error messages and shows them together in one error notification.
 * Errors arrive as text codes, numbers, BrowsingError values or exceptions, and each is reduced to
 * a message string in a set, so a message added twice is shown once. DisplayAllErrorMessages shows
 * the set and then empties it. ClearErrorMessages empties it without showing anything.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Assets.Scripts.Helpers.BrowsingHelpers
{
	public static class BrowsingErrorMessage
	{
		private static readonly HashSet<string> ErrorMessages = new HashSet<string>();
		
		public static void DisplayAllErrorMessages()
		{
			if (!ErrorMessages.Any())
				return;

			NotifierHelper.Show(String.Join(Environment.NewLine, ErrorMessages.ToArray()), Business.NotificationType.Error);
			ErrorMessages.Clear();
		}

		public static void ClearErrorMessages()
		{
			ErrorMessages.Clear();
		}

		public static void PrepareErrorMessageIfNeeded(string errorCode)
		{
			// Text that is not an integer is treated as code -1, which is reported as unknown
			// unless -1 is a defined BrowsingError.
			if (int.TryParse(errorCode, out int error))
			{
				PrepareErrorMessageIfNeeded(error);
			}
			else
			{
				PrepareErrorMessageIfNeeded(-1);
			}
		}

		public static void PrepareErrorMessageIfNeeded(int errorCode)
		{
			if (Enum.IsDefined(typeof(BrowsingError), (BrowsingError)errorCode))
			{
				PrepareErrorMessageIfNeeded((BrowsingError)errorCode);
			}
			else
			{
				// A number outside the enum gets the unknown-error text with the number appended,
				// for example " (42)".
				var message = string.Format(Components.LocalizationComponent.TranslateText("BrowsingError.Unknow") + " ({0})", errorCode);
				ErrorMessages.Add(message);
			}
		}

		public static void PrepareErrorMessageIfNeeded(BrowsingError answer)
		{
			string message = Components.LocalizationComponent.TranslateText("BrowsingError." + answer);
			ErrorMessages.Add(message);
		}

		public static void PrepareErrorMessageIfNeeded(Win32Exception exception)
		{
			if (exception == null) return;
			ErrorMessages.Add(exception.Message.Trim(new[] { '\r', '\n' }));
		}

		public static void PrepareErrorMessageIfNeeded(Exception exception)
		{
			if (exception == null) return;
			if (exception is Win32Exception ex)
			{
				PrepareErrorMessageIfNeeded(ex);
				return;
			}

			if (exception is BrowsingException be)
			{
				PrepareErrorMessageIfNeeded(be.BrowsingError);
				return;
			}

			var message = string.Format(Components.LocalizationComponent.TranslateText("BrowsingError.Unknow") + " ({0})", exception);
			ErrorMessages.Add(message);
		}
	}
}
