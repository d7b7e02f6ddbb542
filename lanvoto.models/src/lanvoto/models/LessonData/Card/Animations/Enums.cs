/*
 * Settings for card animations: which properties animate and in which direction, which brush gets
 * colored, the easing curve, the event that starts an animation and the kind of transform.
 */
using System;
using System.ComponentModel;

namespace lanvoto.models.LessonData.Card.Animations
{
	/// <summary>
	/// Each value is one bit, so kinds combine, e.g. FadeTo | ScaleXTo = 4 + 64 = 68.
	/// </summary>
	[Flags]
	public enum AnimationKind
	{
		BlurTo = 1,
		BlurFrom = 2,
		FadeTo = 4,
		FadeFrom = 8,
		RotateTo = 16,
		RotateFrom = 32,
		ScaleXTo = 64,
		ScaleYTo = 128,
		ScaleXFrom = 256,
		ScaleYFrom = 512,
		TranslateXTo = 1024,
		TranslateYTo = 2048,
		TranslateXFrom = 4096,
		TranslateYFrom = 8192,
		/// <summary>
		/// The color kinds use bits 22 and 23, which leaves a gap after 8192.
		/// </summary>
		ColorTo = 4194304,
		ColorFrom = 8388608
	}

	public enum ColorTarget
	{
		Background,
		Foreground,
		BorderBrush,
		Fill,
		Stroke
	}

	public enum EasingType
	{
		Linear,
		Back,
		Bounce,
		Circle,
		Cubic,
		Elastic,
		Quadratic,
		Quartic,
		Quintic,
		Sine
	}

	public enum EventType
	{
		[Description("无")]
		None,
		[Description("入场")]
		Loaded,
		[Description("出场")]
		UnLoaded
	}

	internal enum OffsetTarget
	{
		X,
		Y
	}

	public enum TransformationType
	{
		Render,
		Layout
	}
}
