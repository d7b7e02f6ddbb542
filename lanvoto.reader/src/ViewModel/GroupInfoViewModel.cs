/*
 * Keeps an observable list of share groups in step with the groups a web service returns for a
 * user, and tracks which of them are checked. Init turns a comma-separated ID string into a
 * de-duplicated preselection, fetches and deserializes the group list, then merges it into
 * GroupList in place. Existing entries get their check state reset, new ones are appended, and
 * entries missing from the response are removed. The remaining methods work on the check state:
 * they set it for all groups, ask whether any group is checked, or join the checked IDs into a
 * string in the same comma format that Init accepts.
 */
using SELMELIO.Models;
using SELMELIO.SelvaRa.Common;
using SELMELIO.SelvaRa.Model;
using lanvoto.utility.Paramter;
using SELMELIO.Utilities;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System;
using SELMELIO.Logs;
using SELMELIO.SelvaRa.Paramter;

namespace lanvoto.reader.ViewModel
{
    public class GroupInfoViewModel : BaseModel
    {
        private ObservableCollection<ShareResGroupModel> mGroupList;
        public ObservableCollection<ShareResGroupModel> GroupList
        {
            get { return mGroupList; }
            set { mGroupList = value; OnPropertyChanged(() => GroupList); }
        }

        public GroupInfoViewModel()
        {
            mGroupList = new ObservableCollection<ShareResGroupModel>();
        }

        /// <summary>
        /// Returns true only when the deserialized Result equals "110". Any other code returns
        /// false and leaves GroupList untouched. Any exception thrown along the way, including one
        /// from a null response model, is logged and returns false.
        /// </summary>
        public bool Init(string strUserID, string strInitGroupid)
        {
            try
            {
                List<string> lstInitGroupId = new List<string>();
                if (!string.IsNullOrEmpty(strInitGroupid))
                {
                    // Example: "3,5,3" yields ["3","5"]. Split keeps empty entries, so "3,,5" also
                    // adds "".
                    foreach (string item in strInitGroupid.Split(new char[] { ',' }))
                    {
                        if (!lstInitGroupId.Contains(item))
                            lstInitGroupId.Add(item);
                    }
                }

                //获取群组数据
                JsonHelper jh = new JsonHelper();
                string WebServerUrl = ConfigHelper.WebServerUrl;
                string strUrl = string.Empty;
                if (CommonParamter.Instance.IsAllPower)
                    strUrl = String.Format("{0}resuser/getGroupsByResource.json?userId={1}", WebServerUrl, strUserID);
                else
                    strUrl = String.Format("{0}resuser/getGroupsByResource.json?groupType=0&userId={1}", WebServerUrl, strUserID);//个人资源可以分享给个人的群组

                string restult = HttpHelper.HttpGet(strUrl, null, true, SecurityConst.SecurityKey);
                ShareGroupResModel shareResult = jh.JsonsDeserialize<ShareGroupResModel>(restult);

                if (shareResult.Result == "110")
                {
                    //从列表中获取群组集合
                    List<string> lstAllGroupId = GroupList.Select(a => a.GroupID).ToList();   //老师空间群组列表

                    //遍历 资源服务器返回的群组集合
                    foreach (ShareResGroupModel groupItem in shareResult.ResList)
                    {
                        // lstAllGroupId was taken before this loop and holds every ID already in
                        // GroupList. Each ID matched here is removed from it, so whatever is left
                        // after the loop belongs to groups the server no longer returns.
                        if (lstInitGroupId.Contains(groupItem.GroupID))
                        {
                            // This flag only takes effect when the item is appended in the else
                            // branch. For a group already in the list, the flag is copied onto the
                            // existing entry instead.
                            groupItem.IsChecked = true;
                        }

                        if (GroupList.Any(a => a.GroupID == groupItem.GroupID))
                        {
                            // The existing instance stays in the collection, and its check state
                            // is recomputed from the preselection. A group that was checked but is
                            // absent from strInitGroupid therefore becomes unchecked.
                            GroupList.First(a => a.GroupID == groupItem.GroupID).IsChecked = lstInitGroupId.Contains(groupItem.GroupID);
                            lstAllGroupId.Remove(groupItem.GroupID);
                        }
                        else
                        {
                            GroupList.Add(groupItem);   //确保群组合集是从资源服务器返回的集合
                        }
                    }

                    //遍历 原群组合集中剩余的群组ID(没有在新集合中出现的原集合的群组ID) 并删除
                    foreach (string groupID in lstAllGroupId)
                    {
                        // Removes the stale groups. If no match is found, the null check skips the
                        // removal.
                        ShareResGroupModel delete = GroupList.Where(a => a.GroupID == groupID).FirstOrDefault();
                        if (delete != null)
                            GroupList.Remove(delete);
                    }
                }
                else
                    return false;
                return true;

            }
            catch (Exception e)
            {
                LogHelper.Instance.Error("获取群组数据失败：" + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Overwrites IsChecked on every group. Does nothing when the list is null or empty.
        /// </summary>
        public void SetAllGroupList(bool bCheckFlg)
        {
            if (GroupList == null || GroupList.Count == 0)
                return;

            foreach (ShareResGroupModel item in GroupList)
            {
                item.IsChecked = bCheckFlg;
            }
        }

        /// <summary>
        /// Stops at the first checked group. Returns false for a null or empty list, or when
        /// nothing is checked.
        /// </summary>
        public bool GetGroupSelected()
        {
            if (GroupList == null || GroupList.Count == 0)
                return false;

            foreach (ShareResGroupModel item in GroupList)
            {
                if (item.IsChecked)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Example: checked groups "3" and "7" give "3,," and then, after the trailing comma is
        /// trimmed, "3,7". With no checked group the result is an empty string.
        /// </summary>
        public string GetSelectedGroupIds()
        {
            string groupids = string.Empty;
            if (GroupList == null || GroupList.Count == 0)
                return groupids;

            foreach (ShareResGroupModel item in GroupList)
            {
                if (item.IsChecked)
                    groupids += item.GroupID + ",";
            }
            return groupids.TrimEnd(new char[] { ',' });
        }
    }
}
