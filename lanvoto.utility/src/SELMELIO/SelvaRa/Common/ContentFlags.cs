/*
 * Fixed two-character string codes for material, thumbnail, preview and resource variants, kept as
 * constants so callers compare against the same values.
 */
namespace SELMELIO.SelvaRa.Common
{
	public class ContentFlags
	{
        //素材
        public const string HdMaterial = "00";
        public const string SdMaterial600 = "01";
        public const string SdMaterial300 = "02";

        //缩略图
        public const string Thumbnail720 = "10";
        public const string Thumbnail1280 = "11";

        //预览图 
        public const string Preview1024 = "12";
        public const string Preview2088 = "13";

        //资源
        public const string ResourceCommons = "20";
        public const string ResourceEmbedded = "21";
        public const string ResourcePreset = "22";
	}
}
