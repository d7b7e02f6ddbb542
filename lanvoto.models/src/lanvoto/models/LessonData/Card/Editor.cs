/*
 * Card model holding its items, background and animation sequence, with fixed size and scale;
 * DeepClone copies the whole card through a Json.NET round trip.
 */
using Newtonsoft.Json;
using lanvoto.models.LessonData.Card.Animations;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace lanvoto.models.LessonData.Card
{
    public class Editor
    {
        private List<EditorItem> _item;
        private string _backgound;
        private List<AnimationPlayItem> _AnimationPlayList;
        private double _scale;
        public List<EditorItem> Item
        {
            get { return _item; }
            set { _item = value; }
        }
        /// <summary>
        /// Height, Width and Scale have no setters, so they always return 640, 1008 and 1; Json.NET
        /// writes them out but cannot set them when reading back.
        /// </summary>
        public double Height { get { return 640d; } }
        public double Width { get { return 1008; } }
        public double Scale { get { return _scale = 1; } }
        public string Backgound
        {
            get { return _backgound; }
            set { _backgound = value; }
        }
        /// <summary>
        /// Written under the key Sequence and left out of the JSON entirely when null.
        /// </summary>
        [Description("1.0动画")]
        [JsonProperty("Sequence", NullValueHandling = NullValueHandling.Ignore)]
        public List<AnimationPlayItem> AnimationPlayList
        {
            get { return _AnimationPlayList; }
            set { _AnimationPlayList = value; }
        }
        public double Version { get; set; }
        #region 卡片实例缓存生成

        /// <summary>
        /// 深拷贝
        /// </summary>
        public Editor DeepClone()
        {
            // The copy holds only what Json.NET writes and reads back, and nested lists come back
            // as new objects rather than shared references.
            string json = JsonConvert.SerializeObject(this);
            return JsonConvert.DeserializeObject<Editor>(json);
        }
        #endregion
    }
}
