/*
 * Delegate signatures for search events: navigating to a result, clicking a search control, and
 * executing a search with its view model.
 */
#region

using System.Windows;
using System.Windows.Controls;
using lanvoto.reader.ViewModel;

#endregion

namespace lanvoto.reader.View.UserControls
{
    public delegate void NavigateEventHandler(PDFTextSearchResult vm);

    public delegate void TextSearchClickEventHandler(SearchTextControl control);

    public delegate void ExecuteSearchEventHandler(TextSearchViewModel vm);
}
