/*
 * Tests RestBase against a local HttpListener that the constructor starts on a free loopback port
 * and answers from a background loop. Requests go through Api, which only points RestBase's client
 * at that listener. The shared _hits counter rises once per request the listener accepts, so tests
 * reset it to zero before each case they count.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Ixsavik.Comm;
using RestSharp;
using Xunit;

namespace App.Tests
{
	public class RestBaseTests : IDisposable
	{
		class Api : RestBase
		{
			public Api (string baseUrl) { CreateClient (baseUrl); }
		}

		public class Dto
		{
			public int A { get; set; }
		}

		readonly HttpListener _listener = new HttpListener ();
		readonly Api _api;
		int _hits;

		/// <summary>Serves /html (a 500 error page labelled as JSON), /blank, /array, and {"A":7} elsewhere.</summary>
		public RestBaseTests ()
		{
			// Port 0 makes the OS pick a free port; the probe is stopped so HttpListener can bind
			// that same port.
			var probe = new TcpListener (IPAddress.Loopback, 0);
			probe.Start ();
			var url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
			probe.Stop ();
			_listener.Prefixes.Add (url);
			_listener.Start ();
			_api = new Api (url);
			// The loop has no exit of its own; after Dispose closes the listener, the pending
			// GetContextAsync throws and the task stops.
			Task.Run (async () => {
				while (true) {
					var c = await _listener.GetContextAsync ();
					Interlocked.Increment (ref _hits);
					var path = c.Request.Url.AbsolutePath;
					c.Response.StatusCode = path == "/html" ? 500 : 200;
					// Every reply claims JSON, even the /html error page and the blank body.
					c.Response.ContentType = "application/json";
					var body = path == "/html" ? "<!DOCTYPE html><html><body><h1>500 Internal Server Error</h1></body></html>"
						: path == "/blank" ? " \n" : path == "/array" ? "[{\"A\":1},{\"A\":2}]" : "{\"A\":7}";
					var bytes = Encoding.UTF8.GetBytes (body);
					c.Response.OutputStream.Write (bytes, 0, bytes.Length);
					c.Response.Close ();
				}
			});
		}

		public void Dispose ()
		{
			_listener.Close ();
		}

		[Fact]
		public async Task NonJsonBodyDeserializesToDefaults ()
		{
			var page = _api.ExecuteSync<Dto> (new RestRequest ("html"));
			Assert.Equal (HttpStatusCode.InternalServerError, page.StatusCode);
			// An unparsable body is expected to leave ErrorException null and Data a default Dto
			// rather than null, so A reads 0.
			Assert.Null (page.ErrorException);
			Assert.Equal (0, page.Data.A);
			page = await _api.ExecuteAsync<Dto> (new RestRequest ("html"));
			Assert.Null (page.ErrorException);
			Assert.Equal (0, page.Data.A);
			Assert.Equal (0, (await _api.ExecuteAsync<Dto> (new RestRequest ("blank"))).Data.A);

			Assert.Equal (7, _api.ExecuteSync<Dto> (new RestRequest ("ok")).Data.A);
			Assert.Equal (2, (await _api.ExecuteAsync<List<Dto>> (new RestRequest ("array"))).Data [1].A);
		}

		/// <summary>
		/// A request whose body read fails with the given status on its first <paramref name="failures"/> sends,
		/// as a connection dropped while receiving does; RestSharp reports it on the response.
		/// </summary>
		static RestRequest Failing (int failures, WebExceptionStatus status = WebExceptionStatus.ReceiveFailure)
		{
			var request = new RestRequest ("ok");
			var sends = 0;
			// sends lives in the closure, so its count carries across resends of this request
			// object.
			request.ResponseWriter = s => {
				if (++sends <= failures)
					throw new WebException ("dropped", status);
				s.CopyTo (System.IO.Stream.Null);
			};
			return request;
		}

		[Fact]
		public void SyncCallsRetryADroppedReceiveUpToThreeAttempts ()
		{
			foreach (var execute in new Func<RestRequest, IRestResponse> [] { r => _api.ExecuteSync<Dto> (r), r => _api.ExecuteSync (r) }) {
				_hits = 0;
				// Failing(2) fails on hits 1 and 2 and reads the body on hit 3, so the result is
				// OK with no error.
				var response = execute (Failing (2));
				Assert.Equal (3, _hits);
				Assert.Equal (HttpStatusCode.OK, response.StatusCode);
				Assert.Null (response.ErrorException);

				_hits = 0;
				// A read that never succeeds stops at three sends, and the error is reported on
				// the response instead of thrown.
				response = execute (Failing (int.MaxValue));
				Assert.Equal (3, _hits);
				Assert.Equal (WebExceptionStatus.ReceiveFailure, ((WebException)response.ErrorException).Status);

				_hits = 0;
				// Any other status is not retried: one send, and the WebException escapes the
				// call.
				var other = Assert.Throws<WebException> (() => execute (Failing (1, WebExceptionStatus.ConnectionClosed)));
				Assert.Equal (WebExceptionStatus.ConnectionClosed, other.Status);
				Assert.Equal (1, _hits);
			}
		}
	}
}
