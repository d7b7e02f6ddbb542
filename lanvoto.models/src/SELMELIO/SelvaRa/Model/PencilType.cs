/*
 * Tells whether a pencil stroke is drawn as a line or a curve.
 */
namespace SELMELIO.SelvaRa.Model
{
	public enum PencilType
	{
		PencilLine,
		PencilCurve
	}
}
