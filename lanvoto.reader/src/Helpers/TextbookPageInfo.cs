using System;
using System.Collections.Generic;
using SELMELIO.Logs;

namespace lanvoto.reader.Helpers
{
    /// <summary>
    /// 教材页码信息：PDF页索引与教材页码的映射（前言 1xxx，正文为页码，后记 3xxx）
    /// </summary>
    public static class TextbookPageInfo
    {
        /// <summary>
        /// 获取教材页码信息
        /// </summary>
        /// <param name="nBookIndexS">书起始页码，编码时考虑前言，封面</param>
        /// <param name="nBookIndexE">书结束页码</param>
        /// <param name="nFirstPageNum">第一页码对应实际页码</param>
        /// <param name="nTotalPageNum">教材总页数</param>
        /// <returns>所有页码，索引对应关系，物理页码，翻译页</returns>
        public static Tuple<List<int>, Dictionary<int, int>, Dictionary<int, int>, List<int>> GetTextBookPageInfo(
            int nBookIndexS, int nBookIndexE, int nFirstPageNum, int nTotalPageNum)
        {
            Tuple<List<int>, Dictionary<int, int>, Dictionary<int, int>, List<int>> tuple = Tuple.Create(new List<int>(), new Dictionary<int, int>(), new Dictionary<int, int>(), new List<int>());

            if (nFirstPageNum < 1 || nTotalPageNum < 1)
            {
                LogHelper.Instance.Error($"获取教材页码信息函数参数错误，nFirstPageNum：{nFirstPageNum},nTotalPageNum:{nTotalPageNum}.");
                return tuple;
            }

            int nPageNum = nFirstPageNum - 1;
            int nFrontPageNum = 0; // 教材后记部分页码从0开始
            for (int i = 0; i < nTotalPageNum; i++)
            {
                string strPageNum = string.Empty;
                int iNextNum = 0;
                if ((i + 1) < nBookIndexS)
                {
                    iNextNum = int.Parse("1" + (i + 1).ToString().PadLeft(3, '0'));//前言不计页码
                }
                else if ((i + 1) <= nBookIndexE) //正文
                {
                    nPageNum++;
                    string strP = nPageNum.ToString();
                    strP = "2" + strP.PadLeft(3, '0');
                    iNextNum = nPageNum;

                    tuple.Item4.Add(iNextNum);

                    //翻译页码存值
                }
                else
                {
                    nFrontPageNum++;
                    strPageNum = nFrontPageNum.ToString();
                    iNextNum = int.Parse("3" + strPageNum.PadLeft(3, '0')); //后记不计页码
                }

                if (!tuple.Item1.Contains(iNextNum))
                {
                    tuple.Item1.Add(iNextNum);
                }

                if (!tuple.Item2.ContainsKey(i + 1))
                {
                    tuple.Item2.Add(i + 1, iNextNum);
                }

                if (!tuple.Item3.ContainsKey(iNextNum))
                {
                    tuple.Item3.Add(iNextNum, i + 1);
                }
            }


            return tuple;
        }

        /// <summary>
        /// 加密教材处理白页后的页码
        /// </summary>
        /// <param name="nBookIndexS">书起始页码，编码时考虑前言，封面</param>
        /// <param name="nBookIndexE">书结束页码</param>
        /// <param name="nFirstPageNum">第一页码对应实际页码</param>
        /// <param name="nTotalPageNum">教材总页数</param>
        /// <returns>所有页码，索引对应关系，物理页码，翻译页</returns>
        public static Tuple<List<int>, Dictionary<int, int>, Dictionary<int, int>, List<int>> GetTextBookPageInfoHaveBlankPage(
            int nBookIndexS, int nBookIndexE, int nFirstPageNum, int nTotalPageNum)
        {
            Tuple<List<int>, Dictionary<int, int>, Dictionary<int, int>, List<int>> tuple = Tuple.Create(new List<int>(), new Dictionary<int, int>(), new Dictionary<int, int>(), new List<int>());

            if (nFirstPageNum < 1 || nTotalPageNum < 1)
            {
                LogHelper.Instance.Error($"获取教材页码信息函数参数错误，nFirstPageNum：{nFirstPageNum},nTotalPageNum:{nTotalPageNum}.");
                return tuple;
            }

            int nPageNum = nFirstPageNum - 1;
            int nFrontPageNum = 0; // 教材后记部分页码从0开始
            for (int i = 1; i < nTotalPageNum - 1; i++)
            {
                string strPageNum = string.Empty;
                int iNextNum = 0;
                if (i < nBookIndexS)
                {
                    iNextNum = Int32.Parse("1" + i.ToString().PadLeft(3, '0'));//前言不计页码
                }
                else if (i <= nBookIndexE) //正文
                {
                    nPageNum++;
                    string strP = nPageNum.ToString();
                    strP = "2" + strP.PadLeft(3, '0');
                    iNextNum = nPageNum;

                    tuple.Item4.Add(iNextNum);

                    //翻译页码存值
                }
                else
                {
                    nFrontPageNum++;
                    strPageNum = nFrontPageNum.ToString();
                    iNextNum = Int32.Parse("3" + strPageNum.PadLeft(3, '0')); //后记不计页码
                }

                if (!tuple.Item1.Contains(iNextNum))
                {
                    tuple.Item1.Add(iNextNum);
                }

                if (!tuple.Item2.ContainsKey(i))
                {
                    tuple.Item2.Add(i, iNextNum);
                }

                if (!tuple.Item3.ContainsKey(iNextNum))
                {
                    tuple.Item3.Add(iNextNum, i);
                }
            }

            return tuple;
        }
    }
}
