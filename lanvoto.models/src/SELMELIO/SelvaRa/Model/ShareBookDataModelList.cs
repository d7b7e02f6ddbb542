/*
 * Observable collection of shared book records for change-notifying lists.
 */
namespace SELMELIO.SelvaRa.Model
{
    public  class ShareBookDataModelList:System.Collections.ObjectModel.ObservableCollection<ShareBookDataModel>
    {

    }
}
