namespace WELDEDEX.TeacherSpace.Application.RequestData
{
    public class RecommentResourceNameDto
    {
        public RecommentResourceNameDto()
        {
            resourceId = string.Empty;
            resourceType = "4";
            shareModel = "3";
        }
        public string resourceId { get; set; }
        public string resourceType { get; set; }

        public string resourceName { get; set; }
        public string shareModel { get; set; }
    }

    public class RecommentResourceResponse
    {
        /// <summary>
        /// for course only
        /// </summary>
        public string resourceName { get; set; }
        /// <summary>
        /// for course only
        /// </summary>
        public bool courseInitFlag { get; set; }
        /// <summary>
        /// for course only
        /// </summary>
        public string coursewareNum { get; set; }
        /// <summary>
        /// for video only
        /// </summary>
        public bool authorized { get; set; }

        /// <summary>
        /// for video only
        /// </summary>
        public bool fromSale { get; set; }
    }
}
