// Stand-in for the app's backend: a small local server of the REST API under /api/v1 that the app calls, the OAuth2 token endpoints,
// the news feeds and the useful links page, keeping its data in memory, seeded from seed.json.
using System;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Logging;

namespace Server
{
	public static class Program
	{
		// Listens on http://localhost:8000/ unless --urls (or ASPNETCORE_URLS) says otherwise.
		public static WebApplication Build (string[] args)
		{
			var builder = WebApplication.CreateBuilder (args);
			if (builder.Configuration["urls"] == null)
				builder.WebHost.UseUrls ("http://localhost:8000");
			builder.Logging.AddFilter ("Microsoft.AspNetCore", LogLevel.Warning);
			var app = builder.Build ();
			lock (Store.Gate)
				Store.Load (Path.Combine (AppContext.BaseDirectory, "seed.json"));
			var api = app.MapGroup ("/api/v1");
			Auth.Map (app, api);
			Quiz.Map (api);
			Battles.Map (api);
			Pages.Map (app);
			return app;
		}

		public static void Main (string[] args) => Build (args).Run ();
	}
}
