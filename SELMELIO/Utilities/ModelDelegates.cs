using SELMELIO.Models;

namespace SELMELIO.Utilities
{
    /// <summary>教材下载进度（TransProgress）变化</summary>
    public delegate void NotifyDownloadProgress(TransferTextbookModel textbook);

    /// <summary>教材已删除</summary>
    public delegate void DelBookFinish(TransferTextbookModel textbook);

    /// <summary>教材已加入"我的教材"</summary>
    public delegate void AddMyTextBook(TransferTextbookModel textbook);

    /// <summary>把导入的用户资源放到其所在页</summary>
    public delegate void AddUserRes(UserResourceModel userRes, bool checkIsExist);

    /// <summary>设置用户资源的本地状态（及图标）</summary>
    public delegate void SetUserResLocalInfo(UserResourceModel userRes, bool isSetLocalIco);
}
