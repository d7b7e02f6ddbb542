/*
 * Delegate signatures for page-number changes and menu events; one menu delegate passes a
 * MainMenusTypes value.
 */
namespace lanvoto.reader.View.UserControls
{
    public delegate void PageIndexChannged(int PageNum);

    public delegate void TextBookMainMenusEventHandler();

    public delegate void TextBookSubManusEventHandler(MainMenusTypes pencilType);
}
