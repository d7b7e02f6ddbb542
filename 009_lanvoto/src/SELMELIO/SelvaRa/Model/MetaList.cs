using System.Collections.ObjectModel;

namespace SELMELIO.SelvaRa.Model
{
    public class MetaList : ObservableCollection<MetaModel>
    {
        /// <summary>Adds an entry shown as name whose code is value.</summary>
        public void Add(string name, string value)
        {
            Add(new MetaModel { Id = value, Value = name });
        }
    }

    /// <summary>An entry of a dictionary table: shown name and code.</summary>
    public class MetaData
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>A dictionary table: its id, its entries as a JSON list of MetaData, its name.</summary>
    public class Consts
    {
        public int ConstId { get; set; }
        public string ConstValue { get; set; }
        public string ConstText { get; set; }
    }
}
