using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using Android.OS;
using Android.Runtime;
using App.Core;
using App.Core.Comm;
using App.Core.Model;
using App.Core.Notification;
using App.Core.Styles;
using GalaSoft.MvvmLight.Ioc;
using Ixsavik.Language;
using Ixsavik.Storage;

namespace App.Tests
{
	/// <summary>
	/// The app on a phone with this device language and a fresh data folder, driven through stubs/Host.
	/// Start runs the app as a new process would: the app's singletons and the platform's screens are reset, the data kept.
	/// </summary>
	public sealed class HostSession : IDisposable
	{
		static readonly FieldInfo [] Singletons = new [] {
			(typeof (AppController), "_instance"), (typeof (SQLiteManager), "_instance"), (typeof (Locale), "_instance"),
			(typeof (User), "_currentUser"), (typeof (User), "UserChanged"), (typeof (Api), "_instance"),
			(typeof (TogetherStrings), "_resourceManagerInstance"), (typeof (TogetherStrings), "_defaultResourceManagerInstance"),
			(typeof (LocalStorageHelper), "_instance"), (typeof (NotificationManager), "_instance"), (typeof (AnalyticsHelper), "instance"),
			(typeof (NetHelper), "_instance"), (typeof (OpinionQuestion), "_list")
		}.Select (p => p.Item1.GetField (p.Item2, BindingFlags.Static | BindingFlags.NonPublic)).ToArray ();

		readonly SingletonScope _scope = new SingletonScope ();
		readonly object [] _saved = Singletons.Select (f => f.GetValue (null)).ToArray ();

		public Host.Host Host { get; private set; }

		// Runs a job against a fresh stubs/Server on http://localhost:8000/, the Development profile's address.
		public static async Task WithServer (Func<Task> job)
		{
			var server = Server.Program.Build (new [] { "--urls", "http://localhost:8000" });
			await server.StartAsync ();
			try {
				await job ();
			} finally {
				await server.StopAsync ();
				await server.DisposeAsync ();
			}
		}

		// A client of the server signed in as the user, as another phone would be.
		public static async Task<HttpClient> SignedIn (Server.User user)
		{
			var http = new HttpClient { BaseAddress = new Uri ("http://localhost:8000/") };
			var r = await http.PostAsync ("o/token/", new FormUrlEncodedContent (new Dictionary<string, string> {
				["grant_type"] = "password", ["username"] = user.Username, ["password"] = user.Password,
				["client_id"] = Server.Store.ClientId, ["client_secret"] = Server.Store.ClientSecret
			}));
			var token = (await r.Content.ReadFromJsonAsync<JsonElement> ()).GetProperty ("access_token").GetString ();
			http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue ("Bearer", token);
			return http;
		}

		public HostSession (string deviceCulture = "en-US")
		{
			CultureInfo.CurrentCulture = new CultureInfo (deviceCulture);
			Close ();
			foreach (var f in Singletons)
				f.SetValue (null, null);
		}

		/// <summary>Starts the app from its launcher, as a person does; returns what the host printed (nothing unless it crashed).</summary>
		public string Start ()
		{
			Close ();
			Reset ();
			Host = new Host.Host ();
			return Host.Start ();
		}

		/// <summary>Runs host commands and returns what they printed.</summary>
		public string Run (params string [] commands)
		{
			return string.Concat (commands.Select (Host.Run));
		}

		// Closes every screen and lets the queue and the app's work run out, such as the attempt that a quiz left open saves.
		void Close ()
		{
			Host?.Run ("quit");
			foreach (var activity in Platform.Activities.Reverse ().ToList ())
				activity.Finish ();
			Looper.MainLooper.RunUntilIdle ();
			Platform.Dialogs.ToList ().ForEach (d => d.Dismiss ());
			Platform.Intents.Clear ();
		}

		void Reset ()
		{
			if (Singletons [1].GetValue (null) is SQLiteManager m && m != _saved [1]) {
				SQLiteManager.SyncConnection.Close ();
				SQLiteManager.AsyncConnection.CloseAsync ().Wait ();
			}
			foreach (var f in Singletons)
				f.SetValue (null, null);
			SimpleIoc.Default.Reset ();
			BaseStyles.CurrentBattleSchema = null;
			_scope.Register (null);
		}

		public void Dispose ()
		{
			Close ();
			Reset ();
			for (int i = 0; i < Singletons.Length; i++)
				Singletons [i].SetValue (null, _saved [i]);
			_scope.Dispose ();
		}
	}
}
