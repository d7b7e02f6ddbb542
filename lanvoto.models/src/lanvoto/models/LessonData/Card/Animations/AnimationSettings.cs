namespace lanvoto.models.LessonData.Card.Animations
{
    /// <summary>
    /// 元素的动画设置
    /// </summary>
    public class AnimationSettings
    {
    }
}
