/*
 * Persists file-transfer progress in DataBase.db, one table per concern. T_upFilePartInfo holds
 * one row per finished upload part, T_downFileData holds the byte count already downloaded, and
 * T_fileTransferInfo takes a general transfer record. A file is identified by request URL,
 * destination path, source file, length and last-write-time string, plus the part size in K for
 * uploads. Every lookup, update and delete matches on all these keys, so a change to the file's
 * length, write time or part size makes earlier progress invisible. Each method opens and disposes
 * its own connection.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;

using SELMELIO.LocalDB;

namespace SELMELIO.CalveNix
{
    /// <summary>
    /// 测试结果文件传输数据文件
    /// </summary>
    internal class HttpDataAccess
    {
        /// <summary>
        /// 插入文件传输信息
        /// </summary>
        /// <param name="requestUrl"></param>
        /// <param name="fileDestPath"></param>
        /// <param name="srcFile"></param>
        /// <param name="fileLength"></param>
        /// <param name="fileLastWriteTime"></param>
        /// <param name="filePartSize_K"></param>
        /// <returns></returns>
        public int InsertFileTransferInfo(string requestUrl, string fileDestPath, string srcFile, long fileLength,
            string fileLastWriteTime, int filePartSize_K, int filePartNum,long transferFileSize, int transferType)
        {
            // Nothing here checks for an existing row, so two calls for the same file attempt two
            // inserts. transferType and transferFileSize are stored exactly as passed.
            using (var connect = DBHelper.GetDBConnect("DataBase.db"))
            {
                return DBHelper.ExecuteNonQuery(connect, CommandType.Text,
                    @"INSERT INTO T_fileTransferInfo
                     (FI_requestUrl,FI_fileDestPath,FI_srcFile,FI_fileLength, FI_fileLastWriteTime,FI_filePartSIze_K,FI_filePartNum,FI_transferFileSize,FI_transferType) 
                     VALUES
                      (@FI_requestUrl, @FI_fileDestPath, @FI_srcFile, @FI_fileLength, @FI_fileLastWriteTime,@FI_filePartSIze_K,@FI_filePartNum,@FI_transferFileSize,@FI_transferType)",
                    new SQLiteParameter("@FI_requestUrl", requestUrl),
                    new SQLiteParameter("@FI_fileDestPath", fileDestPath),
                    new SQLiteParameter("@FI_srcFile", srcFile),
                    new SQLiteParameter("@FI_fileLength", fileLength),
                    new SQLiteParameter("@FI_fileLastWriteTime", fileLastWriteTime),
                    new SQLiteParameter("@FI_filePartSIze_K", filePartSize_K),
                    new SQLiteParameter("@FI_filePartNum", filePartNum),
                    new SQLiteParameter("@FI_transferFileSize", transferFileSize),
                    new SQLiteParameter("@FI_transferType", transferType));

            }
        }

        /// <summary>
        /// 获取文件上传结果数据表
        /// </summary>
        /// <param name="requestUrl"></param>
        /// <param name="fileDestPath"></param>
        /// <param name="srcFile"></param>
        /// <param name="fileLength"></param>
        /// <param name="fileLastWriteTime"></param>
        /// <param name="filePartSize_K"></param>
        /// <returns></returns>
        public List<int> SearchUploadedFilePartNums(string requestUrl, string fileDestPath, string srcFile, long fileLength,
            string fileLastWriteTime, int filePartSize_K)
        {
            // Matches the same keys that InsertUploadFilePartInfo stores, except the part number.
            // It therefore returns every part number recorded for this exact file and part size,
            // e.g. [0, 1, 3] after parts 0, 1 and 3 were stored. With no match the list is empty,
            // and a part stored twice appears twice.
            using (var connect = DBHelper.GetDBConnect("DataBase.db"))
            {
                // ToList reads every row while the connection is still open. A lazy query returned
                // as is would be enumerated only after the using block had disposed the
                // connection. Each FI_filePartNum value is turned into an int by ConvertTo.
                return (from IDataReader idt in DBHelper.ExecuteReader(connect, CommandType.Text, 
                        @"SELECT FI_filePartNum FROM T_upFilePartInfo 
                          WHERE FI_requestUrl = @FI_requestUrl and FI_fileDestPath=@FI_fileDestPath and FI_srcFile=@FI_srcFile and FI_fileLength=@FI_fileLength 
                          and FI_fileLastWriteTime=@FI_fileLastWriteTime and FI_filePartSIze_K=@FI_filePartSIze_K",
                        new SQLiteParameter("@FI_requestUrl", requestUrl),
                        new SQLiteParameter("@FI_fileDestPath", fileDestPath),
                        new SQLiteParameter("@FI_srcFile", srcFile),
                        new SQLiteParameter("@FI_fileLength", fileLength),
                        new SQLiteParameter("@FI_fileLastWriteTime", fileLastWriteTime),
                        new SQLiteParameter("@FI_filePartSIze_K", filePartSize_K))
                        select idt["FI_filePartNum"].ConvertTo<int>()).ToList();
            }
        }
        /// <summary>
        /// 插入数据上传信息
        /// </summary>
        /// <param name="filePartNum"></param>
        /// <returns></returns>
        public int InsertUploadFilePartInfo(string requestUrl, string fileDestPath, string srcFile, long fileLength,
            string fileLastWriteTime, int filePartSize_K,int filePartNum)
        {
            // The key values must be passed exactly as they will later be given to
            // SearchUploadedFilePartNums and DeleteUploadedFilePartInfos, including the same
            // fileLastWriteTime string format. Otherwise the stored part is neither found nor
            // cleared.
            using (var connect = DBHelper.GetDBConnect("DataBase.db"))
            {
                return DBHelper.ExecuteNonQuery(connect, CommandType.Text, 
                    @"INSERT INTO T_upFilePartInfo
                     (FI_requestUrl,FI_fileDestPath,FI_srcFile,FI_fileLength, FI_fileLastWriteTime,FI_filePartSIze_K,FI_filePartNum) VALUES
                      (@FI_requestUrl, @FI_fileDestPath, @FI_srcFile, @FI_fileLength, @FI_fileLastWriteTime,@FI_filePartSIze_K,@FI_filePartNum)",
                    new SQLiteParameter("@FI_requestUrl", requestUrl),
                    new SQLiteParameter("@FI_fileDestPath", fileDestPath),
                    new SQLiteParameter("@FI_srcFile", srcFile),
                    new SQLiteParameter("@FI_fileLength", fileLength),
                    new SQLiteParameter("@FI_fileLastWriteTime", fileLastWriteTime),
                    new SQLiteParameter("@FI_filePartSIze_K", filePartSize_K),
                    new SQLiteParameter("@FI_filePartNum", filePartNum));
            }
        }
        /// <summary>
        /// 删除文件中已经上传过的文件部分信息
        /// </summary>
        /// <param name="filePartSize_K"></param>
        /// <returns></returns>
        public bool DeleteUploadedFilePartInfos(string requestUrl, string fileDestPath, string srcFile, long fileLength,
            string fileLastWriteTime, int filePartSize_K)
        {
            using (var connect = DBHelper.GetDBConnect("DataBase.db"))
            {
                // Removes every part row for this file and part size in one statement. Any
                // non-negative count counts as success, so the method returns true even when no
                // rows matched.
                return DBHelper.ExecuteNonQuery(connect, CommandType.Text,
                    @"DELETE FROM T_upFilePartInfo WHERE FI_requestUrl = @FI_requestUrl and FI_fileDestPath=@FI_fileDestPath and FI_srcFile=@FI_srcFile and FI_fileLength=@FI_fileLength
                        and FI_fileLastWriteTime=@FI_fileLastWriteTime and FI_filePartSIze_K=@FI_filePartSIze_K",
                    new SQLiteParameter("@FI_requestUrl", requestUrl),
                    new SQLiteParameter("@FI_fileDestPath", fileDestPath),
                    new SQLiteParameter("@FI_srcFile", srcFile),
                    new SQLiteParameter("@FI_fileLength", fileLength),
                    new SQLiteParameter("@FI_fileLastWriteTime", fileLastWriteTime),
                    new SQLiteParameter("@FI_filePartSIze_K", filePartSize_K)) >= 0;
            }
        }

        #region 下载文件


        /// <summary>
        /// 插入下载文件数据，创建下载文件信息
        /// </summary>
        /// <param name="requestUrl"></param>
        /// <param name="srcFile"></param>
        /// <param name="fileDestPath"></param>
        /// <param name="fileLength"></param>
        /// <param name="fileLastWriteTime"></param>
        /// <param name="downedFileSize"></param>
        /// <returns></returns>
        public int InsertDownFileDataInfo(string requestUrl, string srcFile, string fileDestPath, long fileLength,
            string fileLastWriteTime, long downedFileSize)
        {
            using (var connect = DBHelper.GetDBConnect("DataBase.db"))
            {
                // Creates the row that UpdateDownFileDataInfo later changes. Here and in the other
                // download methods srcFile comes before fileDestPath, the reverse of the upload
                // methods' parameter order, so arguments must be passed accordingly.
                return DBHelper.ExecuteNonQuery(connect, CommandType.Text,
                    @"insert into T_downFileData (FI_requestUrl,FI_srcFile,FI_fileDestPath,FI_fileLength,FI_fileLastWriteTime,FI_downedFileSize)
values(@FI_requestUrl,@FI_srcFile,@FI_fileDestPath,@FI_fileLength,@FI_fileLastWriteTime,@FI_downedFileSize)",
                    new SQLiteParameter("@FI_requestUrl", requestUrl),
                    new SQLiteParameter("@FI_srcFile", srcFile),
                    new SQLiteParameter("@FI_fileDestPath", fileDestPath),
                    new SQLiteParameter("@FI_fileLength", fileLength),
                    new SQLiteParameter("@FI_fileLastWriteTime", fileLastWriteTime),
                    new SQLiteParameter("@FI_downedFileSize", downedFileSize));
            }
        }
        /// <summary>
        /// 搜索数据下载信息
        /// </summary>
        /// <param name="requestUrl"></param>
        /// <param name="srcFile"></param>
        /// <param name="fileDestPath"></param>
        /// <param name="fileLength"></param>
        /// <param name="fileLastWriteTime"></param>
        /// <returns></returns>
        public long SearchDownFileDataInfo(string requestUrl, string srcFile, string fileDestPath, long fileLength,
            string fileLastWriteTime)
        {
            using (var connect = DBHelper.GetDBConnect("DataBase.db"))
            {
                // Matches five keys without any part size. limit 0,1 takes only the first matching
                // row, so if duplicate rows exist the downed size comes from whichever one SQLite
                // returns first. The single value is converted to long by ConvertTo.
                return DBHelper.ExecuteReader<long>(connect, CommandType.Text,
                    @"SELECT FI_downedFileSize FROM T_downFileData WHERE FI_requestUrl = @FI_requestUrl and FI_fileDestPath=@FI_fileDestPath and FI_srcFile=@FI_srcFile
                         and FI_fileLength=@FI_fileLength and FI_fileLastWriteTime=@FI_fileLastWriteTime limit 0,1",
                    new SQLiteParameter("@FI_requestUrl", requestUrl),
                    new SQLiteParameter("@FI_fileDestPath", fileDestPath),
                    new SQLiteParameter("@FI_srcFile", srcFile),
                    new SQLiteParameter("@FI_fileLength", fileLength),
                    new SQLiteParameter("@FI_fileLastWriteTime", fileLastWriteTime)).ConvertTo<long>();

            }
        }

        /// <summary>
        /// 更新下载文件的数据的大小
        /// </summary>
        /// <param name="requestUrl"></param>
        /// <param name="srcFile"></param>
        /// <param name="fileDestPath"></param>
        /// <param name="fileLength"></param>
        /// <param name="fileLastWriteTime"></param>
        /// <param name="transferFileSize"></param>
        /// <returns></returns>
        public int UpdateDownFileDataInfo(string requestUrl, string srcFile, string fileDestPath, long fileLength,
            string fileLastWriteTime, long transferFileSize)
        {
            using (var connect = DBHelper.GetDBConnect("DataBase.db"))
            {
                // An UPDATE never creates a row. If InsertDownFileDataInfo has not stored a
                // matching record, nothing changes. Every matching row receives the new size, so
                // duplicate rows stay in step.
                return DBHelper.ExecuteNonQuery(connect, CommandType.Text,
                    @"UPDATE T_downFileData set FI_downedFileSize=@FI_downedFileSize WHERE FI_requestUrl = @FI_requestUrl and FI_fileDestPath=@FI_fileDestPath and FI_srcFile=@FI_srcFile
                         and FI_fileLength=@FI_fileLength and  FI_fileLastWriteTime=@FI_fileLastWriteTime",
                    new SQLiteParameter("@FI_requestUrl", requestUrl),
                    new SQLiteParameter("@FI_fileDestPath", fileDestPath),
                    new SQLiteParameter("@FI_srcFile", srcFile),
                    new SQLiteParameter("@FI_fileLength", fileLength),
                    new SQLiteParameter("@FI_fileLastWriteTime", fileLastWriteTime),
                    new SQLiteParameter("@FI_downedFileSize", transferFileSize));
            }
        }

        /// <summary>
        /// 删除数据下载信息
        /// </summary>
        /// <param name="requestUrl"></param>
        /// <param name="srcFile"></param>
        /// <param name="fileDestPath"></param>
        /// <param name="fileLength"></param>
        /// <param name="fileLastWriteTime"></param>
        /// <returns></returns>
        public int DeleteDownFileDataInfo(string requestUrl, string srcFile, string fileDestPath, long fileLength,
            string fileLastWriteTime)
        {
            using (var connect = DBHelper.GetDBConnect("DataBase.db"))
            {
                // The last condition is <>, not =. It removes records for the same URL, paths and
                // length whose last-write time differs from the one passed, and keeps the record
                // for the given time. For example, with stored times T1 and T2 and T2 passed in,
                // only the T1 row is deleted.
                return DBHelper.ExecuteNonQuery(connect, CommandType.Text,
                    @"DELETE FROM T_downFileData WHERE FI_requestUrl = @FI_requestUrl and FI_fileDestPath=@FI_fileDestPath and FI_srcFile=@FI_srcFile
                         and FI_fileLength=@FI_fileLength and FI_fileLastWriteTime<>@FI_fileLastWriteTime",
                    new SQLiteParameter("@FI_requestUrl", requestUrl),
                    new SQLiteParameter("@FI_fileDestPath", fileDestPath),
                    new SQLiteParameter("@FI_srcFile", srcFile),
                    new SQLiteParameter("@FI_fileLength", fileLength),
                    new SQLiteParameter("@FI_fileLastWriteTime", fileLastWriteTime));
            }
        }


        #endregion
    }
}
