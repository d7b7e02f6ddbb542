/*
 * Describes a resource entry: identity, value, numeric type, selection, WPF tool visibility and
 * status, a font-content string, and a path and executable name.
 */
using SELMELIO.Models;
using System.Windows;
using SELMELIO.Utilities;
using SELMELIO.Enums;

namespace SELMELIO.SelvaRa.Model
{
    /// <summary>
    /// 资源类型
    /// </summary>
    public class MetaModel : BaseModel
    {
        public string Id { get; set; }
        public string Value { get; set; }
        public int Type { get; set; }
        public bool Selected { get; set; }
        public Visibility ToolVisibility { get; set; }
        public int ToolStatus { get; set; }
        private string lantevanFontContent;
        /// <summary>
        /// Reads and writes the backing field directly; the setter raises no change notification.
        /// </summary>
        public string LantevanFontContent
        {
            get { return lantevanFontContent; }
            set { lantevanFontContent = value; }
        }
        public string path { get; set; }
        public string exeName { get; set; }
    }
}
