/*
 * Groups a list of animation components under one Id; Json.NET reads and writes that list under
 * the key Animations.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace lanvoto.models.LessonData.Card.Animations
{
	/// <summary>
	/// 课业行为属性集合
	/// </summary>
	public class AnimationPlayItem
	{
		public string Id { get; set; }

		[JsonProperty("Animations")]
		public List<AnimationComponent> WithItemAnimations { get; set; }
	}
}
