/*
 * A TypeConverter that reports it can convert from every source type, yet every conversion returns
 * null whatever the value or culture.
 */
using System.ComponentModel;
using System.Globalization;
using System.Windows;

namespace lanvoto.models.LessonData.Card.Animations
{
    public class OffsetTypeConverter : TypeConverter
    {
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool CanConvertFrom(ITypeDescriptorContext context, global::System.Type sourceType)
        {
            // Returns true for every source type, including null, without consulting the base
            // class.
            return true;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // The default for object is null, so callers receive null for every input.
            return default;
        }
    }
}
