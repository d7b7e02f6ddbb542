/*
 * Request payload naming a file and its media type, both as plain strings.
 */
namespace WELDEDEX.TeacherSpace.Application.RequestData
{
    public class MediaSignature
    {
        public string fileName { get; set; }

        public string mediaType { get; set; }
    }
}
