/*
 * Summarizes a transfer collection into a two-line status for binding: a headline and a count of
 * finished courseware among the files still pending.
 */
using SELMELIO.Data;
using SELMELIO.Models;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;

namespace lanvoto.utility.Converters
{
    public class TotalProcessCheckConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var _trans = value as ObservableCollection<TransferFileModel>;

            // A null value or any other type yields an empty string rather than an array, so the
            // binding target must accept both.
            if (_trans == null)
            {
                return string.Empty;
            }

            // Finished transfers are dropped first, so every count below refers to pending items
            // only.
            var _rs = _trans.Where(item => item != null && item.TransferStatus != TransferState.Transfered).ToList();
            if (_rs.Count == 0)
            {
                return new string[]
                        {
                            "没有数据",
                            "(0/0)课件"
                        };
            }

            var _rsflag = _rs.Where(item => item != null && item.TransferStatus == TransferState.Flag);
            // A single item in the Flag state overrides the count and reports that transfer
            // stopped, with an empty second line.
            var flag = (_rsflag != null && _rsflag.Any()) ? "(停止传输)" : "";
            if (flag == string.Empty)
            {
                var _trans_total = _rs.Count;
                // Example: five items, two finished, three pending of which one is at 100 percent,
                // gives "1/3".
                var _trans_ok = _rs.Count(item => item.DownloadingProcess == 100 || item.TransferStatus == TransferState.Transfered || item.TransferStatus == TransferState.Restore);
                return new string[]
                        {
                            "传输中 ...",
                            ""+_trans_ok+"/"+_trans_total+"课件"
                        };
            }
            else
            {
                return new string[] { flag, "" };
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
