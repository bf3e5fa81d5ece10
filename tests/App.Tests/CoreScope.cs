/*
 * Isolates tests that use the app's core. CoreScope saves the app's static singletons and clears
 * them, points settings at a test url inside a fresh SingletonScope home, and on Dispose drains
 * the main queue, closes any database opened meanwhile and restores everything. TestServer is a
 * loopback HTTP listener that logs each request and replies through a swappable Answer delegate.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Android.OS;
using App.Core;
using App.Core.Comm;
using App.Core.Model;
using Ixsavik.Language;
using Ixsavik.Storage;
using Ixsavik.Threading;

namespace App.Tests
{
	/// <summary>The app's settings with the backend moved to the test server.</summary>
	public class TestSettings : Settings, IConfigApi
	{
		/// <summary>
		/// Static, so every TestSettings instance returns the url set by the latest CoreScope.
		/// </summary>
		public static string Url;
		public new string BaseUrl { get { return Url; } }
	}

	/// <summary>
	/// A SingletonScope for 009: TestSettings, an empty database in $HOME/Documents, and a fresh Api, Locale,
	/// string sets, current user and main-thread owner, all put back on Dispose.
	/// </summary>
	public sealed class CoreScope : IDisposable
	{
		static readonly FieldInfo [] Fields = {
			Field (typeof (Api), "_instance"), Field (typeof (SQLiteManager), "_instance"), Field (typeof (Locale), "_instance"),
			Field (typeof (User), "_currentUser"), Field (typeof (TogetherStrings), "_resourceManagerInstance"),
			Field (typeof (TogetherStrings), "_defaultResourceManagerInstance")
		};
		/// <summary>
		/// Field initializers run before the constructor body, so these are the values from before
		/// the scope cleared them; Dispose restores them by index.
		/// </summary>
		readonly object [] _saved = Fields.Select (f => f.GetValue (null)).ToArray ();
		readonly Handler _owner = MainThreadHelper.Dispatcher.Owner;
		readonly SingletonScope _scope = new SingletonScope ();

		public CoreScope (string baseUrl = null)
		{
			// By now _scope has moved HOME to its fresh folder, so the empty database lands here.
			Directory.CreateDirectory (Path.Combine (_scope.Home, "Documents"));
			TestSettings.Url = baseUrl;
			_scope.Register (typeof (TestSettings));
			foreach (var f in Fields)
				f.SetValue (null, null);
			MainThreadHelper.Dispatcher.Owner = new Handler (Looper.MainLooper);
		}

		public static FieldInfo Field (Type type, string name)
		{
			return type.GetField (name, BindingFlags.Static | BindingFlags.NonPublic);
		}

		public void Dispose ()
		{
			// Lets queued main-thread work finish before its singletons are swapped back.
			Looper.MainLooper.RunUntilIdle ();
			// Index 1 is SQLiteManager._instance, so connections are closed only if a manager was
			// created in the scope, and before _scope.Dispose deletes the folder they use.
			if (Fields [1].GetValue (null) != null) {
				SQLiteManager.SyncConnection.Close ();
				SQLiteManager.AsyncConnection.CloseAsync ().Wait ();
			}
			for (int i = 0; i < Fields.Length; i++)
				Fields [i].SetValue (null, _saved [i]);
			MainThreadHelper.Dispatcher.Owner = _owner;
			_scope.Dispose ();
		}
	}

	/// <summary>
	/// The backend on a free 127.0.0.1 port. Answer gives (status, JSON body) for a request and its body;
	/// Refuse () closes the port until Accept (). Requests logs "METHOD path Authorization".
	/// </summary>
	public sealed class TestServer : IDisposable
	{
		readonly HttpListener _listener = new HttpListener ();
		public readonly string Url;
		public Func<HttpListenerRequest, string, Tuple<int, string>> Answer = (r, b) => Tuple.Create (200, "{}");
		public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string> ();

		public TestServer ()
		{
			var probe = new TcpListener (IPAddress.Loopback, 0);
			probe.Start ();
			Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
			probe.Stop ();
			_listener.Prefixes.Add (Url);
			Accept ();
		}

		public void Accept ()
		{
			_listener.Start ();
			// Each Accept starts its own loop, which ends once Refuse stops the listener.
			Task.Run (async () => {
				while (_listener.IsListening) {
					var c = await _listener.GetContextAsync ();
					var body = new StreamReader (c.Request.InputStream).ReadToEnd ();
					// A request without Authorization is logged with a trailing space, e.g. "GET
					// /x ".
					Requests.Enqueue (c.Request.HttpMethod + " " + c.Request.Url.AbsolutePath + " " + c.Request.Headers ["Authorization"]);
					var answer = Answer (c.Request, body);
					c.Response.StatusCode = answer.Item1;
					c.Response.ContentType = "application/json";
					var bytes = Encoding.UTF8.GetBytes (answer.Item2);
					c.Response.OutputStream.Write (bytes, 0, bytes.Length);
					c.Response.Close ();
				}
			});
		}

		public void Refuse ()
		{
			_listener.Stop ();
		}

		public void Dispose ()
		{
			_listener.Close ();
		}
	}
}
