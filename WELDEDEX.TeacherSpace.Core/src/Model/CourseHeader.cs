/*
 * Marks a course package with a fixed header text and a format version number; IsValidate accepts
 * the package only when its header text equals the constant.
 */
using System;

namespace WELDEDEX.TeacherSpace.Core.Model
{
    [Serializable]
    public class CourseHeader
    {
        public const string FileHeader = "WELDEDEX-YYDS-E37C9A0D-9D19-448A-A3F0-386F6A06963E";
        public CourseHeader()
        {
            Version = 1; 
            Header = FileHeader;
        }
        public int Version { get; set; }
        public string Header { get; set; }

        public bool IsValidate()
        {
            // The two-argument string.Compare uses the current culture and is case-sensitive; a
            // null Header compares as non-equal, so it fails, and Version is not part of this
            // check.
            return string.Compare(FileHeader, Header) == 0;
        }
    }
}
