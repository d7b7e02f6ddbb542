using lanvoto.core.Global;
using Microsoft.Win32;
using SELMELIO.Models;
using SELMELIO.Windows;
using System;
using System.IO;
using System.Windows;

namespace lanvoto.core.View.Windows
{
    /// <summary>
    /// 新建或编辑一个资源：名称和 PDF 文件；文件复制到资源的本地文件夹
    /// </summary>
    public partial class CreatNewResWindow : Window
    {
        private readonly UserResourceModel mEditModel;

        /// <summary>
        /// 新建完成
        /// </summary>
        public event Action<UserResourceModel> CreatedUserResourceEvent;

        /// <summary>
        /// 编辑完成
        /// </summary>
        public event Action<UserResourceModel> EditNewUserResourceEvent;

        public CreatNewResWindow()
        {
            InitializeComponent();
        }

        public CreatNewResWindow(UserResourceModel model) : this()
        {
            mEditModel = model;
            Title = "编辑资源";
            txtName.Text = model.chapterName;
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new OpenFileDialog { Filter = "PDF|*.pdf" };
            if (dlg.ShowDialog(this) == true)
            {
                txtFile.Text = dlg.FileName;
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            string name = txtName.Text.Trim();
            if (name.Length == 0 || (mEditModel == null && !File.Exists(txtFile.Text)))
            {
                CustomMessageBox.Info("请填写名称并选择文件", owner: this);
                return;
            }

            UserResourceModel model = mEditModel;
            if (model == null)
            {
                string id = Guid.NewGuid().ToString("N");
                model = new UserResourceModel
                {
                    resourceid = id,
                    chapterId = id,
                    bookId = "",
                    tmk = ReaderConfigure.UserResDownTmk,
                    fileName = UserResDownloadHelper.GetChapterFilePath(ReaderConfigure.UserResDownTmk, id),
                    format = @"*.PDF",
                    iconLink = @"*.PNG",
                    author = "文件",
                    addTime = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")
                };
            }
            model.chapterName = name;

            if (File.Exists(txtFile.Text))
            {
                string dest = UserResDownloadHelper.GetSectionDownloadPath(model);
                Directory.CreateDirectory(Path.GetDirectoryName(dest));
                File.Copy(txtFile.Text, dest, true);
                model.fileSize = new FileInfo(dest).Length;
                model.pageSize = UserResDownloadHelper.GetChapterPdfPageSize(dest);
            }

            if (mEditModel == null)
                CreatedUserResourceEvent?.Invoke(model);
            else
                EditNewUserResourceEvent?.Invoke(model);
            DialogResult = true;
        }
    }
}
