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
	AuditBookDetailResult,
	SetAuditBookState,
	DataWillBeChange,
	FinalReviewData,
	ACC_LOGIN,
	ACC_LOGOUT,
	SDK_LOGIN,
	SDK_LOGOFF,
	DATA_ADD
}
