/*
 * Turns a byte count per second into a short text with b/s, kb/s or mb/s units, using 1024 as the
 * step between units.
 */
namespace SELMELIO.ZaldeNix
{
	public class TransferSpeedHelper
	{
		/// <summary>
		/// 单位转换
		/// </summary>
		/// <param name="byteSize"></param>
		/// <returns></returns>
		public static string ConvertToUnitSpeed(long byteSize)
		{
			var strSzie = string.Empty;
			var sum = 1024;

			if (byteSize < sum)
			{
				strSzie = string.Concat(byteSize, "b/s");
			}
			else if (byteSize >= sum && byteSize < (sum * 1024))
			{
				var kbsize = ConvertBytesToKilobytes(byteSize);//判断是否大于1024B 如果是则换算成KB
				// The "#.##" format keeps at most two decimals and drops trailing zeros. For
				// example, 1536 gives 1.5 and "1.5kb/s", and 1024 gives "1kb/s".
				strSzie = string.Concat(string.Format("{0:#.##}", kbsize), "kb/s");

			}
			else if (byteSize >= (sum * 1024) && byteSize < (sum * 1024 * 1024))
			{
				var mbsize = ConvertBytesToMegabytes(byteSize);//判断是否大于1024KB 如果是则换算成MB
				strSzie = string.Concat(string.Format("{0:#.##}", mbsize), "mb/s");
			}
		    return strSzie;
		}
	   
		/// <summary>
		/// B转化为KB
		/// </summary>
		/// <param name="Bytes"></param>
		/// <returns></returns>
		private static float ConvertBytesToKilobytes(long Bytes)
	 {
		 return (float)Bytes / 1024;
	 }


		/// <summary>
		/// B转换为MB
		/// </summary>
		/// <param name="Bytes"></param>
		/// <returns></returns>
		private static float ConvertBytesToMegabytes(long Bytes)
		{
			// The result divides by 1024 twice, so 1572864 bytes gives 1.5.
			return (float)ConvertBytesToKilobytes(Bytes) / 1024;

		}
	}
}
