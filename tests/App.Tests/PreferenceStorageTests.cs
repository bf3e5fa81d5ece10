using System;
using Ixsavik.Storage;
using Xunit;

namespace App.Tests
{
	[Collection ("Singletons")]
	public class PreferenceStorageTests
	{
		[Fact]
		public void ValuesRoundTripAndSurviveARestart ()
		{
			using var scope = new SingletonScope ();
			// A zone away from UTC, so that a lost UTC conversion shows.
			var tz = Environment.GetEnvironmentVariable ("TZ");
			Environment.SetEnvironmentVariable ("TZ", "Asia/Kathmandu");
			TimeZoneInfo.ClearCachedData ();
			try {
				var s = new PreferenceStorage ();
				Assert.False (s.Exists ("n"));
				Assert.Null (s.GetDateTime ("local"));
				Assert.Equal (0, s.GetInt ("n"));
				Assert.Null (s.GetString ("s"));
				Assert.False (s.GetBool ("b"));

				var local = new DateTime (2020, 2, 29, 23, 30, 15, DateTimeKind.Local).AddTicks (1234);
				var utc = new DateTime (2021, 6, 1, 0, 0, 0, DateTimeKind.Utc);
				s.AddString ("s", "<a & 'b'>");
				s.AddInt ("n", -5);
				s.AddBool ("b", true);
				s.AddDateTime ("local", local);
				s.AddDateTime ("utc", utc);

				var r = new PreferenceStorage ();
				Assert.Equal ("<a & 'b'>", r.GetString ("s"));
				Assert.Equal (-5, r.GetInt ("n"));
				Assert.True (r.GetBool ("b"));
				Assert.Equal (local, r.GetDateTime ("local"));
				Assert.Equal (DateTimeKind.Local, r.GetDateTime ("local").Value.Kind);
				Assert.Equal (utc, r.GetDateTime ("utc").Value.ToUniversalTime ());

				r.Remove ("s");
				r = new PreferenceStorage ();
				Assert.False (r.Exists ("s"));
				Assert.True (r.Exists ("n"));
			} finally {
				Environment.SetEnvironmentVariable ("TZ", tz);
				TimeZoneInfo.ClearCachedData ();
			}
		}
	}
}
