/*
 * Holds the fixed names of the magazine JSON files and arrays. The static constructor sets them
 * before any field is first read.
 */
using lanvoto.utility;
using SELMELIO.Models;
using Newtonsoft.Json;
using lanvoto.reader.Common;
using lanvoto.dao;
namespace lanvoto.journal.Common
{
    public class JournalJsonNameEnum
    {
        static JournalJsonNameEnum()
        {
            JournalJsonName = "journalbookinfo";
            // Resource, chapter and list share one value, so any of them names the same array. The
            // fields are not readonly, so any assignment changes the name for every caller.
            JournalResourceJsonName = "journallist";
            JournalChapterJsonName = "journallist";
            JournalListJsonName = "journallist";
            JournalVersionJsonName = "version";
        }
        public static string JournalJsonName;
        public static string JournalResourceJsonName;
        public static string JournalChapterJsonName;
        public static string JournalListJsonName;
        public static string JournalVersionJsonName;
    }
}
