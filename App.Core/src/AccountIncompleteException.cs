/*
 * Exception type with only a parameterless constructor, so it carries no message, inner exception
 * or extra data.
 */
using System;

namespace App.Core
{
	public class AccountIncompleteException : Exception
	{
		public AccountIncompleteException ()
		{

		}
	}
}
