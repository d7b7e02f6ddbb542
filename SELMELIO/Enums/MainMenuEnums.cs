namespace SELMELIO.Enums
{
    /// <summary>Pages of the reader's left menu; 0 (None) is the "my resources" page with six resource kinds.</summary>
    public enum MainMenuEnums
    {
        None = 0,
        ReadBook,
        LinkRes,
        StudentOrNot,
        FullbackTest,
        ArrangeWork
    }
}
