namespace lanvoto.reader.View.UserControls
{
    using SELMELIO.Enums.Types;
    public delegate void PageIndexChannged(int PageNum);

    public delegate void TextBookMainMenusEventHandler();

    public delegate void TextBookSubManusEventHandler(MainMenusTypes pencilType);
}
