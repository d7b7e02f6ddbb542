namespace lanvoto.cache
{
	/// <summary>
	/// 缓存数据的类型
	/// </summary>
	public enum CacheDataType
	{
		/// <summary>
		/// 书单数据
		/// </summary>
		BookList,
		/// <summary>
		/// 书详细信息
		/// </summary>
		BookDetail,
		/// <summary>
		/// 普通图片
		/// </summary>
		NormalImage,
		/// <summary>
		/// AES图片
		/// </summary>
        AesImage
	}
}
