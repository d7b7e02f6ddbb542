/*
 * Shows one book's detail and routes its buttons to the shared ReaderView instance. OpenDetail
 * must run first: it stores the book id, which every button handler except chapter selection
 * requires, and labels the download button from the reader database's downloaded flag. That label
 * also serves as state, because the download click handler reads it back to choose between opening
 * and downloading.
 */
using lanvoto.models.DataAnalytics;
using lanvoto.utility;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using lanvoto.reader.View.DtpUserControls;
using lanvoto.reader;
using lanvoto.models;
using lanvoto.models.Class;
using lanvoto.reader.View.DtpUserControls.Helpers;

namespace lanvoto.books.View.DtpUserControls
{
    /// <summary>
    /// Interaction logic for BookDetailDtpControl.xaml
    /// </summary>
    public partial class BookDetailDtpControl : UserControl
    {
        /// <summary>
        /// Set only by OpenDetail; while it is null or empty, the download and my-book handlers do
        /// nothing.
        /// </summary>
        private String BookId;
       
        public BookDetailDtpControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Open book detail
        /// </summary>
        public void OpenDetail(String bookid)
        {
            this.BookId = bookid;
            var isDownloaded = lanvoto.reader.Database.DownloadHelper.GetIsDownloadedBook(bookid);
            DownLoadHelper.DownLoadHelper.GetStatusDownLoadBook(bookid);
            if (isDownloaded)
            {
                // btnDownload_Click compares against this exact text, so both strings must stay
                // identical.
                btnDownload.Content = "Go to Learn";
               
            }
            else
            {
               btnDownload.Content = "Download";
                //Status Download manager
                DownLoadHelper.DownLoadHelper.GetStatusDownLoadBook(bookid);
               
            }
        }

        private void btnSelectChapters_Click(object sender, RoutedEventArgs e)
        {
           // Uses no BookId, so it works even before OpenDetail.
           ReaderView.Instance.SelectChapter();
        }

        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            // The label set in OpenDetail decides the branch; any other text, including
            // "Download", falls through to downloading.
            if (btnDownload.Content.Equals("Go to Learn"))
            {
                if (!string.IsNullOrEmpty(this.BookId))
                {
                    // OpenBook runs on a new thread rather than the UI thread, with a Book built
                    // from the id and type 0.
                    Thread th =new Thread(delegate () { ReaderView.Instance.OpenBook(new lanvoto.models.Book() { id = this.BookId, type = 0 }); });
                    th.Start();
                }
            }
            else //download
            {
                if (!string.IsNullOrEmpty(this.BookId))
                {
                    var book = new Book() { id = this.BookId, type = 0 };
                    ReaderView.Instance.DownloadBook(book);

                }
            }
        }

        private void btnJoinInMybook_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(this.BookId))
            {
                var book = new Book() { id = this.BookId, type = 0 };
                // Does the same as the download branch of btnDownload_Click, regardless of the
                // button label.
                ReaderView.Instance.DownloadBook(book);

            }
        }
        
    }
}
