namespace IxneRix.Common
{

    public class OpenBookCmd : BookInfoCommand
    {
        public OpenBookCmd()
        {
            Command = BookInfoCommand.Command_OPENBOOK;
        }
        public string BookUrl { get; set; }
    }

    //获取图书信息
    public class BookInfoCmd : BookInfoCommand
    {
        public BookInfoCmd()
        {
            Command = BookInfoCommand.Command_BOOKINFO;
        }
        public BookInfoData BookInfoObj { get; set; }
        public string BookUrl { get; set; }
    }

    //ERROR
    public class ErrorInfoCmd : BookInfoCommand
    {
        public ErrorInfoCmd()
        {
            Command = BookInfoCommand.Command_ERROR;
        }
    }

    //导出教材
    public class ExportBookCmd : BookInfoCommand
    {
        public string SavePath { get; set; }
        public string BookId { get; set; }
        public int DownloadType { get; set; }
        public ExportBookCmd()
        {
            Command = BookInfoCommand.Command_EXPORT;
        }
    }

    //导入教材
    public class ImportBookCmd : BookInfoCommand
    {
        public string BookUrl { get; set; }
        public string BookFile { get; set; }
        public ImportBookCmd()
        {
            Command = BookInfoCommand.Command_IMPORT;
        }
    }

    //下载教材进度 
    public class DownloadProgressCmd : BookInfoCommand
    {
        public string BookID { get; set; }
        public int Progress { get; set; }
        public DownloadProgressCmd()
        {
            Command = BookInfoCommand.Command_DOWNLOAD_PROGRESS;
        }
    }
    //打包进度
    public class PackProgressCmd : BookInfoCommand
    {
        public string BookID { get; set; }
        public int Progress { get; set; }
        public PackProgressCmd()
        {
            Command = BookInfoCommand.Command_PACK_PROGRESS;
        }
    }
    //导入教材进度
    public class ImportProgressCmd : BookInfoCommand
    {
        public string BookID { get; set; }
        public int Progress { get; set; }
        public ImportProgressCmd()
        {
            Command = BookInfoCommand.Command_IMPORT_PROGRESS;
        }
    }
    //退出
    public class ExitReaderCmd : BookInfoCommand
    {
        public ExitReaderCmd()
        {
            Command = BookInfoCommand.Command_EXIT;
        }
    }
    //打开课堂直播（教师端发送，回复 RESPONSE）
    public class OpenBookLiveCmd : BookInfoCommand
    {
        public OpenBookLiveCmd()
        {
            Command = BookInfoCommand.Command_OPENBOOK_LIVE;
        }
        public string BookUrl { get; set; }
        public string ChapterId { get; set; }
        public string BookFile { get; set; }
    }
    //响应
    public class ResponseCmd : BookInfoCommand
    {
        public ResponseCmd()
        {
            Command = BookInfoCommand.Command_RESPONSE;
        }
    }
}
