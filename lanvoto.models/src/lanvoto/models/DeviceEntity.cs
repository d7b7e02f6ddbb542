/*
 * Plain data holders with no logic. DeviceEntity keeps the connection settings of one cloud-disk
 * device: bucket, endpoint, host, port, credentials, root URL and service type. Images_Url keeps
 * the url, title and name of a login verification image. Every property reads and writes its own
 * backing field with no checks, so any value, including null, is stored exactly as given.
 */
using Newtonsoft.Json;

namespace lanvoto.models
{
    /// <summary>
    /// 云盘实体类
    /// </summary>
    public class DeviceEntity
    {
        #region DSdk客户端实体字段定义
        private string mBucket; //BUCKET
        private string mBucketAcl; //bucketAcl
        private string mEndPoint; //endPoint
        private string mHost; //host
        private string mId; //id
        private string mName; //name
        /// <summary>
        /// port and service_type are ints, so they read as 0 until assigned, while every string
        /// field reads as null.
        /// </summary>
        private int mPort; //port
        private string mPwd; //pwd
        private string mRootUrl; //root_url
        private int mServiceType;    //service_type
        private string mUser; //user
        #endregion

        #region DSdk客户端实体属性方法定义

        /// <summary>
        /// None of these properties carries a JsonProperty attribute, so if the class is read with
        /// Json.NET each property binds by its own name (BUCKET, root_url, service_type and so on),
        /// and renaming a property changes the key it maps to.
        /// </summary>
        public string BUCKET
        {
            get { return mBucket; }
            set { mBucket = value; }
        }

        public string bucketAcl
        {
            get { return mBucketAcl; }
            set { mBucketAcl = value; }
        }

        public string endPoint
        {
            get { return mEndPoint; }
            set { mEndPoint = value; }
        }

        public string host
        {
            get { return mHost; }
            set { mHost = value; }
        }

        public string id
        {
            get { return mId; }
            set { mId = value; }
        }

        public string name
        {
            get { return mName; }
            set { mName = value; }
        }

        public int port
        {
            get { return mPort; }
            set { mPort = value; }
        }

        public string pwd
        {
            get { return mPwd; }
            set { mPwd = value; }
        }

        public string root_url
        {
            get { return mRootUrl; }
            set { mRootUrl = value; }
        }

        public int service_type
        {
            get { return mServiceType; }
            set { mServiceType = value; }
        }

        public string user
        {
            get { return mUser; }
            set { mUser = value; }
        }
        #endregion
    }

    /// <summary>
    /// 登录验证图片路径实体类
    /// </summary>
    public class Images_Url
    {
        #region Images_Url实体字段定义
        /// <summary>
        /// Same pattern as DeviceEntity: three string fields with pass-through properties, all null
        /// until assigned.
        /// </summary>
        private string mUrl; //url
        private string mTitle; //title
        private string mName; //name
        #endregion

        #region Images_Url实体属性方法定义

        public string url
        {
            get { return mUrl; }
            set { mUrl = value; }
        }

        public string title
        {
            get { return mTitle; }
            set { mTitle = value; }
        }

        public string name
        {
            get { return mName; }
            set { mName = value; }
        }
        #endregion
    }
}
