/*
 * Wraps a RestClient with optional authentication, a guard that keeps non-JSON text away from the
 * deserializer, and a small retry loop for receive failures. A subclass must call CreateClient
 * before any Execute method, because it sets both the client and the response-cleaning delegate.
 * Each Execute method authenticates the request, sends it, and lets the Authenticator ask for one
 * re-authenticated resend. Any exception goes to HandleException, which either asks for another
 * loop pass or rethrows.
 */
using System;
using RestSharp;
using System.Net;
using System.Threading.Tasks;

namespace Ixsavik.Comm
{
    public class RestBase
    {
        #region properties

        /// <summary>
        /// When null, requests go out unchanged and no resend check is made.
        /// </summary>
        public IRestAuthenticator Authenticator { get; set; }
        /// <summary>
        /// Null until CreateClient runs; subclasses can read it but only this class sets it.
        /// </summary>
        protected RestClient _client { get; private set; }

        /// <summary>
        /// Built in CreateClient and attached to typed requests as their pre-deserialization hook.
        /// </summary>
        Action<IRestResponse> _jsonifyResponse;
        /// <summary>
        /// Counts loop passes, not sends: an authenticator-driven resend inside one pass does not
        /// add an attempt.
        /// </summary>
        const int MAX_ATTEMPTS = 3;

        #endregion

        protected void CreateClient(string baseUrl)
        {
            _client = new RestClient(baseUrl);

            // removes any non-JSON objects from failed responses
            // eg apache 500/404/etc pages
            // this prevents a RestSharp JSON parsing error
            _jsonifyResponse = resp =>
            {
                // Blank content is replaced first so that Trim()[0] below always has a character
                // to read.
                if (string.IsNullOrWhiteSpace(resp.Content))
                {
                    resp.Content = "{}";
                }

                // Only the first non-space character is checked: "  [1,2]" stays as is, while an
                // HTML page starting with "<" becomes "{}", leaving the deserializer an empty
                // object.
                var firstChar = resp.Content.Trim()[0].ToString();
                if (firstChar != "{" && firstChar != "[")
                {
                    resp.Content = "{}";
                }
            };
        }

        #region calls

        public virtual async Task<IRestResponse<T>> ExecuteAsync<T>(RestRequest request, bool refreshTokens = false)
        {
            if (Authenticator != null)
            {
                // Refreshing happens before Authenticate so the request is stamped with the new
                // tokens.
                if (refreshTokens)
                {
                    Authenticator.RefreshTokens();
                }

                Authenticator.Authenticate(request);
            }

            request.OnBeforeDeserialization = _jsonifyResponse;

            bool retryRequest = true;
            IRestResponse<T> response = null;
            int numberOfAttempts = 0;

            while (retryRequest)
            {
                try
                {
                    ++numberOfAttempts;
                    response = await _client.ExecuteTaskAsync<T>(request);
                    // Only one resend per pass: the second response is returned without asking
                    // ResendRequest again.
                    if (Authenticator != null
                        && Authenticator.ResendRequest(response))
                    {
                        Authenticator.Authenticate(request);
                        response = await _client.ExecuteTaskAsync<T>(request);
                    }

                    retryRequest = false;
                }
                catch (Exception e)
                {
                    // For a ReceiveFailure this returns true on attempts 1 and 2; any other
                    // exception is rethrown from inside HandleException, so the throw below runs
                    // only once retries are used up.
                    retryRequest = HandleException(e, numberOfAttempts);
                    if (!retryRequest)
                    {
                        throw;
                    }
                }
            }

            return response;
        }

        /// <summary>
        /// Same flow as the typed async overload, minus the JSON-cleaning hook.
        /// </summary>
        public virtual async Task<IRestResponse> ExecuteAsync(RestRequest request, bool refreshTokens = false)
        {
            if (Authenticator != null)
            {
                if (refreshTokens)
                {
                    Authenticator.RefreshTokens();
                }

                Authenticator.Authenticate(request);
            }

            bool retryRequest = true;
            IRestResponse response = null;
            int numberOfAttempts = 0;

            while (retryRequest)
            {
                try
                {
                    ++numberOfAttempts;
                    response = await _client.ExecuteTaskAsync(request);
                    if (this.Authenticator != null
                        && Authenticator.ResendRequest(response))
                    {
                        Authenticator.Authenticate(request);
                        response = await _client.ExecuteTaskAsync(request);
                    }

                    retryRequest = false;
                }
                catch (Exception e)
                {
                    retryRequest = HandleException(e, numberOfAttempts);
                    if (!retryRequest)
                    {
                        throw;
                    }
                }
            }

            return response;
        }

        /// <summary>
        /// Unlike the async overloads, errors reported in response.ErrorException are also fed to
        /// HandleException, and exhausted retries return the last response instead of throwing.
        /// </summary>
        public virtual IRestResponse<T> ExecuteSync<T>(RestRequest request, bool refreshTokens = false) where T : new()
        {
            if (Authenticator != null)
            {
                if (refreshTokens)
                {
                    Authenticator.RefreshTokens();
                }

                Authenticator.Authenticate(request);
            }

            request.OnBeforeDeserialization = _jsonifyResponse;

            bool retryRequest = true;
            IRestResponse<T> response = null;
            int numberOfAttempts = 0;

            while (retryRequest)
            {
                try
                {
                    ++numberOfAttempts;
                    response = _client.Execute<T>(request);
                    if (this.Authenticator != null
                        && Authenticator.ResendRequest(response))
                    {
                        Authenticator.Authenticate(request);
                        response = _client.Execute<T>(request);
                    }

                    // If ErrorException is not a ReceiveFailure, HandleException throws it here,
                    // the catch below passes it to HandleException again, and that throw leaves
                    // the method.
                    if (response.ErrorException != null)
                    {
                        retryRequest = HandleException(response.ErrorException, numberOfAttempts);
                        if (retryRequest)
                        {
                            // Skips the assignment below so the loop sends again.
                            continue;
                        }
                    }

                    retryRequest = false;
                }
                catch (Exception e)
                {
                    // When a thrown ReceiveFailure exhausts retries, the method returns the
                    // response left by the last completed send, or null if none completed.
                    retryRequest = HandleException(e, numberOfAttempts);
                }
            }

            return response;
        }

        /// <summary>
        /// Has no refreshTokens option and attaches no deserialization hook; otherwise mirrors the
        /// typed sync method.
        /// </summary>
        public virtual IRestResponse ExecuteSync(RestRequest request)
        {
            if (this.Authenticator != null)
            {
                Authenticator.Authenticate(request);
            }

            bool retryRequest = true;
            IRestResponse response = null;
            int numberOfAttempts = 0;

            while (retryRequest)
            {
                try
                {
                    ++numberOfAttempts;
                    response = _client.Execute(request);
                    if (this.Authenticator != null
                        && Authenticator.ResendRequest(response))
                    {
                        Authenticator.Authenticate(request);
                        response = _client.Execute(request);
                    }

                    if (response.ErrorException != null)
                    {
                        retryRequest = HandleException(response.ErrorException, numberOfAttempts);
                        if (retryRequest)
                        {
                            continue;
                        }
                    }

                    retryRequest = false;
                }
                catch (Exception e)
                {
                    retryRequest = HandleException(e, numberOfAttempts);
                }
            }

            return response;
        }

        #endregion

        /// <summary>
        /// Returns whether the caller should loop again; it never returns for anything but a
        /// WebException with status ReceiveFailure.
        /// </summary>
        private bool HandleException(Exception e, int numberOfAttempts)
        {
            if (e is WebException && ((WebException)e).Status == WebExceptionStatus.ReceiveFailure)
            {
                Console.WriteLine("ReceiveFailure, retrying");
                // With MAX_ATTEMPTS 3, attempts 1 and 2 retry and attempt 3 returns false: the async
                // calls then rethrow it, the sync calls return the response that carries it.
                return numberOfAttempts < MAX_ATTEMPTS;
            }

            // Because of this throw, every non-retryable exception propagates out of the callers'
            // catch blocks.
            throw e;
        }
    }
}
