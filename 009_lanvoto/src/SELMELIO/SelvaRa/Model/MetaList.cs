using System.Collections.ObjectModel;

namespace SELMELIO.SelvaRa.Model
{
    public class MetaList : ObservableCollection<MetaModel>
    {
    }
}
