/*
 * Wraps the backend's REST endpoints for users, topics and levels, rankings, favourites, user
 * questions and battles behind one lazily created shared client. Each public method builds a
 * request with Request, optionally narrows it with Filter, then hands it to Send, which binds the
 * JSON answer to a model type, or to SendBody, which attaches an optional body and returns the raw
 * response. Both run the base class's ExecuteAsync and then Check, which turns any non-2xx status
 * or transport error into an ApiException subtype. The tokens that Login and AuthorizeFacebook
 * obtain are held by one ApiAuthenticator, which is also the base class's Authenticator.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using App.Core.Model;
using Ixsavik.Comm;
using RestSharp;

namespace App.Core.Comm
{
    /// <summary>
    /// The backend client. JSON answers bind through RestSharp's snake_case name variants; errors
    /// become the Api*Exception types.
    /// </summary>
    public class Api : RestBase
    {
        /// <summary>
        /// Created on the first read of Instance; the constructor is private, so every caller
        /// shares this client and its tokens.
        /// </summary>
        static Api _instance;

        public static Api Instance
        {
            get { return _instance ?? (_instance = new Api()); }
        }

        /// <summary>
        /// Supplies BaseUrl for the client, ApiUri as the prefix of every request path, and the
        /// OAuth settings handed to the authenticator.
        /// </summary>
        readonly IConfigApi _config;
        /// <summary>
        /// Same object as the base Authenticator property, kept under its own type so Login and
        /// AuthorizeFacebook can reach its grant methods.
        /// </summary>
        readonly ApiAuthenticator _authenticator;

        Api()
        {
            _config = Ixsavik.Config.Instance<IConfigApi>();
            CreateClient(_config.BaseUrl);
            Authenticator = _authenticator = new ApiAuthenticator(_config);
        }

        #region users

        /// <summary>
        /// Creates an anonymous device account; the answer carries its generated password. Sent
        /// without a token, so a rejected token of the previous user cannot fail it.
        /// </summary>
        public async Task<User> CreateUser(string language)
        {
            var request = Request("users/", Method.POST);
            request.AddJsonBody(new Dictionary<string, object> { { "language", language } });
            // Runs on _client directly, not through the base ExecuteAsync that Send and SendBody
            // use.
            var response = await _client.ExecuteAsync<User>(request);
            Check(response);
            return response.Data;
        }

        public Task Login(string username, string password)
        {
            // Completes only after the authenticator has stored the new tokens; a rejected
            // password surfaces there as ApiOAuthException.
            return _authenticator.PasswordGrant(username, password);
        }

        public void AuthorizeFacebook(string token)
        {
            // Synchronous: the caller is blocked until the convert-token grant has answered and
            // been stored or has thrown.
            _authenticator.ConvertToken(token);
        }

        public Task<User> GetUser(string username)
        {
            return Send<User>(Request("users/" + username + "/"));
        }

        /// <summary>
        /// Sends only the fields that are set on changes.
        /// </summary>
        public Task<User> UpdateUser(string username, User changes)
        {
            // Every known field is listed here, including those the caller left null.
            var fields = new Dictionary<string, object> {
                { "username", changes.Username }, { "email", changes.Email }, { "password", changes.Password },
                { "language", changes.Language }, { "country", changes.Country }, { "zipcode", changes.Zipcode },
                { "birthyear", changes.Birthyear }, { "facebook_access_token", changes.FacebookAccessToken }
            };
            var request = Request("users/" + username + "/", Method.PATCH);
            // Null values are dropped but empty strings stay, so "" is sent as a value while null
            // leaves the field out; e.g. changes with Country "CH" and Zipcode "" and nothing else
            // set send {"country":"CH","zipcode":""}.
            request.AddJsonBody(fields.Where(f => f.Value != null).ToDictionary(f => f.Key, f => f.Value));
            return Send<User>(request);
        }

        #endregion

        #region solo quiz

        public Task<List<Topic>> GetTopics()
        {
            return Send<List<Topic>>(Request("topics/"));
        }

        public Task<Topic> GetTopic(int id)
        {
            return Send<Topic>(Request("topics/" + id + "/"));
        }

        public Task<List<LevelAchievement>> GetLevelStates(int topicId)
        {
            return Send<List<LevelAchievement>>(Request("topics/" + topicId + "/levelstates/"));
        }

        public Task<List<OpinionQuestion>> GetOpinionQuestions()
        {
            return Send<List<OpinionQuestion>>(Request("opinions/"));
        }

        /// <summary>
        /// Returns the raw response rather than a bound model.
        /// </summary>
        public Task<IRestResponse> SaveLevelAttempt(LevelAttempt attempt)
        {
            return SendBody(Request("levelattempts/", Method.POST), attempt);
        }

        public Task<LevelRating> RateLevel(int levelId, int stars)
        {
            var request = Request("levels/" + levelId + "/rating/", Method.POST);
            request.AddJsonBody(new Dictionary<string, object> { { "stars", stars } });
            return Send<LevelRating>(request);
        }

        public Task<Ranking> GetOverallRanking(string filterName, string filterValue)
        {
            // Passes facebookOnly, so a 403 here becomes ApiFacebookAuthorisationException instead
            // of a plain ApiException.
            return Send<Ranking>(Filter(Request("ranking/"), filterName, filterValue), true);
        }

        public Task<Ranking> GetRanking(int topicId, string filterName, string filterValue)
        {
            return Send<Ranking>(Filter(Request("topics/" + topicId + "/ranking/"), filterName, filterValue), true);
        }

        #endregion

        #region favorites, about, contributions

        public Task<List<FavoriteQuestion>> GetFavoriteFurtherInfos()
        {
            return Send<List<FavoriteQuestion>>(Request("favorites/"));
        }

        public Task SaveFavoriteQuestion(int questionId)
        {
            return SendBody(Request("favorites/", Method.POST), new Dictionary<string, object> { { "question", questionId } });
        }

        public Task DeleteFavoriteQuestion(int questionId)
        {
            // A null body means the DELETE is sent without one.
            return SendBody(Request("favorites/" + questionId + "/", Method.DELETE), null);
        }

        public Task<About> GetAbout()
        {
            return Send<About>(Request("about/"));
        }

        /// <summary>
        /// Members send the username choice, guests their e-mail; the image goes up as a file.
        /// </summary>
        public Task SaveUserQuestion(UserQuestion question)
        {
            var request = Request("userquestions/", Method.POST);
            // Forces multipart even when no image is attached, so the text fields always travel as
            // form parts.
            request.AlwaysMultipartFormData = true;
            request.AddParameter("name", question.Name);
            // The e-mail branch wins whenever EmailAdress is non-null, even if empty, and
            // show_username is then not sent at all.
            if (question.EmailAdress != null)
                request.AddParameter("email", question.EmailAdress);
            else
                request.AddParameter("show_username", question.ShowUsername ? "true" : "false");
            if (!string.IsNullOrEmpty(question.ImageFilePath))
                request.AddFile("image", question.ImageFilePath);
            return SendBody(request, null);
        }

        #endregion

        #region battle

        public Task<List<Battle>> GetBattleChallenges()
        {
            return Send<List<Battle>>(Request("battles/challenges/"));
        }

        public Task<List<Battle>> GetBattleHistory()
        {
            return Send<List<Battle>>(Request("battles/history/"));
        }

        /// <summary>
        /// Id 0 asks for a random battle: an open one is joined or a new one is opened.
        /// </summary>
        public Task<Battle> GetBattle(int id, string extra)
        {
            // Any positive id is fetched directly; 0 and negative ids both take the random path.
            if (id > 0)
                return Send<Battle>(Request("battles/" + id + "/"));

            var request = Request("battles/random/", Method.POST);
            // The POST carries an empty JSON object as its body.
            request.AddJsonBody(new Dictionary<string, object>());
            return Send<Battle>(request);
        }

        public Task<Battle> CreateBattleChallenge(string username)
        {
            var request = Request("battles/", Method.POST);
            request.AddJsonBody(new Dictionary<string, object> { { "opponent", username } });
            return Send<Battle>(request);
        }

        public async Task<bool> DeleteBattle(int id)
        {
            try
            {
                await SendBody(Request("battles/" + id + "/", Method.DELETE), null);
            }
            catch (ApiException e) when (!(e is ApiConnectionException || e is ApiAuthorisationException || e is ApiOAuthException))
            {
                // Connection, authorisation and OAuth failures pass through unchanged; any other
                // ApiException, such as a validation or generic failure, is rethrown as
                // ApiDeleteBattleException with the same message but without the original as inner
                // exception.
                throw new ApiDeleteBattleException(e.Message);
            }
            // Every failure throws, so the result is only ever true.
            return true;
        }

        public Task<IRestResponse> SaveFight(Fight fight)
        {
            return SendBody(Request("fights/", Method.POST), fight);
        }

        public Task<PlayersSuggestions> GetPlayersSuggestions()
        {
            return Send<PlayersSuggestions>(Request("players/suggestions/"));
        }

        public Task<List<BattlePlayer>> SearchBattlePlayer(string query, string limit, string offset)
        {
            var request = Request("players/");
            // Limit and offset are passed on as the given strings.
            request.AddQueryParameter("search", query);
            request.AddQueryParameter("limit", limit);
            request.AddQueryParameter("offset", offset);
            return Send<List<BattlePlayer>>(request);
        }

        public Task<List<BattlePlayer>> GetFacebookFriends()
        {
            // facebookOnly turns a 403 into ApiFacebookAuthorisationException.
            return Send<List<BattlePlayer>>(Request("players/facebook-friends/"), true);
        }

        #endregion

        #region calls

        RestRequest Request(string path, Method method = Method.GET)
        {
            // Paths are appended to ApiUri as plain strings; the client itself was created with
            // BaseUrl.
            return new RestRequest(_config.ApiUri + path, method);
        }

        static RestRequest Filter(RestRequest request, string filterName, string filterValue)
        {
            // Without a filter name the request is returned unchanged; e.g. Filter(r, "country",
            // "CH") adds the query parameter country=CH.
            if (!string.IsNullOrEmpty(filterName))
                request.AddQueryParameter(filterName, filterValue);
            return request;
        }

        async Task<T> Send<T>(RestRequest request, bool facebookOnly = false)
        {
            var response = await ExecuteAsync<T>(request);
            // Check runs before Data is read, so a failed call throws instead of returning a
            // partly bound or empty result.
            Check(response, facebookOnly);
            return response.Data;
        }

        async Task<IRestResponse> SendBody(RestRequest request, object body)
        {
            // A null body adds nothing, as for deletes and for multipart requests whose parameters
            // are already attached.
            if (body != null)
                request.AddJsonBody(body);
            var response = await ExecuteAsync(request);
            Check(response);
            return response;
        }

        /// <summary>
        /// Maps a failed response to its exception. RestSharp reports a transport failure as
        /// status 0 instead of throwing. A 401 here has already been refreshed and resent once.
        /// </summary>
        static void Check(IRestResponse response, bool facebookOnly = false)
        {
            // A null response is treated like a transport failure with status 0.
            int status = response == null ? 0 : (int)response.StatusCode;
            // A 2xx still fails when RestSharp recorded an ErrorException, e.g. a 200 whose JSON
            // could not be bound; that case matches none of the branches below and ends as a plain
            // ApiException carrying the error.
            if (status >= 200 && status < 300 && response.ErrorException == null)
                return;

            // The message joins method, resource and status with RestSharp's error message, or
            // with the response body when there is none.
            string message = response == null ? "No response" : response.Request.Method + " " + response.Request.Resource + " " + status + " " + (response.ErrorMessage ?? response.Content);
            if (status == 0)
                throw new ApiConnectionException(message, response?.ErrorException);
            if (status == (int)HttpStatusCode.Unauthorized)
                throw new ApiAuthorisationException(message);
            // A 403 counts as a Facebook failure only when the caller asked for it; otherwise it
            // falls through to the generic exception.
            if (status == (int)HttpStatusCode.Forbidden && facebookOnly)
                throw new ApiFacebookAuthorisationException(message);
            // A 400 carries per-field errors parsed from the body, which callers map onto their
            // validators.
            if (status == (int)HttpStatusCode.BadRequest)
                throw new ApiValidationException(message, FieldErrors(response.Content));
            throw new ApiException(message, response.ErrorException);
        }

        /// <summary>
        /// Reads {"field_name": ["error", ...]} into items named like the C# property (FieldName).
        /// </summary>
        static List<ApiFieldValidationException> FieldErrors(string content)
        {
            var fields = new List<ApiFieldValidationException>();
            object json;
            // Null content is parsed as ""; anything that is not a JSON object yields an empty
            // list, so the validation exception still gets a non-null list.
            if (!SimpleJson.TryDeserializeObject(content ?? "", out json) || !(json is IDictionary<string, object>))
                return fields;

            foreach (var pair in (IDictionary<string, object>)json)
            {
                // Entries whose value is not an array, e.g. a plain string, are skipped.
                var errors = pair.Value as IList<object>;
                if (errors == null)
                    continue;
                // Empty parts are dropped, so "non_field_errors" becomes NonFieldErrors and
                // "__all__" becomes All.
                string field = string.Concat(pair.Key.Split('_').Where(p => p.Length > 0).Select(p => char.ToUpperInvariant(p[0]) + p.Substring(1)));
                // Null messages become empty strings so every error list holds only strings.
                fields.Add(new ApiFieldValidationException(field, errors.Select(e => e == null ? "" : e.ToString()).ToList()));
            }
            return fields;
        }

        #endregion
    }
}
