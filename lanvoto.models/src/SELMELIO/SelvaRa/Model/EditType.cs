/*
 * Lists the edit modes: none, pencil drawing or highlighting.
 */
namespace SELMELIO.SelvaRa.Model
{
	public enum EditType
	{
		None,
		Pencil,
		Highlight
	}
}
