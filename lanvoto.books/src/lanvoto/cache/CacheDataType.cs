namespace lanvoto.cache
{
    /// <summary>  
    /// 缓存类型  
    /// </summary>  
    public enum CacheDataType
    {
        BookList,      //书籍列表  
        BookDetail,    //书籍详情  
        NormalImage,   //普通类型图片  
        AesImage       //加密类型图片
    }
}
