using System.Net;
using System.Threading.Tasks;
using Ixsavik.Comm;
using RestSharp;

namespace App.Core.Comm
{
    /// <summary>
    /// Holds the OAuth tokens of the current user, got from the password, refresh or Facebook
    /// convert-token grant, and puts the access token on every request.
    /// </summary>
    public class ApiAuthenticator : IRestAuthenticator
    {
        readonly IConfigApi _config;
        readonly RestClient _client;

        string _accessToken;
        string _refreshToken;

        public ApiAuthenticator(IConfigApi config)
        {
            _config = config;
            _client = new RestClient(config.BaseUrl);
        }

        /// <summary>
        /// A 401 is answered by refreshing the tokens, after which RestBase sends the request once
        /// more. Without a refresh token there is nothing to retry with.
        /// </summary>
        public bool ResendRequest(IRestResponse response)
        {
            if (response.StatusCode != HttpStatusCode.Unauthorized || _refreshToken == null)
                return false;

            RefreshTokens();
            return true;
        }

        public void Authenticate(RestRequest request)
        {
            if (_accessToken != null)
                request.AddOrUpdateHeader("Authorization", "Bearer " + _accessToken);
        }

        public void RefreshTokens()
        {
            Store(_client.Execute<Token>(Grant(_config.OAuthUri, "refresh_token", "refresh_token", _refreshToken)));
        }

        public async Task PasswordGrant(string username, string password)
        {
            Store(await _client.ExecuteAsync<Token>(Grant(_config.OAuthUri, "password", "username", username, "password", password)));
        }

        public void ConvertToken(string facebookToken)
        {
            Store(_client.Execute<Token>(Grant(_config.OAuthFacebookUri, "convert_token", "backend", "facebook", "token", facebookToken)));
        }

        RestRequest Grant(string uri, string grantType, params string[] fields)
        {
            var request = new RestRequest(uri, Method.POST);
            request.AddParameter("grant_type", grantType);
            for (int i = 0; i < fields.Length; i += 2)
                request.AddParameter(fields[i], fields[i + 1]);
            request.AddParameter("client_id", _config.ClientId);
            request.AddParameter("client_secret", _config.ClientSecret);
            return request;
        }

        /// <summary>
        /// Keeps the new tokens only on success, so a failed login leaves the current user signed in.
        /// </summary>
        void Store(IRestResponse<Token> response)
        {
            string message = response.Request.Resource + " " + (int)response.StatusCode + " " + (response.ErrorMessage ?? response.Content);
            if (response.StatusCode == 0)
                throw new ApiConnectionException(message, response.ErrorException);
            if (response.StatusCode == HttpStatusCode.BadRequest || response.StatusCode == HttpStatusCode.Unauthorized)
                throw new ApiOAuthException(message);
            if (response.StatusCode != HttpStatusCode.OK || response.Data == null || response.Data.AccessToken == null)
                throw new ApiException(message, response.ErrorException);

            _accessToken = response.Data.AccessToken;
            _refreshToken = response.Data.RefreshToken;
        }

        public class Token
        {
            public string AccessToken { get; set; }
            public string RefreshToken { get; set; }
        }
    }
}
