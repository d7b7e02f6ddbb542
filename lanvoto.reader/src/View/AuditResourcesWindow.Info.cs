using System;

namespace lanvoto.reader.View
{
    public partial class AuditResourcesWindow
    {
        /// <summary>
        /// 显示所示页面中已审核资源的说明(如有笔记的个数)，可从任意线程调用
        /// </summary>
        public void RefreshAuditResourceInfo(string info)
        {
            Dispatcher.BeginInvoke(new Action(() => tbResInfo.Text = info ?? string.Empty));
        }
    }
}
