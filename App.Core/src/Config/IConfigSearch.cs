/*
 * Holds one read-only integer, the page size for search configuration.
 */
namespace App.Core.Config
{
    public interface IConfigSearch
    {
        int PageSize { get; }
    }
}
