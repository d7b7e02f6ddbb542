/*
 * Observable collection of preset resource records that raises change notifications when items are
 * added or removed.
 */
namespace SELMELIO.SelvaRa.Model
{
    public class PresetResDataModelList : System.Collections.ObjectModel.ObservableCollection<PresetResDataModel>
    {

    }
}
