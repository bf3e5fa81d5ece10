using System;

namespace App.Core.Debug
{
	/// <summary>
	/// The app's log. Lines go to the standard error stream, as they would go to the device log.
	/// </summary>
	public static class Log
	{
		public enum Severity
		{
			ExceptionSilent,
			Warning,
			Error
		}

		public static void Console (string message, params object[] args)
		{
			System.Console.Error.WriteLine (args.Length == 0 ? message : message + " " + string.Join (" ", args));
		}

		public static void Report (Exception e, Severity severity = Severity.Error)
		{
			System.Console.Error.WriteLine ("[" + severity + "] " + e);
		}
	}
}
