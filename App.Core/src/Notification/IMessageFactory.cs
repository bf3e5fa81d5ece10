/*
 * Builds a Message from a type string through its single CreateMessage method.
 */
namespace App.Core.Notification
{
    public interface IMessageFactory
    {
        Message CreateMessage(string type);
    }
}
