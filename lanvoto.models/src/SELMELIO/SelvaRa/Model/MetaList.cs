/*
 * Holds dictionary-table data: MetaList is an observable list of MetaModel items that raises
 * change notifications on each add, MetaData is a name/code pair, and Consts is one table record.
 */
using System.Collections.ObjectModel;

namespace SELMELIO.SelvaRa.Model
{
    public class MetaList : ObservableCollection<MetaModel>
    {
        /// <summary>添加一项，显示为name，代码为value</summary>
        public void Add(string name, string value)
        {
            // The arguments cross over: the code goes into Id and the display name into Value, so
            // Add("Male", "1") gives Id "1" and Value "Male".
            Add(new MetaModel { Id = value, Value = name });
        }
    }

    /// <summary>字典表的一项：显示名称与代码</summary>
    public class MetaData
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>字典表：id、各项(MetaData的JSON列表)、名称</summary>
    public class Consts
    {
        public int ConstId { get; set; }
        public string ConstValue { get; set; }
        public string ConstText { get; set; }
    }
}
