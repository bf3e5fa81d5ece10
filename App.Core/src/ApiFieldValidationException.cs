/*
 * Exception that pairs a field name with its list of error messages.
 */
using System;
using System.Collections.Generic;

namespace App.Core
{
	public class ApiFieldValidationException : Exception
	{
		public string Field { get; set; }

		public List<string> Errors { get; set; }

		public ApiFieldValidationException ()
		{
			Errors = new List<string>();
		}

		/// <summary>
		/// Stores the given list reference as is; the parameterless form starts with an empty list
		/// instead.
		/// </summary>
		public ApiFieldValidationException(string field, List<string> errors)
		{
			Field = field;
			Errors = errors;
		}
	}
}
