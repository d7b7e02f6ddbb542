/*
 * Observable collection of AuditView items that raises change notifications on add or remove.
 */
using System.Collections.ObjectModel;

namespace lanvoto.models
{
    public class AuditViewList : ObservableCollection<AuditView>
    {
    }
}
