/*
 * Builds, downloads, packs and unpacks offline course packages. GetCourseInfo gathers course,
 * details, textbook and user data, and UpdateDownloadUrl fills each resource's remote URL.
 * DownloadCourseFile fetches the resources into a temporary course folder and records their paths
 * in Course.Files. PackCourseFile writes header, user, course and those files into one file, and
 * ParseCourseFile reads that layout back into the web data folder. The package is a sequence of
 * blocks, each a 4-byte length from BitConverter followed by that many bytes, read back in the
 * order written.
 */
using EVDEVAN.TeacherSpace.Application;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using WELDEDEX.TeacherSpace.Core.Model;
using System.Runtime.Serialization.Formatters.Binary;
using WELDEDEX.TeacherSpace.Common;
using WELDEDEX.TeacherSpace.Core;
using System.IO.Compression;
using WELDEDEX.TeacherSpace.Common.HelperCommon;
using WELDEDEX.TeacherSpace.Application.WebData;
using System.Threading.Tasks;
using WELDEDEX.TeacherSpace.Interface;
using System.Reflection;
using System.Runtime.Serialization;

namespace WELDEDEX.TeacherSpace.Application
{
    public class CourseFile : ICourseFile
    {
        ICourseService _courseService;
        ILog _log;
        IAuditingStoreService _auditingStoreService;
        private static string _className = MethodBase.GetCurrentMethod().DeclaringType.Name;
        /// <summary>
        /// Bytes downloaded so far in the current DownloadCourseFile run, summed from progress
        /// deltas in DownloadResource; reset to 0 when DownloadCourseFile starts.
        /// </summary>
        public long DownloadSize { get; set; } = 0;
        public CourseFile(ICourseService courseService, ILog log, IAuditingStoreService auditingStoreService)
        { 
			_courseService=courseService;
			_log=log;
            _auditingStoreService = auditingStoreService;
        }

        /// <summary>
        /// Sets the shared request token before any service call. If the course lookup returns
        /// null, Course stays unset but the user part is still filled, so the result can carry only
        /// User.
        /// </summary>
        public CourseInfo GetCourseInfo(string courseId, string token, string userID, string userName)
        {
            CourseInfo courseInfo = new CourseInfo();
            RequestService.UpdateToken(token);
            var course = _courseService.GetCourseById(courseId);
            if (course != null)
            {
                courseInfo.Course = course;
                var detail = _courseService.GetCourseDetailById(courseId);
                if (detail != null)
                {
                    course.Details = detail;
                }

                // The textbook is looked up only when the course names an e-book id.
                if (!string.IsNullOrWhiteSpace(course.eBookId))
                {
                    var obj = _courseService.GetOpenTextbookByEBookId(course.eBookId);
                    courseInfo.Course.Textbook = obj;
                }

            }
            
            var courseUser = _courseService.GetCourseUser(userID);
            if (courseUser != null)
            {
                int expireDay = 10;
                int.TryParse(courseUser.courseOffLineExpirationDay, out expireDay);
                // The exported user carries the export timestamp and the expiration days, and
                // below it the machine codes copied from the server's pcIds.
                CourseUser user = new CourseUser()
                {
                    Name = userName,
                    UserId = userID,
                    Password = userID + userName,
                    ExportDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                    ExpireDate = expireDay
                };        
                user.MachineCode.AddRange(courseUser.pcIds);
                courseInfo.User = user;
            }
            
            return courseInfo;
        }

        /// <summary>
        /// Returns the downloaded path only when the file exists and is non-empty. Any other
        /// outcome, including an empty path from DownloadResource, is logged and becomes an empty
        /// string, so callers filter on empty instead of catching.
        /// </summary>
        private string DownlodeResourceItem(ResourceItem item, string path)
        {
            try
            {
                bool canCache = false;
                var itemFile = DownloadResource(item, path);
                if (!string.IsNullOrEmpty(itemFile) && File.Exists(itemFile))
                {
                    FileInfo info = new FileInfo(itemFile);
                    if (info.Length > 0)
                    {
                        canCache = true;
                    }
                }
                if (canCache)
                {
                    System.Diagnostics.Debug.WriteLine("下载资源成功");
                    return itemFile;
                }
                else
                {
                    throw new Exception("下载资源失败");
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex, "下载资源失败 " + item.ToJson());
            }
            return string.Empty;
        }

        /// <summary>
        /// Resets DownloadSize, then downloads on a thread-pool task. Every coursewareResourceList
        /// and relateResourceList item of each detail goes into one course temp folder, and failed
        /// items are skipped. Course.Files is replaced with the successful paths only at the end,
        /// so an exception leaves it unchanged and is logged and audited.
        /// </summary>
        public async Task DownloadCourseFile(CourseInfo courseInfo)
        {
            DownloadSize = 0;
            await Task.Run(() =>
            {
                Course course = courseInfo.Course;
                try
                {
                    if (course != null && course.Details != null)
                    {
                        List<CourseDetail> lst = course.Details;
                        var path = TeacherSpaceCoreConst.GetCourseTempFolder(courseInfo.Course.ID);
                        List<string> filelist = new List<string>();                        

                        foreach (var detail in lst)
                        {
                            foreach (var item in detail.coursewareResourceList)
                            {
                                var itemFile = DownlodeResourceItem(item, path);
                                if (!itemFile.IsNullOrEmpty())
                                {
                                    filelist.Add(itemFile);
                                }
                            }
                            foreach (var item in detail.relateResourceList)
                            {
                                var itemFile = DownlodeResourceItem(item, path);
                                if (!itemFile.IsNullOrEmpty())
                                {
                                    filelist.Add(itemFile);
                                }
                            }                         
                                
                        }
                        // Duplicate paths are kept here; PackCourseFile skips repeats when
                        // writing.
                        course.Files = filelist.Where(p => !string.IsNullOrEmpty(p)).ToList();
                    }
                }
                catch (Exception ex)
                {
                    _log.Error(ex, "SaveCourseFile ");
                    _auditingStoreService.SaveErrorAsync(ex, "下载课程文件失败", course?.ToJson() ?? "", "");
                }
            });
        }
              

        /// <summary>
        /// Returns fileName on success. Returns an empty string when the course or its details are
        /// null or when any step throws.
        /// </summary>
        public string PackCourseFile(CourseInfo courseInfo, string fileName)
        {
            Course course = courseInfo.Course;
            var FullName = string.Empty;
            try
            {
            
                if (course != null && course.Details != null)
                {
                    string directory = Path.GetDirectoryName(fileName);
                    FullName = fileName;
                    // FileMode.Create overwrites any existing file at this path.
                    FileStream writeFile = File.Open(fileName, FileMode.Create);
                    CourseHeader header = new CourseHeader();
                    // Write order must match ParseCourseFile's read order: header, user, course,
                    // then file blocks.
                    WriteObjToFile(writeFile, header);
                    WriteObjToFile(writeFile, courseInfo.User);
                    WriteObjToFile(writeFile, course);
                    
                    List<string> filelist = new List<string>();

                    foreach (string item in course.Files)
                    {
                        // Repeated paths and missing files are skipped, so the number of file
                        // blocks can be smaller than Course.Files.Count.
                        if (!filelist.Contains(item))
                        {
                            if (File.Exists(item))
                            {
                                WriteFileToFile(writeFile, item);
                                filelist.Add(item);
                                // Each source file is deleted right after it is copied in, so
                                // packing the same CourseInfo again finds no files to copy.
                                File.Delete(item);
                            }
                        }
                    }
                    writeFile.Flush();
                    writeFile.Dispose();
                }                
            }
            catch (Exception ex)
            {
                _log.Error(ex, "PackCourseFile ");
                _auditingStoreService.SaveErrorAsync(ex, "打包课程文件失败", course?.ToJson() ?? "", "");
                FullName = string.Empty;
            }
            
            return FullName;

        }

        /// <summary>
        /// A header that fails IsValidate throws, and only Version 1 is unpacked further; otherwise
        /// only Header is set. Files go into a folder named after the course id under the web data
        /// folder. Course.Files is then replaced with the local paths that were written or already
        /// present.
        /// </summary>
        public CourseFileInfo ParseCourseFile(string fileName)
        {
            CourseFileInfo courseInfo = new CourseFileInfo();
            using (FileStream fs = File.OpenRead(fileName))
            {
                CourseHeader header = ReadObjFromFile(fs) as CourseHeader;
                if (header != null)
                {
                    if (!header.IsValidate())
                        throw new Exception("非有效的课程文件");
                    courseInfo.Header = header;
                    if (header.Version == 1)
                    {
                        CourseUser courseUser = ReadObjFromFile(fs) as CourseUser;
                        if (courseUser != null)
                        {
                            courseInfo.User = courseUser;
                            Course course = ReadObjFromFile(fs) as Course;
                            if (course != null)
                            {
                                courseInfo.CourseInfo = course;
                                string path = TeacherSpaceCoreConst.CombineFolderAndCreate(TeacherSpaceCoreConst.GetWebDataFolder(), course.ID);
                                FileAttributes fileAttr = File.GetAttributes(path);
                                // Adds Hidden to the folder's existing attributes instead of
                                // replacing them.
                                File.SetAttributes(path, fileAttr | FileAttributes.Hidden);
                                List<string> filelist = new List<string>();                                
                                // One file block is read per Course.Files entry, in the order the
                                // entries are listed.
                                foreach (var item in course.Files)
                                {
                                    var localname = Path.GetFileName(item);
                                    var resultfile = Path.Combine(path, localname);
                                    // The name without extension is the item ID for files written
                                    // by DownloadResource (ID.tmp) and DownloadExam (ID.exam); it
                                    // is passed to GetResourceItem as the lookup key.
                                    var localFileName = Path.GetFileNameWithoutExtension(item);
                                    var resourceItem = course.GetResourceItem(localFileName);
                                    // Non-exam resources (type other than 9) are saved under their
                                    // sanitized display name cut to 60 characters plus the item's
                                    // extension, e.g. a 75-character name keeps its first 60.
                                    // Exams keep their stored name, such as ID.exam, which the
                                    // extraction below relies on. LocalFile records the final path
                                    // on the item.
                                    if (resourceItem != null && resourceItem.resourceType != "9")
                                    {
                                        var resourceName = FileHelper.RemoveInvalidateChar(resourceItem.resourceName);
                                        if (resourceName.Length > 60)
                                            resourceName = resourceName.Substring(0, 60);

                                        var extName = resourceItem.GetExtName();
                                        resultfile = Path.Combine(path, resourceName + extName);
                                        resourceItem.LocalFile = resultfile;
                                    }


                                    // Returns null for an empty block, false when a file of the
                                    // same length already existed and was skipped, and true when
                                    // bytes were written; true and false both count as present.
                                    var fot=ReadFileFromFile(fs, resultfile);
                                    if (fot.HasValue)
                                    {
                                        filelist.Add(resultfile);
                                    }                                    
                                    // Only freshly written .exam archives are extracted, into
                                    // exam/course/{course id}/{archive name} under the web root,
                                    // replacing any earlier copy. This layout mirrors the
                                    // ./course/{CourseID}/{ID}/ image paths DownloadExam writes
                                    // into the exam content.
                                    if (fot==true && Path.GetExtension(resultfile).Contains("exam"))
                                    {
                                        try
                                        {
                                            var zipName = Path.GetFileNameWithoutExtension(resultfile);
                                            var zipPath = System.IO.Path.Combine(TeacherSpaceCoreConst.GetWebRootFolder(), "exam", "course", course.ID ?? "", zipName ?? "");
                                            if (System.IO.Directory.Exists(zipPath))
                                            {
                                                System.IO.Directory.Delete(zipPath, true);
                                            }
                                            System.IO.Directory.CreateDirectory(zipPath);
                                            ZipFile.ExtractToDirectory(resultfile, zipPath);
                                        }catch(Exception ex) {
                                            _auditingStoreService.SaveErrorAsync(ex, "释放试卷图片失败", fileName??"", "");
                                            _log.Error(ex, "ExtractToDirectory");

                                        }
                                    }
                                }
                                course.Files = filelist;
                            }
                        }
                    }

                }
            }
            return courseInfo;
        }

        /// <summary>
        /// Serializes into memory first so the length is known. Then writes a 4-byte length prefix
        /// followed by the serialized bytes.
        /// </summary>
        private void WriteObjToFile(FileStream fileStream, object data)
        {
            BinaryFormatter format = new BinaryFormatter();
            MemoryStream stream = new MemoryStream();
            format.Serialize(stream, data);
            // The int cast caps a block at int.MaxValue bytes. BitConverter uses the machine's
            // byte order, and ReadObjFromFile reads it back the same way.
            byte[] byteLen = BitConverter.GetBytes((int)stream.Length);
            fileStream.Write(byteLen, 0, byteLen.Length);
            stream.WriteTo(fileStream);
            stream.Flush();
            stream.Dispose();
        }

        /// <summary>
        /// Writes a file block, a 4-byte length then the raw contents, in the format
        /// ReadFileFromFile consumes.
        /// </summary>
        private void WriteFileToFile(FileStream fileStream, string fileName)
        {
            using (FileStream inFile = File.OpenRead(fileName))
            {
                byte[] byteLen = BitConverter.GetBytes((int)inFile.Length);
                fileStream.Write(byteLen, 0, byteLen.Length);
                inFile.CopyTo(fileStream);
            }
            fileStream.Flush();
        }

        /// <summary>
        /// A negative length, or one longer than the bytes left in the stream, is rejected before
        /// allocating; e.g. a prefix of 5000 with 1200 bytes remaining throws.
        /// </summary>
        private object ReadObjFromFile(FileStream fileStream)
        {            
            byte[] lenbyte = new byte[4];
            fileStream.Read(lenbyte,0,4);
            int length = BitConverter.ToInt32(lenbyte, 0);
            if (length < 0 || length > fileStream.Length - fileStream.Position)
                throw new Exception("非有效的课程文件");
            byte[] bdata = new byte[length];
            fileStream.Read(bdata, 0, length);
            using (MemoryStream stream = new MemoryStream(bdata))
            {
                // Deserialization goes through CourseFileBinder, so a type outside its allowed set
                // raises SerializationException.
                BinaryFormatter format = new BinaryFormatter() { Binder = new CourseFileBinder() };
                return format.Deserialize(stream);
            }
        }

        //课程文件只能含课程模型和基本类型
        private class CourseFileBinder : SerializationBinder
        {
            /// <summary>
            /// Loads the type from its name and assembly, and throws when it cannot be loaded or
            /// IsAllowed refuses it.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (type == null || !IsAllowed(type))
                    throw new SerializationException("非有效的课程文件");
                return type;
            }

            /// <summary>
            /// Arrays pass if their element type does, and generics pass only as List&lt;T&gt; with
            /// allowed arguments. Any other type must come from Course's assembly or be a
            /// primitive, string, DateTime or decimal. E.g. List&lt;string&gt; passes and
            /// Dictionary&lt;string,int&gt; does not.
            /// </summary>
            private static bool IsAllowed(Type type)
            {
                if (type.IsArray)
                    return IsAllowed(type.GetElementType());
                if (type.IsGenericType)
                    return type.GetGenericTypeDefinition() == typeof(List<>) && type.GetGenericArguments().All(IsAllowed);
                return type.Assembly == typeof(Course).Assembly || type.IsPrimitive || type == typeof(string) || type == typeof(DateTime) || type == typeof(decimal);
            }
        }

        /// <summary>
        /// A zero or negative length returns null with nothing read. If fileName already has
        /// exactly that length, the block is skipped by seeking and the method returns false.
        /// Otherwise the block is copied in 8192-byte chunks and the method returns true.
        /// </summary>
        private bool? ReadFileFromFile(FileStream fileStream, string fileName)
        {
            bool isWrite = true;
            byte[] lenbyte = new byte[4];
            fileStream.Read(lenbyte, 0, 4);
            int length = BitConverter.ToInt32(lenbyte, 0);
            if (length <= 0)
            {
                _auditingStoreService.SaveErrorAsync(new Exception("文件大小为0"), "文件大小为0", "", "");
                _log.Error("文件大小为0 " + fileName);
                return null;
            }
            bool isExist = false;
            if (File.Exists(fileName))
            {
                FileInfo fileInfo = new FileInfo(fileName);                
                isExist = fileInfo.Length == length;
            }                

            if (isExist==false)
                using (FileStream outFile = File.Create(fileName))
                {
                    int buffersize = 8192;
                    byte[] bdata = new byte[buffersize];
                    while (length > 0)
                    {
                        // The last chunk is shrunk to the bytes still owed, so the copy never
                        // reads into the next block.
                        if (buffersize > length)
                            buffersize = length;
                        int readsize = fileStream.Read(bdata, 0, buffersize);
                        // A read of 0 bytes means the stream ended, so the copy stops with what
                        // was written so far.
                        if (readsize <= 0)
                            break;
                        outFile.Write(bdata, 0, readsize);
                        length -= readsize;
                    }
                }
            else
            {
                fileStream.Seek(length, SeekOrigin.Current);
                isWrite = false;
            }

            return isWrite;
        }


        /// <summary>
        /// Asks the course service for download info on all given resources in one call and updates
        /// matching items in place. A common-download flag gives AppVersion.BaseAddress plus
        /// downloadUrl, and a third-party flag uses downloadUrl as is. Otherwise an item with a
        /// media type gets its URL from GetDownloadUrl. Unmatched items, or items with no usable
        /// URL, keep their previous remoteUrl and canDownload.
        /// </summary>
        public void UpdateDownloadUrl(List<ResourceItem> resources)
        {
            var result = _courseService.GetResourceDownloadAddress(resources.Select(p=>p.resourceId).ToList());
            foreach (var item in resources)
            {
                // When result is null, no item is changed.
                var resourceInfo = result?.FirstOrDefault(p => p.resourceId == item.resourceId);
                if (resourceInfo != null)
                {
                    item.fileSize = resourceInfo.fileSize;
                    if (resourceInfo.commonFileDownloadFlag)
                    {
                        item.remoteUrl = AppVersion.BaseAddress + resourceInfo.downloadUrl;
                        item.canDownload = true;
                    }
                    else if (resourceInfo.thirdDownloadFlag)
                    {
                        item.remoteUrl = resourceInfo.downloadUrl;
                        item.canDownload = true;
                    }
                    else if (!item.mediaType.IsNullOrEmpty())
                    {

                        var url = this.GetDownloadUrl(item);
                        if (!url.IsNullOrEmpty())
                        {
                            item.remoteUrl = url;
                            item.canDownload = true;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// A downloadable item with a URL is saved to ID.tmp in path with progress reporting, and a
        /// type 9 exam is built by DownloadExam. A type 8 item only gets its activity content
        /// stored on the item and yields no file. Returns the file path or an empty string.
        /// </summary>
        private string DownloadResource(ResourceItem item, string path)
        {
            var tempPath = Path.Combine(path, item.ID + ".tmp");

            if (item.canDownload && !item.remoteUrl.IsNullOrEmpty())
            {                
                // The progress value p is compared within this tolerance. -1 marks failure, 1 and
                // 2 are ignored, and items with no known fileSize add nothing to DownloadSize.
                double epsilon = 0.0001;//精度
                bool isSuccess = true;                
                long lastProcess = 0;
                var result = RequestService.DownloadFileFromUrlWithProgress(item.remoteUrl, tempPath, item.fileSize, (long totalSize, double p) =>
                {
                    if (Math.Abs(p + 1) < epsilon)
                    {
                        isSuccess = false;
                        return;
                    }
                    if (Math.Abs(p - 1) < epsilon || Math.Abs(p - 2) < epsilon|| item.fileSize<=0)
                        return ;

                    // DownloadSize grows by the change since the last callback; e.g. totalSize
                    // 1000 with p at 0.25 then 0.6 adds 250 then 350.
                    long currentSize = (long)(totalSize * p);
                    var currentProcess = currentSize - lastProcess;
                    lastProcess = currentSize;
                    DownloadSize = DownloadSize+ currentProcess;
                });
                // A failure signal discards whatever path the download returned.
                if (!isSuccess)
                    result = string.Empty;
                
                return result;
            }
            else if(item.resourceType=="9")
            {
                return DownloadExam(item, path);
            }
            else if (item.resourceType == "8")
            {
                var activeInfo= _courseService.GetActiveInfo(item.resourceId);
                if (activeInfo != null)
                {
                    item.content = activeInfo.content;
                    item.ActiveItem = activeInfo;
                }
                    
            }
            else
            {
                _log.Debug("资源不能下载：{0}", item.ToJson());
            }
            
            return string.Empty;

        }

        /// <summary>
        /// Downloads to ID.tmp in path from the URL that GetDownloadUrl finds, without progress
        /// reporting. Returns empty when no URL is found.
        /// </summary>
        private string DownloadFileFromResourceID(ResourceItem item,string path)
        {
            var downloadUrl = GetDownloadUrl(item);
            if (!string.IsNullOrEmpty(downloadUrl))
            {
                var tempPath = Path.Combine(path, item.ID + ".tmp");
                return RequestService.DownloadFileFromUrl(downloadUrl, tempPath);
            }
            return string.Empty;
        }

        /// <summary>
        /// Requests the resource's open URL from the file endpoint built with the "school"
        /// argument. An openUrl containing http anywhere is used as is; otherwise
        /// RequestUrl.BaseAddress() is prefixed. Returns empty when the id, response or openUrl is
        /// missing.
        /// </summary>
        private string GetDownloadUrl(ResourceItem item)
        {
            if (!string.IsNullOrEmpty(item.resourceId))
            {
                string url = RequestUrl.GetFileUrl(item.resourceId, "school");
                var result = RequestService.GetObject<ResponseResult<ClipRequest>>(url);
                if (result != null && result.Result != null && !result.Result.openUrl.IsNullOrEmpty())
                {
                    if (result.Result.openUrl.IndexOf("http") >= 0)
                        return result.Result.openUrl;
                    else
                        return RequestUrl.BaseAddress() + result.Result.openUrl;
                }
            }
            
            return string.Empty;
        }

        /// <summary>
        /// 下载考试
        /// </summary>
        /// <param name="item"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        private string DownloadExam(ResourceItem item, string path)
        {

            // Fetches the exam HTML and downloads each image source into path/ID, rewriting its
            // src to a local path. The folder is then zipped to path/ID.exam. The rewritten
            // content is always stored on the item, but the zip path is returned only when at
            // least one image was saved and zipping succeeded.
            if (!string.IsNullOrEmpty(item.resourceId))
            {
                string content = _courseService.GetExamTest(item.ID, item.resourceId);
                
                StringBuilder sb = new StringBuilder(content);

                string destfilePath = path;
                string destPath = Path.Combine(destfilePath, item.ID ?? "");
                if (!Directory.Exists(destPath))
                {
                    Directory.CreateDirectory(destPath);
                }
                var isAddFile = false;
                int startIndex = 0;
                while (true)
                {
                    // Each pass finds the next <img, then the first quoted value after the
                    // following src. startIndex is moved past that value so the scan always
                    // advances.
                    int index = content.IndexOf("<img", startIndex, StringComparison.OrdinalIgnoreCase);
                    if (index < 0)
                    {
                        break;
                    }
                    startIndex = index;
                    startIndex = content.IndexOf("src", startIndex, StringComparison.OrdinalIgnoreCase);
                    int nFirstIndex = content.IndexOf("\"", startIndex, StringComparison.OrdinalIgnoreCase);
                    startIndex = nFirstIndex + 1;
                    int nSecondIndex = content.IndexOf("\"", startIndex, StringComparison.OrdinalIgnoreCase);
                    string imagePath = content.Substring(nFirstIndex + 1, nSecondIndex - nFirstIndex - 1);
                    string remoteName = imagePath;
                    if (!string.IsNullOrEmpty(remoteName))
                    {
                        var filename = Path.GetFileName(remoteName);
                        string destFile = Path.Combine(destPath, filename);
                        try
                        {
                            // data: URIs are left in place. A path not starting with http is
                            // relative and gets AppVersion.BaseAddress prefixed, while an absolute
                            // URL is downloaded as given.
                            if (imagePath.IndexOf("data:", StringComparison.OrdinalIgnoreCase)!= 0)
                            {
                                if (imagePath.IndexOf( "http", 0,StringComparison.OrdinalIgnoreCase)!=0)
                                {
                                    remoteName = AppVersion.BaseAddress + remoteName;
                                    destFile = RequestService.DownloadFileLocationUrl(remoteName, destFile);
                                }
                                else
                                {
                                    destFile = RequestService.DownloadFileFromUrl(remoteName, destFile);
                                }

                            }
                            else
                            {
                                destFile = string.Empty;
                            }
                                

                        }
                        catch (Exception ex)
                        {
                            destFile = string.Empty;
                            _log.Error(ex, "DownloadFileFromUrl");
                        }
                        try
                        {
                            if (!string.IsNullOrWhiteSpace(destFile))
                            {
                                // E.g. src="/res/a.png" for course C1, item I1 becomes
                                // ./course/C1/I1/a.png. The edit shifts later text, so content is
                                // re-read from sb. startIndex, just after the opening quote,
                                // advances by the new URL length to land on the closing quote.
                                string destUrl = "./course/" + item.CourseID + "/" + item.ID + "/" + filename;
                                sb.Remove(nFirstIndex + 1, nSecondIndex - nFirstIndex - 1);
                                sb.Insert(nFirstIndex + 1, destUrl);
                                content = sb.ToString();
                                startIndex += destUrl.Length;
                                isAddFile = true;
                            }
                            else
                            {
                                // Without a replacement, the original value is skipped by its own
                                // length, again reaching the closing quote.
                                startIndex += remoteName.Length;
                            }

                        }
                        catch (Exception ex)
                        {
                            _log.Error(ex, "replace image");
                        }
                    }
                }
                item.content = content;
                if (isAddFile)
                {
                    try
                    {
                        string zipFile = Path.Combine(destfilePath, item.ID + ".exam");
                        // An existing archive is kept as is. The image folder is deleted once the
                        // archive exists.
                        if (!File.Exists(zipFile))
                        {
                            ZipFile.CreateFromDirectory(destPath, zipFile);
                        }
                        Directory.Delete(destPath, true);
                        return zipFile;
                    }
                    catch(Exception ex)
                    {
                        _log.Error(ex, "CreateFromDirectory");

                    }
                }
            }
            return string.Empty;

        }

    }
}
