/*
 * Holds drawing settings as plain properties with no serialization attributes: pencil colour,
 * thickness, pen type, highlight colour and edit mode.
 */
using SELMELIO.Enums;

namespace SELMELIO.SelvaRa.Model
{
    public class TextBookTool
    {
        private uint mPencilColor;

        private short mThinkniss;

        private PencilType mPenType;

        private uint mHighlightClor;

        private EditType mEditType;

        public uint PencilColor { get => mPencilColor; set => mPencilColor = value; }
        public short Thinkniss { get => mThinkniss; set => mThinkniss = value; }
        public PencilType PenType { get => mPenType; set => mPenType = value; }
        public uint HighlightClor { get => mHighlightClor; set => mHighlightClor = value; }

        /// <summary>
        /// The EditType value is exposed under the name EditTool.
        /// </summary>
        public EditType EditTool { get => mEditType; set => mEditType = value; }
    }
}
