/*
 * Supplies one read-only contact email address as configuration for the about feature.
 */
namespace App.Core.Config
{
    public interface IConfigAbout
    {
        string CaldezoContactEmail { get; }
    }
}
