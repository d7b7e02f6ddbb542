/*
 * Four window kinds, numbered 0 to 3 in declared order.
 */
namespace lanvoto.utility.View;

public enum SDKWindowType
{
	Normal,
	ModeWindow,
	HideWindow,
	NoteNormalWindow
}
