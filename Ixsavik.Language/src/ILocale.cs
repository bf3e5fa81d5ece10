namespace Interfaces
{
    /// <summary>
    /// The language singleton's role; Locale implements it.
    /// </summary>
    public interface ILocale
    {
    }
}
