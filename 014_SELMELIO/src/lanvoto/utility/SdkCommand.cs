namespace lanvoto.utility;

public enum SdkCommand
{
	Login,
	Logout,
	AppStart,
	AppExit,
	DownloadTb,
	DownloadTb2,
	DownloadTbOnly,
	HideTextbookDownloadPop,
	SendToPlayAddOne,
	DownLoadFinish,
	DownLoadJournal,
	DownLoadJournalFinish,
	TokenInvalid,
	AuditBookDetailResult
}
