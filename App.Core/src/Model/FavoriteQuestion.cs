/*
 * A question that also carries the id and name of its topic.
 */
namespace App.Core.Model
{
	public class FavoriteQuestion : Question
	{
	    public int TopicId { get; set; }
        public string TopicName { get; set; }
	}
}
