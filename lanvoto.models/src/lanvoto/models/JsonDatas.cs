/*
 * Models a response for Newtonsoft.Json in which DevListResponseRoot wraps a status code, a
 * message and a DeviceDatamap payload. DeviceDatamap carries organisation and user fields, a
 * jagged array of DeviceEntity items and one separate deviceBean. No JsonProperty attributes are
 * used, so each property name is the JSON key it binds to, and renaming a property changes that
 * key.
 */
using Newtonsoft.Json;

namespace lanvoto.models
{
    public class DevListResponseRoot
    {
        private string _statusCode;

        /// <summary>
        /// Kept as a string, and this class has no success helper built on it.
        /// </summary>
        public string statusCode
        {
            get { return _statusCode; }
            set { _statusCode = value; }
        }

        private DeviceDatamap _dataMap;

        public DeviceDatamap dataMap
        {
            get { return _dataMap; }
            set { _dataMap = value; }
        }

        private string _msg;

        public string msg
        {
            get { return _msg; }
            set { _msg = value; }
        }
    }


    public class DeviceDatamap
    {

        /// <summary>
        /// The org_id.
        /// </summary>
        private string _org_id;

        public string org_id
        {
            get { return _org_id; }
            set { _org_id = value; }
        }

        /// <summary>
        /// The name.
        /// </summary>
        private string _name;

        public string name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// The user_id.
        /// </summary>
        private string _user_id;

        public string user_id
        {
            get { return _user_id; }
            set { _user_id = value; }
        }

        /// <summary>
        /// The serial version UID.
        /// </summary>
        private long _serialVersionUID;

        /// <summary>
        /// A long, so values beyond the int range still deserialize.
        /// </summary>
        public long serialVersionUID
        {
            get { return _serialVersionUID; }
            set { _serialVersionUID = value; }
        }

        /// <summary>
        /// The list_dev.
        /// </summary>
        private DeviceEntity[][] _list_dev;

        /// <summary>
        /// Jagged array: each outer element is its own DeviceEntity array, and inner arrays may
        /// differ in length or be null.
        /// </summary>
        public DeviceEntity[][] list_dev
        {
            get { return _list_dev; }
            set { _list_dev = value; }
        }

        /// <summary>
        /// The org_ids.
        /// </summary>
        private string _org_ids;

        public string org_ids
        {
            get { return _org_ids; }
            set { _org_ids = value; }
        }

        /// <summary>
        /// The device bean.
        /// </summary>
        private DeviceEntity _deviceBean;

        /// <summary>
        /// A single DeviceEntity, held apart from those in list_dev.
        /// </summary>
        public DeviceEntity deviceBean
        {
            get { return _deviceBean; }
            set { _deviceBean = value; }
        }
    }

}
