/*
 * Picks an icon file name for a resource item from static lookup tables keyed by resource type,
 * format name, cover file id and file extension. The tables are filled once in the static
 * constructor and only read afterwards. GetFileImage tries its rules in a fixed order and takes
 * the first one that applies. It falls back to the default entry under key "1" when the type is
 * unknown or a lookup throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELDEDEX.TeacherSpace.Core.Model;

namespace WELDEDEX.TeacherSpace.Course.ViewModels
{
    public class CourseResourceHelper
    {

        /// <summary>
        /// Keyed by resource type code, and also the fallback for every branch below, so a type
        /// missing here skips all rules and yields the default.
        /// </summary>
        private static Dictionary<string, string> FileTypeImages = new Dictionary<string, string>();
        /// <summary>
        /// Keyed by format name with only four entries, so a format accepted in step two but absent
        /// here falls back to the type table.
        /// </summary>
        private static Dictionary<string, string> FileFormatImages = new Dictionary<string, string>();
        /// <summary>
        /// Keyed by lowercase file extension without the dot; lookups are case sensitive, so "PPTX"
        /// is not found.
        /// </summary>
        private static Dictionary<string, string> FileNameImages = new Dictionary<string, string>();
        /// <summary>
        /// Keyed by coverFileId, which is only checked against "mp3".
        /// </summary>
        private static Dictionary<string, string> FileCoverFileIdImages = new Dictionary<string, string>();


        /// <summary>
        /// Runs once before first use; a duplicate key in any Add throws, and the type then fails
        /// with a TypeInitializationException.
        /// </summary>
        static CourseResourceHelper()
        {
            FileTypeImages.Add("1", "default.png");               //默认图片
            FileTypeImages.Add("2", "teachPlan.png");                    //教案类型
            FileTypeImages.Add("3", "studyPlan.png");                   //学案类型
            FileTypeImages.Add("4", "lessonBook.png");                  //授课本类型
            FileTypeImages.Add("5", "microLesson.png");                 //微课视频
            FileTypeImages.Add("6", "");                   
            FileTypeImages.Add("7", "test.png");
            FileTypeImages.Add("8", "discussion.png");
            FileTypeImages.Add("9", "test.png");
            FileTypeImages.Add("10", "");
            FileTypeImages.Add("11", "materials.png");
            FileTypeImages.Add("12", "");
            FileTypeImages.Add("13", "interaction.png");
            FileTypeImages.Add("14", "reads.png");
            FileTypeImages.Add("15", "Resource Kit.png");
            FileTypeImages.Add("16", "experiments.png");
            FileTypeImages.Add("17", "excises.png");
            FileTypeImages.Add("18", "academic tools.png");
            FileTypeImages.Add("19", "teaching reference.png");
            FileTypeImages.Add("20", "portfolio resources.png");



            FileFormatImages.Add("视频", "video.png");
            FileFormatImages.Add("音频", "audio.png");
            FileFormatImages.Add("图片", "image.png");
            FileFormatImages.Add("网页链接", "url.png");

            FileNameImages.Add("ppt", "ppt.png");
            FileNameImages.Add("pptx", "ppt.png"); 
            FileNameImages.Add("xls", "excel.png");
            FileNameImages.Add("xlsx", "excel.png");
           
            FileNameImages.Add("pdf", "pdf.png");
            FileNameImages.Add("txt", "txt.png");
            FileNameImages.Add("doc", "word.png");
            FileNameImages.Add("docx", "word.png");
            FileNameImages.Add("bmp", "image.png");
            FileNameImages.Add("jpg", "image.png");
            FileNameImages.Add("png", "image.png");
            FileNameImages.Add("tif", "image.png");
            FileNameImages.Add("gif", "image.png");
            FileNameImages.Add("svg", "image.png");
            FileNameImages.Add("psd", "image.png");
            FileNameImages.Add("webp", "image.png");

            FileCoverFileIdImages.Add("mp3", "audio.png");

        }
        /// <summary>
        /// 获取资源的图片
        /// </summary>
        /// <param name="clip"></param>
        /// <returns></returns>
        public static string GetFileImage(ResourceItem clip)
        {
            if (clip == null)
            {
                return String.Empty;
            }
            // Starting from the default means an unknown type, or any exception caught below,
            // still returns an image name.
            string resImagePath = FileTypeImages["1"];//默认
            try
            {
                // A null resourceType makes ContainsKey throw, and the outer catch then returns
                // the default.
                if (FileTypeImages.ContainsKey(clip.resourceType))
                {
                    //一：通过资源类型进行资源的识别:微课、微测、互动、课题、学具
                    if (clip.resourceType == "5" || clip.resourceType == "8" || clip.resourceType == "9" || clip.resourceType == "13"|| clip.resourceType == "18")
                    {
                        resImagePath = FileTypeImages[clip.resourceType];

                    }
                    //二：通过分类进行资源的识别：视频、音频、图片、网页链接
                    else if (clip.resourceFormatName == "视频" || clip.resourceFormatName == "音频" || clip.resourceFormatName == "图片" || clip.resourceFormatName == "网页链接" ||clip.resourceFormatName=="动画")
                    {

                        // One of the five accepted names has no entry in FileFormatImages, so it
                        // takes the type image instead.
                        resImagePath = FileFormatImages.ContainsKey(clip.resourceFormatName) ? FileFormatImages[clip.resourceFormatName] : FileTypeImages[clip.resourceType];
                    }
                    //三：通过部分资源类型coverFileId 进行识别
                    else if (clip.coverFileId == "mp3")
                    {
                        // Reached only when neither the type rule nor the format rule matched.
                        resImagePath = FileCoverFileIdImages[clip.coverFileId];
                    }
                    //四：通过文件的后缀名称进行识别：除去以上可以被分类进行识别的
                    else if (clip.resourceFormatName == "文本")
                    {
                        //fileName
                        if (clip.fileName != null && clip.fileName.Split('.').Count() >= 2)
                        {
                            try
                            {
                                //1:doc、docx 
                                //2:pdf：
                                //3：ppt、pptx: 
                                //4：xls、xlsx:
                                //5：txt：
                                resImagePath = FileNameImages[clip.fileName.Split('.').Last()];
                            }
                            catch
                            {
                                // Unknown or upper-case extensions such as "notes.md" or "A.PDF"
                                // throw KeyNotFoundException here and fall back to the type image.
                                resImagePath = FileTypeImages[clip.resourceType];//如果出现异常切换到类型档当中
                            }
                        }
                        else
                        {
                            resImagePath = FileTypeImages[clip.resourceType];//如果出现异常切换到类型档当中
                        }
                    }
                    //五：通过默认类型进行识别：除去以上的类型都可以被识别出来
                    else
                    {
                        resImagePath = FileTypeImages[clip.resourceType];
                    }
                }
            }
            catch (Exception)
            {
            }

            
            return resImagePath;
        }

    }
}
