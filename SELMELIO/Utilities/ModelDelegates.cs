using SELMELIO.Models;

namespace SELMELIO.Utilities
{
    /// <summary>Download progress of a textbook changed (TransProgress).</summary>
    public delegate void NotifyDownloadProgress(TransferTextbookModel textbook);

    /// <summary>A textbook was deleted.</summary>
    public delegate void DelBookFinish(TransferTextbookModel textbook);

    /// <summary>A textbook was added to "my textbooks".</summary>
    public delegate void AddMyTextBook(TransferTextbookModel textbook);

    /// <summary>Places an imported user resource on its page.</summary>
    public delegate void AddUserRes(UserResourceModel userRes, bool checkIsExist);

    /// <summary>Sets the local state (and icon) of a user resource.</summary>
    public delegate void SetUserResLocalInfo(UserResourceModel userRes, bool isSetLocalIco);
}
