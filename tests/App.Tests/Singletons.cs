using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using Ixsavik;
using Xunit;

namespace App.Tests
{
	/// <summary>Tests that touch process-wide state (Config, Locale, HOME, the main looper) run one after another.</summary>
	[CollectionDefinition ("Singletons")]
	public class SingletonsCollection
	{
	}

	/// <summary>Gives a test a fresh HOME and an empty Config, and puts HOME, Config and the culture back afterwards.</summary>
	public sealed class SingletonScope : IDisposable
	{
		static readonly FieldInfo ConfigInstance = typeof (Config).GetField ("_instance", BindingFlags.Static | BindingFlags.NonPublic);
		static readonly FieldInfo ConfigClass = typeof (Config).GetField ("_configClass", BindingFlags.Static | BindingFlags.NonPublic);

		readonly object _instance = ConfigInstance.GetValue (null), _class = ConfigClass.GetValue (null);
		readonly string _home = Environment.GetEnvironmentVariable ("HOME");
		readonly CultureInfo _culture = CultureInfo.CurrentCulture;
		public readonly string Home = Path.Combine (Path.GetTempPath (), "apptests-" + Guid.NewGuid ().ToString ("N"));

		public SingletonScope ()
		{
			Directory.CreateDirectory (Home);
			Environment.SetEnvironmentVariable ("HOME", Home);
			Register (null);
		}

		/// <summary>Registers a config class as if the app had just started.</summary>
		public void Register (Type configClass)
		{
			ConfigInstance.SetValue (null, null);
			Config.Register (configClass);
		}

		public void Dispose ()
		{
			ConfigInstance.SetValue (null, _instance);
			ConfigClass.SetValue (null, _class);
			Environment.SetEnvironmentVariable ("HOME", _home);
			CultureInfo.CurrentCulture = _culture;
			Directory.Delete (Home, true);
		}
	}
}
