/*
 * Four question kinds; FavoriteFurtherInfoViewModel derives an answer text for every kind except
 * OPINION.
 */
namespace App.Core.Model
{
    public enum QuestionTypeEnum
    {
        MULTIPLE,
        BOOLEAN,
        RANGE,
        OPINION,
    }
}
