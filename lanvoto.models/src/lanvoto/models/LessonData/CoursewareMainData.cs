/*
 * Holds the root of a courseware tree, where a main record owns page groups and each group owns
 * its pages, and derives page tallies from them. The Pages projection flattens all groups, and
 * Count, CardCount and EmbedResCount walk it to count pages by type. Count also pushes a positive
 * result into AuditedCount, which is the only counter here that raises a change notification.
 * DeepClone builds new group collections but reuses the same page objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.ObjectModel;
using Microsoft.Practices.Prism.ViewModel;

namespace lanvoto.models.LessonData
{
    /// <summary>
    /// 导图的Tree RootNode
    /// CoursewareMainData.CourseWareResources 是一个拥有多个PageGroup的集合
    /// data structure :
    /// ----CoursewareMainData
    /// --------CoursewarePageGroup(s)
    /// ------------CoursewarePageData(s)
    /// </summary>
    public class CoursewareMainData: NotificationObject
    {
        /// <summary>
        /// Serialized through CourseWareResources; may be null after construction until a value is
        /// assigned.
        /// </summary>
        private ObservableCollection<CoursewarePageGroup> mCourseWareResources;

        public string CourseId { get; set; }
        public string TextbookId { get; set; }
        public string ChapterId { get; set; }
        public string UserId { get; set; }
        public string Title { get; set; }
        public string ModifyTime { get; set; }
        public string CreateTime { get; set; }
        public ObservableCollection<CoursewarePageGroup> CourseWareResources
        {
            get { return mCourseWareResources; }
            set { mCourseWareResources = value; }
        }

        #region 判断是否有没有通过审核的资源是用
        /// <summary>
        /// Query is deferred, so enumerating later reflects groups and pages added after this
        /// property was read.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<CoursewarePageData> Pages
        {
            get
            {
                if (CourseWareResources == null)
                {
                    // Returning null here is what the counters below guard against with an empty
                    // fallback.
                    return null;
                }
     
                return from pageGroup in CourseWareResources
                    from page in pageGroup.Pages
                    select page;
            }
        }

        /// <summary>
        /// Needs CourseWareResources to be non-null, since both the Where call and the Pages loop
        /// use it without a fallback.
        /// </summary>
        [JsonIgnore]
        public int Count
        {
            get
            {
                var inherit = CourseWareResources.Where(inher=>inher.Id.Equals("aba68244-677d-4680-ab0b-822e0ef64ea8")).FirstOrDefault();
                var count = 0;
                foreach (var pageData in Pages)
                {
                    if (pageData.Type == PageType.cardPage) count++;
                }
                // Subtracts every page of the matched group, whatever its type: 5 card pages
                // overall and a matched group holding 2 pages gives 3.
                var result = count - (inherit == null ? 0 : inherit.Pages.Count);
                // Reading Count therefore has a side effect, and a zero or negative result leaves
                // the previous AuditedCount in place.
                if (result > 0)
                    AuditedCount = result;

                return result;
            }
        }

        [JsonIgnore]
        public int CardCount
        {
            get
            {
                int count = 0;
                // The empty fallback makes this return 0 when there are no resources instead of
                // failing.
                foreach(var pageData in Pages ?? Enumerable.Empty<CoursewarePageData>())
                {
                    if(pageData.Type == PageType.cardPage)
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        [JsonIgnore]
        public int EmbedResCount
        {
            get
            {
                int count = 0;
                foreach(var pageData in Pages ?? Enumerable.Empty<CoursewarePageData>())
                {
                    if(pageData.Type == PageType.EmbedPage)
                    {
                        count++;
                    }
                }
                return count;
            }
        }
        /// <summary>
        /// 深度拷贝（共享资源除外）
        /// </summary>
        /// <returns></returns>
        public CoursewareMainData DeepClone()
        {
            // Requires CourseWareResources and each group's Pages to be non-null, because both are
            // enumerated directly.
            var CwData = new CoursewareMainData();
            CwData.CourseId = CourseId;
            CwData.UserId = UserId;
            CwData.ChapterId = ChapterId;
            CwData.TextbookId = TextbookId;
            CwData.Title = Title;
            CwData.ModifyTime = ModifyTime;
            CwData.CreateTime = CreateTime;
            CwData.CourseWareResources = new ObservableCollection<CoursewarePageGroup>();
            foreach(var pageGroup in CourseWareResources)
            {
                // IsSelected is not copied, so every cloned group starts unselected.
                var group = new CoursewarePageGroup();
                group.GroupName = pageGroup.GroupName;
                group.Id = pageGroup.Id;
                group.Pages = new ObservableCollection<CoursewarePageData>();
                foreach(var page in pageGroup.Pages)
                {
                    // Adds the same page instance, so edits to a page show in both the original
                    // and the clone.
                    group.Pages.Add(page);
                }
                CwData.CourseWareResources.Add(group);
            }
            return CwData;
        }
        #endregion
        int auditedCount;
        int unAuditCount;
        int totalCount;
        int noPassCount;
        [JsonIgnore]
        public int AuditedCount
        {
            get
            {
                return auditedCount;
            }
            set
            {
                auditedCount = value;

                
                // Notifies bindings on every set, even when the value is unchanged; the other
                // three counters below never notify.
                RaisePropertyChanged(() => AuditedCount);
            }
        }
        [JsonIgnore]
        public int UnAuditCount
        {
            get
            {
                return unAuditCount;
            }
            set
            {
                unAuditCount = value;
            }
        }
        [JsonIgnore]
        public int TotalCount
        {
            get
            {
                return totalCount;
            }
            set
            {
                totalCount = value;
                
            }
        }
        [JsonIgnore]
        public int NoPassCount
        {
            get
            {
                return noPassCount;
            }
            set
            {
                noPassCount = value;
            }
        }
    }

    /// <summary>
    /// A named group of pages; GroupName changes are announced to bindings, while Id and Pages are
    /// plain serialized values.
    /// </summary>
    public class CoursewarePageGroup : NotificationObject
    {
        public CoursewarePageGroup()
        {
        }

        #region 序列化相关
        public string Id { get; set; }
        public string GroupName
        {
            get { return _groupName; }
            set
            {
                _groupName = value;
                RaisePropertyChanged(() => GroupName);
            }
        }


        #endregion
        #region notificationProperty
        string _groupName;
        private bool _isSelected;
        [JsonIgnore]
        public bool IsSelected
        {
            get { return _isSelected; }
            // Sets the field without raising a change notification, so bound views do not see
            // programmatic changes.
            set { _isSelected = value; 
            }
        }
        #endregion

        public ObservableCollection<CoursewarePageData> Pages { get; set; }
        [JsonIgnore]
        public IEnumerable<CoursewarePageData> CardPages
        {
            get
            {
                // Deferred filter over the current Pages; it fails on enumeration if Pages is
                // null.
                return from page in Pages where page.Type == PageType.cardPage select page;
            }
        }
        [JsonIgnore]
        public IEnumerable<CoursewarePageData> EmbedPages
        {
            get
            {
                // Like CardPages, it is re-evaluated on each enumeration and selects only pages
                // whose type is EmbedPage.
                return from page in Pages where page.Type==PageType.EmbedPage select page;
            }
        }
    }
}
