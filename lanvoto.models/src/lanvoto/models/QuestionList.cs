/*
 * Observable collection of Question items that raises change notifications on add or remove.
 */
using System.Collections.ObjectModel;

namespace lanvoto.models
{
    public class QuestionList : ObservableCollection<Question>
    {
    }
}
