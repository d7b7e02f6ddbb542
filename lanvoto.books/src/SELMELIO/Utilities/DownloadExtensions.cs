using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIO.Models;

namespace SELMELIO.Utilities
{
    public static class DownloadExtensions
    {
        public static bool IsNull(this object obj)
        {
            return obj == null;
        }

        public static bool IsNotNull(this object obj)
        {
            return obj != null;
        }

        public static bool IsNotNullAndAny<T>(this IEnumerable<T> items)
        {
            return items != null && items.Any();
        }

        public static int RemoveAll<T>(this System.Collections.ObjectModel.Collection<T> items, Func<T, bool> match)
        {
            var removed = items.Where(match).ToList();
            removed.ForEach(item => items.Remove(item));
            return removed.Count;
        }

        public static string ConvertToLongString(this DateTime time)
        {
            return time.ToString("yyyy-MM-dd HH:mm:ss");
        }

        public static string ReplaceNullWithEmptyString(this string text)
        {
            return text ?? string.Empty;
        }
    }

    /// <summary>
    /// 遍历章节列表(Source)，将每个章节连同已生成的列表(Target)交给Expression
    /// </summary>
    public class HandleChapters
    {
        public Action<ChaptersModel, List<ChaptersModel>> Expression { get; set; }

        public IEnumerable<ChaptersModel> Source { get; set; }

        public List<ChaptersModel> Target { get; } = new List<ChaptersModel>();

        public static void HandlChaptersByExpress(HandleChapters handle)
        {
            foreach (var chapter in (handle.Source ?? Enumerable.Empty<ChaptersModel>()).ToList())
            {
                handle.Expression(chapter, handle.Target);
            }
        }

        /// <summary>按勾选状态设置章节及其子章节的下载状态</summary>
        public static void TransChapterWithCheckState(ChaptersModel chapter)
        {
            chapter.DownloadState = chapter.IsChecked == true ? TransferState.Waiting : TransferState.NoStart;
            foreach (var child in chapter.children ?? new ChaptersModelList())
            {
                TransChapterWithCheckState(child);
            }
        }
    }
}
