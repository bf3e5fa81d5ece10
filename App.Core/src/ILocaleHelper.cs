/*
 * Turns a string into localized text; the view models pass it resource keys such as "QuizTrue".
 */
namespace App.Core
{
    public interface ILocaleHelper
    {
        string Localize(string s);
    }
};
