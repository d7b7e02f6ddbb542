using System.Collections.Generic;
using System.IO;
using SELMELIO.ZaldeNix;

namespace SELMELIO.SelvaRa
{
    internal static class Constants
    {
        public static class Default
        {
            public const string TempFolder = "Temp";
        }

        public static class TextBook
        {
            /// <summary>单元课文 ({单元或教材 id}.txt → 单元信息)</summary>
            public static readonly Dictionary<string, Model.TbUnitInfoModel> UnitInfos = new Dictionary<string, Model.TbUnitInfoModel>();
        }
    }
}

namespace SELMELIO.SelvaRa.Model
{
    internal class TbUnitInfoModel
    {
        public string BookId { get; set; }

        public SmallXmlModel SmallXml { get; set; } = new SmallXmlModel();
    }

    internal class SmallXmlModel
    {
        /// <summary>课文 xml 的位置</summary>
        public string UrlHtml { get; set; }
    }
}

namespace SELMELIO.IO
{
    internal static class Constants
    {
        public static class Default
        {
            public static string BookTempFolder
            {
                get { return LantevanPathHelper.GetDataTempFolder(); }
            }
        }
    }

    internal static class PathHelper
    {
        public static void EnsureDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }
    }
}

namespace SELMELIO.Resource.Properties
{
    internal static class Resources
    {
        public const string XmlElement_Book = "Book";
        public const string XmlNode_InteractiveTools = "InteractiveTools";
    }
}
