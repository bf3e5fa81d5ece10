/*
 * Contract RestBase uses to stamp credentials, refresh tokens and request one resend.
 */
namespace Ixsavik.Comm
{
    using RestSharp;

    public interface IRestAuthenticator
    {
        bool ResendRequest(IRestResponse response);

        void Authenticate(RestRequest request);

        void RefreshTokens();
    }
}
