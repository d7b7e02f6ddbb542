/*
 * Kinds of exchange operation; None is -1, so NormalImport is 0.
 */
namespace SELMELIO.SelvaRa.Paramter;

public enum ExChangeEnum
{
	None = -1,
	NormalImport,
	NormalExport,
	OutImport,
	OutExport,
	ExChange_YY,
	ExChange_SE_YY,
	PackDataSyncCloudToLocal,
	数据导入,
	数据导出,
	Sending,
	Done
}
