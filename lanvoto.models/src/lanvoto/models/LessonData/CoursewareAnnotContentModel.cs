/*
 * Courseware annotation content that extends the base annotation model with start and end time
 * strings, a textbook id and a thumbnail image, all stored as plain strings with no validation.
 */
using SELMELIO.Models;
using Newtonsoft.Json;
namespace lanvoto.models.LessonData
{
    public class CoursewareAnnotContentModel : AnnotContentModel
    {
        private string startTime;
        private string endTime;
        private string textBookId;
        private string thumbImg;
        /// <summary>
        /// 开始时间
        /// </summary>
        public string StartTime
        {
            get
            {
                return startTime;
            }
            set
            {
                startTime = value;
            }
        }

        /// <summary>
        /// 结束时间
        /// </summary>
        public string EndTime
        {
            get
            {
                return endTime;
            }
            set
            {
                endTime = value;
            }
        }

        public string TextBookId
        {
            get
            {
                return textBookId;
            }
            set
            {
                textBookId = value;
            }
        }

        /// <summary>
        /// Newtonsoft serializes this under the property name as spelled here, so stored JSON must
        /// use that key for the thumbnail to round-trip.
        /// </summary>
        public string ThunbImg
        {
            get
            {
                return thumbImg;
            }
            set
            {
                thumbImg = value;
            }
        }

        /// <summary>
        /// Kept only in memory: it is left out of the JSON on both write and read, so after
        /// deserialization it stays null until set.
        /// </summary>
        [JsonIgnore]
        public string PageId
        {
            get;
            set;
        }
    }

}
