/*
 * Keeps download models in an observable collection, so bound views are notified of changes, and
 * can build a separate list holding the same items.
 */
using SELMELIO.Enums;
using System.Collections.ObjectModel;

namespace lanvoto.models
{
    public class MyDownloadModelList : ObservableCollection<MyDownloadModel>
    {
        /// <summary>
        /// 获取当前对象副本
        /// </summary>
        /// <returns></returns>
        public MyDownloadModelList Clone()
        {
            MyDownloadModelList myDonownLoadModels = new MyDownloadModelList();
            foreach (var item in this)
            {
                // Items are added in enumeration order, so the new list keeps the original's
                // order.
                myDonownLoadModels.Add(item);
            }
            return myDonownLoadModels;
        }
    }
}
