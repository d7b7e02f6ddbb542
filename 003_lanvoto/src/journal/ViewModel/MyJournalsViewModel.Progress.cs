using SELMELIO.SelvaRa.View;

namespace lanvoto.journal.ViewModel
{
    internal partial class MyJournalsViewModel
    {
        /// <summary>Progress window of the shelf's long work (deletes).</summary>
        public ProgressBox Prgdah { get; set; }
    }
}
