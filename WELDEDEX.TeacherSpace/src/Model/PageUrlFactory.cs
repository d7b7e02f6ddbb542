/*
 * Maps a page URL to a registered IPageUrlInfo by checking whether the lowercased URL contains one
 * of the registered path keys. The same instance is handed out on every match, and its Url is
 * overwritten each time.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELDEDEX.TeacherSpace.Model
{
    public class PageUrlFactory
    {
        public static Dictionary<string, IPageUrlInfo> PageDics = new Dictionary<string, IPageUrlInfo>();

        static PageUrlFactory()
        {
            // Keys must be lowercase, because they are compared against the lowercased URL.
            PageDics.Add("/teaching/solo/upload-share-protoco", new ShareRuleUrl());
            PageDics.Add("/teaching/stage-test", new StageTestUrl());
        }


        public static IPageUrlInfo CreatePageInfo(string url)
        {
            // The first key found wins, and dictionary enumeration order is not specified. If no
            // key matches, the method returns null.
            foreach (var p in PageDics)
            {
                if (url.ToLower().Contains(p.Key))
                {
                    // Each match overwrites Url on the shared instance, so an earlier caller's Url
                    // is replaced.
                    p.Value.Url = url;
                    return p.Value;
                }
            }
            return null;
        }
    }

    public class ShareRuleUrl : IPageUrlInfo
    {
        public string Url { get; set; }

        /// <summary>
        /// 是否自己加载标题
        /// </summary>
        public bool IsSelfTitle { get; set; } = true;

        public string Title { get; set; } = "共享规则";

        public bool LoadInfo()
        {
            return true;
        }
    }


    public class StageTestUrl : IPageUrlInfo
    {
        public string Url { get; set; }

        public bool IsSelfTitle { get; set; }

        public string Title { get; set; } = "试卷";

        public bool LoadInfo()
        {
            Title = "试卷";
            // Adds the hide flag case-insensitively and only once. For example,
            // "…/stage-test?id=5" becomes "…/stage-test?id=5&hideMenubar=true", and a second call
            // leaves it unchanged.
            if (!Url.ToLower().Contains("hidemenubar=true"))
            {
                Url += "&hideMenubar=true";
            }
            return true;
        }
    }
}
