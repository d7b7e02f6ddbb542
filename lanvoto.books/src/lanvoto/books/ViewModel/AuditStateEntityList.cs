/*
 * Audit state list that notifies bound views when items change.
 */
namespace lanvoto.books.ViewModel
{
	public class AuditStateEntityList : System.Collections.ObjectModel.ObservableCollection<AuditStateEntity>
	{
		public AuditStateEntityList()
		{
		}
	}
}
