/*
 * Holds one animation reference, pairing its own Id with the AnimationId it points to.
 */
namespace lanvoto.models.LessonData.Card.Animations
{
    /// <summary>
    /// 课业行为属性
    /// </summary>
    public class AnimationComponent
    {
        public string Id { get; set; }

        public string AnimationId { get; set; }
    }
}
