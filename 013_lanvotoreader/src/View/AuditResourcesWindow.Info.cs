using System;

namespace lanvoto.reader.View
{
    public partial class AuditResourcesWindow
    {
        /// <summary>
        /// Shows a line about the resources reviewed on the shown pages (e.g. how many have notes);
        /// may be called from any thread.
        /// </summary>
        public void RefreshAuditResourceInfo(string info)
        {
            Dispatcher.BeginInvoke(new Action(() => tbResInfo.Text = info ?? string.Empty));
        }
    }
}
