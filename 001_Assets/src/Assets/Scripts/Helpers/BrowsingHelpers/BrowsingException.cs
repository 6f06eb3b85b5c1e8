/*
 * Exception carrying a BrowsingError, which the error message collector turns into a localized
 * message.
 */
using System;

namespace Assets.Scripts.Helpers.BrowsingHelpers
{
	public class BrowsingException : Exception
	{
		public BrowsingException(BrowsingError error)
		{
			BrowsingError = error;
		}

		public BrowsingError BrowsingError { get; set; }
	}
}
