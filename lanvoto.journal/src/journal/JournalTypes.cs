/*
 * 期刊书架的回调与小辅助
 */
using System;
using System.Collections.Generic;
using SELMELIO.Models;

namespace lanvoto.journal
{
    public delegate void AddMyTextBook(TransferJournalModel journal);

    public delegate void RemoveTBFromMyTextBook(string tbId);

    public delegate void SetPagingControl(int totalPage, int curPage);

    public delegate void DelJournalFinish(TransferJournalModel journal, FileDeleteResult result);

    public enum FileDeleteResult
    {
        Success
    }

    internal static class CollectionExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (T item in items)
            {
                action(item);
            }
        }
    }
}
