/*
 * Formula record for a card element that pairs LaTeX source with a PNG image and its size.
 * Json.NET maps each property to a lowercase key, except BookId, which keeps its own name.
 */
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;
using System.Windows;

namespace lanvoto.models.LessonData.Card
{
    /// <summary>
    /// 数学公式档案信格式
    /// </summary>
    public class FormulaData : NotificationObject
    {
        private double _scale;

        [JsonProperty("formula")]
        public ElementType FormulaType { get; set; }

        [JsonProperty("latex")]
        public string Latex { get; set; }
        [JsonProperty("png")]
        public string Png { get; set; }
        [JsonProperty]
        public string BookId { get; set; }

        /// <summary>
        /// Width and Height are strings rather than numbers, so they are kept exactly as the JSON
        /// gives them.
        /// </summary>
        [JsonProperty("width")]
        public string Width { get; set; }

        [JsonProperty("height")]
        public string Height { get; set; }

        [JsonProperty("scale")]
        public double Scale
        {
            get
            {
                return _scale;
            }
            set
            {
                _scale = value;
            }
        }
    }
}
