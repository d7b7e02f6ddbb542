using System;
using System.Collections.Generic;

namespace WELDEDEX.TeacherSpace.Core.Model
{
    [Serializable]
    public class PersonalCenterNav : Helper.IChildren<PersonalCenterNav>
    {
        public string id { get; set; }
        public string title { get; set; }
        public string icon { get; set; }
        public string path { get; set; }
        public List<PersonalCenterNav> children { get; set; }
    }
}
