namespace SELMELIO.SelvaRa.Paramter;

public enum ExChangeEnum
{
	None = -1,
	NormalImport,
	NormalExport,
	OutImport,
	OutExport
}
