/*
 * Lists four client build kinds: product, pre-product, test and develop.
 */
namespace WELDEDEX.TeacherSpace.Common.HelperCommon
{
    public enum ClientType
    {
        ctProduct,
        ctPreProduct,
        ctTest,
        ctDevelop,
    }
}
