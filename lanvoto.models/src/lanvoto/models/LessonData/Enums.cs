/*
 * Enumerations tagging lesson content by source catalog and element kind, plus bit flags for
 * preview resources and user-resource saving.
 */
using System;
using lanvoto.models.LessonData;
using System.Xml.Serialization;
using Newtonsoft.Json;
namespace lanvoto.models.LessonData
{
	public enum CoursewareCatelog : uint
	{
		Lantevan,
		Self,
		UserResource
	}

	public enum ElementType
	{
		Mind = 1,
		Chemistry,
		Physical,
		Math,
		Text,
		Image,
		Geometry,
		Table,
		RegularPolgyon,
		Card,
		Mask,
		Video,
		Html,
		Audio,
		/// <summary>
		/// Shape elements restart at 300, so HorizonLine is 301 and EasyPolygon 306.
		/// </summary>
		HorizonDashLine = 300,
		HorizonLine,
		Circle,
		CorrectitudePolygon,
		ArrowLine,
		DoubleArrowLine,
		EasyPolygon
	}

	[Flags]
	public enum PreviewResource : uint
	{
		None = 0u,
		Image = 1u,
		StaticClip = 16u,
		DynamicClip = 32u,
		Card = 64u,
		UserResource = 128u,
		EmbedResource = 256u,
		MobileImage = 512u
	}

	[Flags]
	public enum SaveUserResource : uint
	{
		/// <summary>
		/// Upload is zero, meaning no bits set.
		/// </summary>
		Upload = 0u,
		ShootScreen = 1u
	}
}
