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
        /// Loads the current lesson: its lessons and book name (ReLoadCurData) and the user's resources of the
        /// chapter in myresregion, whose notice markers become the runtime's resource menu. SDK messages of the
        /// base window show in the toast.
        /// </summary>
        private void LoadCurLesson()
        {
            SDKRuntime.Instance.myResMenu = myresregion;
            ShowSDKMessageMethod = ShowInfo;
            ReLoadCurData();
            Title = SDKRuntime.Instance.BookName;
            myresregion.InitData(SELMELIOHttpWebRequest.IsConnectedToInternet(), GetMyResParamter());
        }

        /// <summary>Reads the book's chapter tree; when it answers, its root names the book.</summary>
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
        /// After the bare left-menu page has loaded (once), opens the reading page with the book, unit, chapter
        /// and user parameters.
        /// </summary>
        private void CefGlueWebBrowser_LoadFinished(object sender, EventArgs e)
        {
            innerReaderUC.CefGlueWebBrowser.LoadFinishedHandler -= CefGlueWebBrowser_LoadFinished;
            MenuNavigateTo(MainMenuEnums.ReadBook);
        }

        /// <summary>
        /// A query of the left-menu page: the position of the chosen item as in lsbMenu. Item 5 shows the
        /// chapter's related resources, the others open their page (MainMenuEnums, shifted down by one after 5).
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

        /// <summary>Opens the resource's page in the reader's browser.</summary>
        private void openMyResource(CourseResource res)
        {
            if (res == null || string.IsNullOrEmpty(res.url))
            {
                return;
            }
            innerReaderUC.CefGlueWebBrowser.NavigateToUrl(res.url);
        }

        /// <summary>
        /// Lists the resources in myresregion's menu: a 32-high row per resource in lsbMyMenu (a click opens it),
        /// the same row with its key into SDKRuntime.myResourceDic in lsbMyResMenu, which is as high as all rows.
        /// The notice of each kind that has resources is shown.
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
