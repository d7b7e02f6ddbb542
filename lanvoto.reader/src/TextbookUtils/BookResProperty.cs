/*
 * Registers an attached property that hangs a BookResAnalyticsData object on a UI element, with
 * static get and set accessors. The default metadata holds one instance created at registration,
 * so every element that never sets the value shares that same object.
 */
using System.Windows;


namespace lanvoto.reader.TextbookUtils
{
    public class BookResProperty
    {
        public static readonly DependencyProperty AnalyticsDataProperty =
            DependencyProperty.RegisterAttached(
                "AnalyticsData",  // Property name
                typeof(BookResAnalyticsData),
                typeof(FrameworkElement),  // Owner type (typically the UI element type)
                new PropertyMetadata(new BookResAnalyticsData())
            );

        public static void SetAnalyticsData(DependencyObject obj, BookResAnalyticsData value)
        {
            obj.SetValue(AnalyticsDataProperty, value);
        }

        public static BookResAnalyticsData GetAnalyticsData(DependencyObject obj)
        {
            return (BookResAnalyticsData)obj.GetValue(AnalyticsDataProperty);
        }
    }
}
