/*
 * Mask entry with a number and an HTML color string; its tooltip text is built from the number.
 */
using System;
using Microsoft.Practices.Prism.ViewModel;
using Newtonsoft.Json;

namespace lanvoto.models.LessonData.Card
{
    public class RegularMaskModel : NotificationObject
    {
        private string _htmlColor;
        private int _index;

        /// <summary>
        /// 遮罩的编号
        /// </summary>
        public int Index
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
            }
        }
        /// <summary>
        /// The color is kept as a plain string, and nothing here parses or checks it.
        /// </summary>
        public string HtmlColor
        {
            get
            {
                return _htmlColor;
            }
            set
            {
                _htmlColor = value;
            }
        }

        /// <summary>
        /// Rebuilt from _index on each read and left out of JSON; for Index 3 it returns 遮罩:3.
        /// </summary>
        [JsonIgnore]
        public string MaskToolTip
        {
            get { return $"遮罩:{_index}"; }
        }
    }
}
