using SELMELIO.Reader.View.UserControls;

namespace lanvoto.reader.TextbookUtils
{
    public sealed partial class TextbookHelper
    {
        /// <summary>The reader control of the open book (given to the constructor).</summary>
        private Reader ucReader;
    }
}
