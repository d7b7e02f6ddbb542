/*
 * Describes one element on a card: its position, size, rotation, order values, content and
 * animation settings. Every property is a plain accessor over a private field, and Json.NET
 * serializes the properties by name.
 */
using System;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using lanvoto.models.LessonData.Card.Animations;

namespace lanvoto.models.LessonData.Card
{
    /// <summary>
    /// 课程行为显示
    /// </summary>
    public class EditorItem : IEditorItemData
    {
        private double _X;
        private double _Y;
        private int _Z;
        private ElementType _Type;
        private int _sort;
        private int _LeaveSort;
        private int _EnterSort;
        private double _Width;
        private double _Height;
        private double _Angle;
        private string _Content;
        private string _Mark;
        private ObservableCollection<AnimationSettings> _AnimationSettingList;
        /// <summary>
        /// Leaves every field at its default: zero numbers, the default Type, null strings and a
        /// null settings list.
        /// </summary>
        public EditorItem()
        {
        }

        public EditorItem(IEditorItemData data)
        {
        }


        /// <summary>
        /// These accessors do no checks, so any value, including negative sizes, is stored as
        /// given.
        /// </summary>
        public double X { get { return _X; } set { _X = value; } }
        public double Y { get { return _Y; } set { _Y = value; } }
        public int Z { get { return _Z; } set { _Z = value; } }
        public ElementType Type { get { return _Type; } set { _Type = value; } }
        public int Sort { get { return _sort; } set { _sort = value; } }
        public int LeaveSort { get { return _LeaveSort; } set { _LeaveSort = value; } }
        public int EnterSort { get { return _EnterSort; } set { _EnterSort = value; } }
        public double Width { get { return _Width; } set { _Width = value; } }
        public double Height { get { return _Height; } set { _Height = value; } }
        public double Angle { get { return _Angle; } set { _Angle = value; } }
        public string Content { get { return _Content; } set { _Content = value; } }
        public string Mark
        {
            get { return _Mark; }
            set { _Mark = value; }
        }

        /// <summary>
        /// Written under the JSON key Sequence and omitted when null, the same key Editor uses for
        /// its own animation list.
        /// </summary>
        [JsonProperty("Sequence", NullValueHandling = NullValueHandling.Ignore)]
        public ObservableCollection<AnimationSettings> AnimationSettingList
        {
            // Changes inside the collection raise collection change events, but replacing it
            // through the setter raises no notification, because this class has no change
            // notification of its own.
            get
            {
                return _AnimationSettingList;
            }
            set
            {
                _AnimationSettingList = value;
            }
        }
    }
}
