using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using lanvoto.core.Config;
using lanvoto.core.HttpModel.Response;
using lanvoto.core.ViewModel;
using SELMELIO.Enums;
using SELMELIO.HttpProxy;

namespace lanvoto.core.View.InnerReaderControl
{
    public partial class InnerReaderWindow
    {
        /// <summary>
        /// 加载当前课时：其课时与书名(ReLoadCurData)，以及用户在myresregion中的章节资源，
        /// 其提示标记作为运行时的资源菜单；基窗口的SDK消息显示在提示中
        /// </summary>
        private void LoadCurLesson()
        {
            SDKRuntime.Instance.myResMenu = myresregion;
            ShowSDKMessageMethod = ShowInfo;
            ReLoadCurData();
            Title = SDKRuntime.Instance.BookName;
            myresregion.InitData(SELMELIOHttpWebRequest.IsConnectedToInternet(), GetMyResParamter());
        }

        /// <summary>读取书的章节树，有应答时以其根节点为书名</summary>
        private void LoadCatalog()
        {
            string bookName = "";
            GetChapterInfo(ref bookName);
            if (bookName != "")
            {
                SDKRuntime.Instance.BookName = bookName;
                Title = bookName;
            }
        }

        /// <summary>
        /// 空白的左侧菜单页加载完成后(仅一次)，以书、单元、章节与用户参数打开阅读页
        /// </summary>
        private void CefGlueWebBrowser_LoadFinished(object sender, EventArgs e)
        {
            innerReaderUC.CefGlueWebBrowser.LoadFinishedHandler -= CefGlueWebBrowser_LoadFinished;
            MenuNavigateTo(MainMenuEnums.ReadBook);
        }

        /// <summary>
        /// 左侧菜单页的查询：所选项在lsbMenu中的位置。第5项显示章节的相关资源，
        /// 其他项打开各自的页面(MainMenuEnums，5之后的项减一)
        /// </summary>
        private void CefGlueWebBrowser_QueryDispatch(string query)
        {
            int index;
            if (!int.TryParse(query, out index) || index < 0 || index > 6)
            {
                return;
            }
            Dispatcher.BeginInvoke((Action)delegate
            {
                if (index == 5)
                {
                    ShowMyResources();
                }
                else
                {
                    MenuNavigateTo((MainMenuEnums)(index > 5 ? index - 1 : index));
                }
            });
        }

        /// <summary>在阅读器的浏览器中打开资源的页面</summary>
        private void openMyResource(CourseResource res)
        {
            if (res == null || string.IsNullOrEmpty(res.url))
            {
                return;
            }
            innerReaderUC.CefGlueWebBrowser.NavigateToUrl(res.url);
        }

        /// <summary>
        /// 在myresregion的菜单中列出资源：lsbMyMenu中每个资源一行，高32(点击打开)；
        /// lsbMyResMenu中为同样的行，带其在SDKRuntime.myResourceDic中的键，高度为所有行之和。
        /// 有资源的每一类显示其提示
        /// </summary>
        private void FillMyResMenu(myResorce res)
        {
            var kinds = new List<CourseResource>[] { res.myReadArray, res.VideoArray, res.LinkArray, res.AudioArray, res.HandBookArray };
            var notices = new UIElement[] { myresregion.ReadListNotice, myresregion.VideoListNotice, myresregion.LinkListNotice,
                myresregion.Resource3ListNotice, myresregion.Resource4ListNotice };
            SDKRuntime.Instance.myResourceDic.Clear();
            myresregion.lsbMyMenu.Items.Clear();
            myresregion.lsbMyResMenu.Items.Clear();
            myresregion.ListChapterNameBox.Clear();
            myresregion.ListChapterNameBoxBak.Clear();
            for (int k = 0; k < kinds.Length; k++)
            {
                notices[k].Visibility = kinds[k].Count > 0 ? Visibility.Visible : Visibility.Collapsed;
                foreach (CourseResource item in kinds[k])
                {
                    string key = k + "_" + item.id;
                    string text = item.name ?? item.id ?? "";
                    SDKRuntime.Instance.myResourceDic[key] = item;
                    var box = new TextBlock { Text = text, Width = 200, Height = 32, TextWrapping = TextWrapping.Wrap };
                    box.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    box.MouseLeftButtonDown += (s, e) => openMyResource(item);
                    myresregion.ListChapterNameBox.Add(box);
                    myresregion.ListChapterNameBoxBak.Add(new TextBlock());
                    myresregion.lsbMyMenu.Items.Add(box);
                    myresregion.lsbMyResMenu.Items.Add(new TextBlock { Text = text, Tag = key });
                }
            }
            myresregion.lsbMyResMenu.Height = myresregion.ListChapterNameBox.Count * 32;
        }
    }
}
