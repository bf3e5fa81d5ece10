/*
 * Read-only settings for reaching the backend: base and API addresses, OAuth endpoints, client
 * credentials, static content and web page links.
 */
namespace App.Core.Comm
{
    public interface IConfigApi
    {
        string BaseUrl { get; }

        string ApiUri { get; }
        string OAuthUri { get; }
        string OAuthFacebookUri { get; }

        string ClientId { get; }
        string ClientSecret { get; }

        string StaticBackendUrl { get;  }

        string ContributeUrl { get; }
        string UsefulLinksUrl { get; }
        string FacebookUrl { get; }
    }
}
