/*
 * Builds a CourseResModel for a drop from a "|||"-separated string holding resource JSON, a custom
 * ID, a trace flag and a path. The stored resource is looked up first. A network-disk source is
 * then resolved again, either from the library or from the cloud behind a modal loading window
 * that converts and caches the cloud record. Library resources also get their standard-tag
 * classifications copied. A null result means the resource or the remote data could not be found.
 */
using SELMELIO.DragHelper;
using SELMELIO.Enums;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.Utilities;
using SELMELIO.Windows;
using Newtonsoft.Json;
using lanvoto.models;
using lanvoto.utility;
using System;
using System.Diagnostics;
using System.Windows;

namespace lanvoto.core.ViewModel
{
    /// <summary>
    /// 容器中DragObject放置的数据对象
    /// </summary>
    public class ResDataObjectProvider : IDataObjectProvider
    {
        /// <summary>
        /// IDataObjectProvider.GetDataObject 这里只支持返回CourseResModel对象
        /// </summary>
        /// <param name="paras">UserResourceJsonModel|||自定义资源ID|||asset:资源的AssetGuid\r\ndefine:自定义资源的ID|||资源路径</param>
        /// <returns></returns>
        public virtual object GetDataObject(object paras)
        {
            CourseResModel courseResMdl = new CourseResModel();
            string paraStr = paras as string;
            // StringSplitOptions.None keeps empty fields so each segment stays at its fixed index;
            // with fewer than four segments the indexing below throws.
            string[] paraArry = paraStr.Split(new string[] { "|||" }, StringSplitOptions.None);
            // ①UserResourceJsonModel对象
            string libResJsonStr = paraArry[0];
            // ②自定义资源的ID（Define的时候有效）
            string defineResId = paraArry[1];
            // ③uitype | 库ID | 资源ID | 资源路径
            string resFlg = paraArry[2];
            // ④资源路径
            string resPath = paraArry[3];
            UserResourceJsonModel userResJsonMdl = JsonConvert.DeserializeObject<UserResourceJsonModel>(libResJsonStr);
            // If no stored resource matches the folder ID and resource ID, the whole drop yields
            // null.
            UserResourceModel userResMdl = UserResHelper.GetUserResourceById(userResJsonMdl.folderAndResId, userResJsonMdl.resId);
            if (userResMdl == null)
            {
                return null;
            }
            #region 获取资源基本信息
            // 资源ID
            courseResMdl.ResID = userResJsonMdl.resId;
            // 资源类型
            courseResMdl.ResType = userResJsonMdl.resType;
            // 来源
            courseResMdl.SourceType = userResJsonMdl.sourceType.ToString();
            // When StringHelper.IsContain finds the Define trace type's number in the flag, the
            // custom ID replaces the resource ID set just above.
            if (SELMELIO.Utilities.StringHelper.IsContain(resFlg, (int)ResTraceType.Define))
            {
                // 自定义的资源的ID
                courseResMdl.ResID = defineResId;
            }
            // 资源文件路径
            courseResMdl.ResFilePath = resPath;
            #endregion 
            #region 根据资源来源，从库或者网盘获取资源信息
            // 当前资源是来自网盘
            if (userResJsonMdl.sourceType == UserResourceSourceType.U_Center)
            {
                // The trace flag chooses between a library lookup and a cloud fetch; a failed
                // lookup makes the whole drop yield null.
                UserResourceJsonModel tmpResJsonMdl = GetCenterResData(userResJsonMdl.resId, resFlg);
                if (tmpResJsonMdl == null)
                    return null;
                courseResMdl.ResID = tmpResJsonMdl.resId;
                userResJsonMdl = tmpResJsonMdl;
                userResMdl.relativeFolderPath = "";
                // The ID is set on the object that Copy returns, so it carries the network-disk
                // resource ID rather than a library record's ID.
                userResMdl = userResMdl.Copy();
                userResMdl.id = userResJsonMdl.resId; // 从网盘（【校本作业】作业上传）拖拽过来的，资源ID应该保持一直，由于不是从库中拖出的数据，数据库中不存在该记录
            }
            #endregion
            #region 设置资源的其他信息
            // 如果是本平台资源,则从数据库中搜索对应的资源
            if (userResJsonMdl.sourceType == UserResourceSourceType.U_LANTEVAN)
            {
                // A missing tag is replaced with an empty StandardTagModel so that the five
                // classification reads below do not throw.
                if (userResMdl.stdTag == null)
                {
                    userResMdl.stdTag = new StandardTagModel();
                }
                courseResMdl.Grades = userResMdl.stdTag.Grades; //年级分类
                courseResMdl.PublishType = userResMdl.stdTag.PublishTypes;//出版分类
                courseResMdl.Year = userResMdl.stdTag.Years;//年度分类
                courseResMdl.SubjectIds = userResMdl.stdTag.SubjectIds; //学科分类
                courseResMdl.ThemesCategory = userResMdl.stdTag.ThemeIds;//专题分类
            }
            // The UI type is taken for every source, from either the stored resource or its
            // network-disk copy.
            courseResMdl.UITypeFlag = userResMdl.uiType;
            return courseResMdl;
            #endregion
        }

        private static ResDataObjectProvider instance;

        /// <summary>
        /// 获取中心资源
        /// </summary>
        /// <param name="resId"></param>
        /// <param name="resFlg"></param>
        /// <param name="isCreateNewId"></param>
        /// <returns></returns>
        internal UserResourceJsonModel GetCenterResData(string resId, string resFlg, bool isCreateNewId = true)
        {
            // A flag containing the Course trace type reads from the local library; any other flag
            // fetches from the cloud, and only that path uses isCreateNewId.
            if (SELMELIO.Utilities.StringHelper.IsContain(resFlg, (int)ResTraceType.Course))
            {
                return GetUserResourceJsonModel(resId);
            }
            else
            {
                return GetUserResourceJsonModelByYunResId(resId, isCreateNewId);
            }
        }
        /// <summary>
        /// 通过库来获取资源数据
        /// </summary>
        /// <param name="resId"></param>
        /// <returns></returns>
        private UserResourceJsonModel GetUserResourceJsonModel(string resId) {

            // ②用户资源
            UserResourceModel userResMdl = UserResHelper.GetUserResourceById(resId);
            // A missing resource, a missing attrs map or a missing resUrl entry each give null
            // rather than an exception.
            if (userResMdl == null)
            {
                return null;
            }
            if (userResMdl.attrs == null)
                return null;
            if (!userResMdl.attrs.ContainsKey(UserResAttrDefine.resUrl))
                return null;
            var path = userResMdl.attrs[UserResAttrDefine.resUrl];
            // The folder-and-resource ID comes from the resource's folder model, unlike the cloud
            // path, which reuses the resource ID.
            return new UserResourceJsonModel()
            {
                folderAndResId = userResMdl.ResFolderModel.id,
                resId = userResMdl.id,
                resPath = path,
                resType = userResMdl.BaseResType
            };
        }
        /// <summary>
        /// 通过云端资源ID|路径 获取UserResourceJsonModel对象
        /// </summary>
        /// <param name="resId"></param>
        /// <param name="isCreateNewId"></param>
        /// <returns></returns>
        private UserResourceJsonModel GetUserResourceJsonModelByYunResId(string resId, bool isCreateNewId = true)
        {
            try
            {
                // The loading window runs the fetch delegate and holds its return value;
                // ShowDialog blocks until it finishes.
                LoadingWindow loadingWdw = new LoadingWindow() { WindowStartupLocation = WindowStartupLocation.CenterOwner };
                loadingWdw.Init(Application.Current.MainWindow, () =>
                {
                    RJCloudResourceModel rJCloudResMdl = UserResService.GetResModel(resId);

                    UserResourceModel userResMdl = CloudResConvertUserRes(rJCloudResMdl, isCreateNewId);
                    return userResMdl;
                });
                bool? isSuccess = loadingWdw.ShowDialog();
                // A null or false dialog result means the fetch failed; any recorded error is
                // traced and shown to the user before returning null.
                if (isSuccess == null || !isSuccess.Value)
                {
                    if (loadingWdw.Error != null)
                    {
                        Trace.WriteLine(loadingWdw.Error.StackTrace);
                        Trace.WriteLine(loadingWdw.Error.Message);
                        CustomMessageBox.Info(loadingWdw.Error.Message);
                    }
                    return null;
                }
                UserResourceModel userResMdl = (UserResourceModel)loadingWdw.ResultVal;
                // With isCreateNewId set, the cached model keeps the GUID made during conversion,
                // while the copy returned here takes the cloud resource ID.
                if (isCreateNewId)
                {
                    userResMdl = userResMdl.Copy();
                    userResMdl.id = resId;
                }

                // The resUrl attribute is always present here because CloudResConvertUserRes fills
                // it with the cloud path.
                return new UserResourceJsonModel()
                {
                    folderAndResId = userResMdl.id,
                    resId = userResMdl.id,
                    resPath = userResMdl.attrs[UserResAttrDefine.resUrl],
                    resType = userResMdl.BaseResType
                };
            }
            catch (Exception ex)
            {
                // Any exception, including a cast failure on the result, is logged and reported
                // with a generic message, and then the method returns null.
                Trace.TraceError(ex.StackTrace);
                CustomMessageBox.Info("程序出错");
            }
            return null;
        }
        /// <summary>
        /// 云端资源转为内部用户资源
        /// </summary>
        /// <param name="cloudRes"></param>
        /// <param name="isCreateNewId"></param>
        /// <returns></returns>
        private UserResourceModel CloudResConvertUserRes(RJCloudResourceModel cloudRes, bool isCreateNewId = true)
        {
            // A missing cloud record throws inside the loading delegate instead of returning null.
            if (cloudRes == null)
            {
                throw new Exception("获取云端数据出错");
            }
            string resId = cloudRes.id;
            // By default a fresh GUID is used; the cloud ID is kept only when isCreateNewId is
            // false.
            if (isCreateNewId)
            {
                resId = Guid.NewGuid().ToString();
            }

            // The cloud path is stored both as path and as the resUrl attribute, and the relative
            // path is left empty.
            UserResourceModel userResMdl = new UserResourceModel()
            {
                id = resId,
                name = cloudRes.name,
                folderId = cloudRes.folderId,
                attrs = { [UserResAttrDefine.resUrl] = cloudRes.path },
                forceDownload = cloudRes.forceDownload,
                path = cloudRes.path,
                relativePath = "",
                resType = (ResourceType)cloudRes.resType
            };
            // The model is cached under the same ID it was given, so later lookups by that ID can
            // find it.
            UserResHelper.CacheUserRes(userResMdl, resId);
            return userResMdl;
        }
    }
}
