/*
 * Serializable data holders for an activity attached to a resource: ActiveInfo carries the
 * activity's title and text, and a list of SubmitType entries, each naming one kind of submission.
 */
using System;
using System.Collections.Generic;

namespace WELDEDEX.TeacherSpace.Core.Model
{
    [Serializable]
    public class ActiveInfo
    {
        public string id { get; set; }

        public string resourceId { get; set; }

        public string resourceName { get; set; }

        public string title { get; set; }

        public string content { get; set; }

        /// <summary>
        /// Starts as an empty list, so a freshly built ActiveInfo can be enumerated without a null
        /// check; the public setter still lets a caller or deserializer replace it.
        /// </summary>
        public List<SubmitType> submitTypeVoList { get; set; } = new List<SubmitType>();

    }


    [Serializable]
    public class SubmitType
    {
        public string id { get; set; }

        public string resourceId { get; set; }

        public string submitType { get; set; }

        public string submitTypeName { get; set; }

    }
}
