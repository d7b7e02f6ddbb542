/*
 * Marks courses as official or user-made, and tracks the state of a retrieval.
 */
using lanvoto.models.LessonData.Card;
using lanvoto.models.LessonData.Card.Animations;
using System.Xml.Serialization;
namespace lanvoto.models
{
	public enum CourseType
	{
		Official,
		User
	}

	public enum RetrievingState
	{
		Complete,
		Checking,
		Failed
	}
}
