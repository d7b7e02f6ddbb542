using SELMELIO.Reader.View.UserControls;

namespace lanvoto.reader.TextbookUtils
{
    public sealed partial class TextbookHelper
    {
        /// <summary>打开的书的阅读器控件(由构造函数传入)</summary>
        private Reader ucReader;
    }
}
