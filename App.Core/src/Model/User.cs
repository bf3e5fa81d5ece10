using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using App.Core.Comm;
using Ixsavik.Language;
using Ixsavik.Storage;
using SQLite;

namespace App.Core.Model
{
    /// <summary>
    /// The server's user. The current one is the only row of its table, together with the
    /// credentials that let a restart log in again.
    /// </summary>
    public class User
    {
        const int CURRENT_ROW = 1;

        static User _currentUser;

        public static event EventHandler<User> UserChanged;

        public static User CurrentUser
        {
            get { return _currentUser; }
            private set
            {
                _currentUser = value;
                UserChanged?.Invoke(null, value);
            }
        }

        [PrimaryKey]
        public int LocalId { get; set; }

        public string Username { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        public string Language { get; set; }
        public string Country { get; set; }
        public string Zipcode { get; set; }
        public string Birthyear { get; set; }
        public string HashedUser { get; set; }
        public string FacebookAccessToken { get; set; }
        public bool IsValidMember { get; set; }
        public bool IsFacebookEnabled { get; set; }
        public bool EmailIsInvalid { get; set; }

        /// <summary>
        /// The favourite question ids as stored, e.g. "4,17".
        /// </summary>
        public string FavoriteQuestionIds { get; set; }

        [Ignore]
        public List<int> FavoriteQuestions
        {
            get { return string.IsNullOrEmpty(FavoriteQuestionIds) ? new List<int>() : FavoriteQuestionIds.Split(',').Select(int.Parse).ToList(); }
            set { FavoriteQuestionIds = value == null ? null : string.Join(",", value); }
        }

        public string GetLanguage()
        {
            return string.IsNullOrEmpty(Language) ? Locale.Instance.CultureInfo.Name : Language;
        }

        public bool IsFavoriteQuestion(int questionId)
        {
            return FavoriteQuestions.Contains(questionId);
        }

        public void AddFavoriteQuestion(int questionId)
        {
            SetFavorite(questionId, true);
        }

        public void RemoveFavoriteQuestion(int questionId)
        {
            SetFavorite(questionId, false);
        }

        /// <summary>
        /// Changes this user and, when it is an older copy of the current user, the current one
        /// too, which is then stored.
        /// </summary>
        void SetFavorite(int questionId, bool favorite)
        {
            foreach (var user in new[] { this, CurrentUser }.Where(u => u != null && u.Username == Username).Distinct())
            {
                var ids = user.FavoriteQuestions;
                ids.Remove(questionId);
                if (favorite)
                    ids.Add(questionId);
                user.FavoriteQuestions = ids;
            }

            if (CurrentUser != null && CurrentUser.Username == Username)
                SQLiteManager.SyncConnection.Update(CurrentUser);
        }

        /// <summary>
        /// Loads the stored user and logs it in again, or creates a device user on the first start.
        /// The stored user is current before the network is asked, so it stays usable offline.
        /// </summary>
        public static async Task<User> InitUser()
        {
            var stored = SQLiteManager.SyncConnection.Table<User>().FirstOrDefault();
            if (stored == null)
                return await CreateNewUser();

            CurrentUser = stored;
            if (!string.IsNullOrEmpty(stored.Password))
                await Api.Instance.Login(stored.Username, stored.Password);
            else if (!string.IsNullOrEmpty(stored.FacebookAccessToken))
                Api.Instance.AuthorizeFacebook(stored.FacebookAccessToken);

            return await ReloadUser();
        }

        /// <summary>
        /// Loads the current user again from the server; it stays current with its stored credentials.
        /// </summary>
        public static async Task<User> ReloadUser()
        {
            var stored = CurrentUser;
            return Store(await Api.Instance.GetUser(stored.Username), stored.Password, stored.FacebookAccessToken);
        }

        public static async Task<User> CreateNewUser()
        {
            var user = await Api.Instance.CreateUser(Locale.Instance.CultureInfo.Name);
            await Api.Instance.Login(user.Username, user.Password);
            return Store(user, user.Password, null);
        }

        public static async Task<User> LoginUser(string username, string password)
        {
            await Api.Instance.Login(username, password);
            var user = await Api.Instance.GetUser(username);
            if (!string.IsNullOrEmpty(user.Language))
                ApplyLanguage(user.Language);
            return Store(user, password, null);
        }

        /// <summary>
        /// Sends the fields set on changes and stores the answer. A Facebook token may answer with
        /// another, already linked user, whose password this device does not know.
        /// </summary>
        public static async Task<User> UpdateUser(User changes)
        {
            var previous = CurrentUser;
            var user = await Api.Instance.UpdateUser(previous.Username, changes);
            bool sameAccount = user.Username == (changes.Username ?? previous.Username);

            if (!string.IsNullOrEmpty(user.Language) && (changes.Language != null || user.Language != previous.Language))
                ApplyLanguage(user.Language);

            return Store(user,
                sameAccount ? changes.Password ?? previous.Password : null,
                changes.FacebookAccessToken ?? (sameAccount ? previous.FacebookAccessToken : null));
        }

        static void ApplyLanguage(string language)
        {
            Locale.Instance.ConfigureLanguage(language);
            TogetherStrings.ResetInstances();
        }

        static User Store(User user, string password, string facebookAccessToken)
        {
            user.LocalId = CURRENT_ROW;
            user.Password = password;
            user.FacebookAccessToken = facebookAccessToken;
            SQLiteManager.SyncConnection.InsertOrReplace(user);
            CurrentUser = user;
            return user;
        }
    }
}
