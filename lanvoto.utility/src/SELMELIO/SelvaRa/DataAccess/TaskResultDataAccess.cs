/*
 * Stores test results in the T_task_Result table of the local SQLite file DataBase.db and deletes
 * them once they carry the uploaded flag. InsertTaskResult writes one row per TaskResultModel with
 * FD_IsUpload set to 0. Both delete methods match only rows whose FD_IsUpload is 1, so a result
 * saved here survives them while its flag stays 0. Every method opens its own connection through
 * DBHelper.GetDBConnect and disposes it at the end of its using block, so no connection or state
 * is shared between calls.
 */
using System.Collections.Generic;
using System.Data;

using SELMELIO.LocalDB;
using SELMELIO.SelvaRa.Model;

namespace SELMELIO.SelvaRa.DataAccess
{
    /// <summary>
    /// 试题测试结果数据访问
    /// </summary>
    internal partial class TaskResultDataAccess
    {
        private const string ParameterPrefix = "@";

        /// <summary>
        /// 保存试题测试结果
        /// </summary>
        /// <param name="resultmodel"></param>
        public void InsertTaskResult(TaskResultModel resultmodel)
        {
            // The using block disposes the connection after the commit, and also when the insert
            // throws, in which case the commit is never reached.
            using (var connect = DBHelper.GetDBConnect("DataBase.db"))
            {
                // Columns pair with placeholders by position, and placeholders pair with
                // SQLiteParameters by name. There are 34 of each, so adding a field means
                // extending both SQL lists in the same order and adding one matching parameter.
                // FD_IsUpload is always bound to 0, marking the row as not uploaded.
                DBHelper.ExecuteNonQuery(connect, CommandType.Text,
                    @"INSERT INTO [T_task_Result] 
                     ([FD_ID],[FD_PicUrl],[FD_UserCode],[FD_TaskTime],[FD_TaskID],[FD_AnalysisResults],[FD_Score],[FD_StarNUm],[FD_Judgment],[FD_AnalysisSxlMax],[FD_AnalysisSxlMin],[FD_AnalysisSxlAve],[FD_AnalysisSxlLow],[FD_AnalysisSxlHigh],
                      [FD_AnalysisSddMax],[FD_AnalysisSddMin],[FD_AnalysisSddAve],[FD_AnalysisSddLow],[FD_AnalysisSddHigh],[FD_AnalysisVolumeMax],[FD_AnalysisVolumeMin],[FD_AnalysisSxlsAve],[FD_AnalysisVolumeHigh],[FD_AnalysisShunhouliu],[FD_AnalysisClass],[FD_AnalysisIsDiffuse],
                      [FD_AnalysisangleFlag],[FD_AnalysisMinAngle1],[FD_AnalysisMaxAngle1],[FD_AnalysisOutSideFlag1],[FD_AnalysisMinAngle2],[FD_AnalysisMaxAngle2],[FD_AnalysisOutSideFlag2],[FD_IsUpload] 
                     ) 
                     VALUES 
                     (@FD_ID,@FD_PicUrl,@FD_UserCode,@FD_TaskTime,@FD_TaskID,@FD_AnalysisResults,@FD_Score,@FD_StarNUm,@FD_Judgment,@FD_AnalysisSxlMax,@FD_AnalysisSxlMin,@FD_AnalysisSxlAve,@FD_AnalysisSxlLow,@FD_AnalysisSxlHigh,
                     @FD_AnalysisSddMax,@FD_AnalysisSddMin,@FD_AnalysisSddAve,@FD_AnalysisSddLow,@FD_AnalysisSddHigh,@FD_AnalysisVolumeMax,@FD_AnalysisVolumeMin,@FD_AnalysisSxlsAve,@FD_AnalysisVolumeHigh,@FD_AnalysisShunhouliu,@FD_AnalysisClass,@FD_AnalysisIsDiffuse,
                     @FD_AnalysisangleFlag,@FD_AnalysisMinAngle1,@FD_AnalysisMaxAngle1,@FD_AnalysisOutSideFlag1,@FD_AnalysisMinAngle2,@FD_AnalysisMaxAngle2,@FD_AnalysisOutSideFlag2,@FD_IsUpload)",
                        new SQLiteParameter(ParameterPrefix + "FD_ID", resultmodel.TestResultId),
                        new SQLiteParameter(ParameterPrefix + "FD_PicUrl", resultmodel.PicUrl),
                        new SQLiteParameter(ParameterPrefix + "FD_UserCode", resultmodel.UserCode),
                        new SQLiteParameter(ParameterPrefix + "FD_TaskTime", resultmodel.TimeDate),
                        new SQLiteParameter(ParameterPrefix + "FD_TaskID", resultmodel.TaskId),

                        new SQLiteParameter(ParameterPrefix + "FD_AnalysisResults", resultmodel.AnalysResult),
                        new SQLiteParameter(ParameterPrefix + "FD_Score", resultmodel.Score),
                        new SQLiteParameter(ParameterPrefix + "FD_StarNUm", resultmodel.StartNum),
                        new SQLiteParameter(ParameterPrefix + "FD_Judgment", resultmodel.Judgment),
                        new SQLiteParameter(ParameterPrefix + "FD_AnalysisSxlMax", resultmodel.AnalysSxlmax),
                        new SQLiteParameter(ParameterPrefix + "FD_AnalysisSxlMin", resultmodel.AnalysSxlmin),
                        new SQLiteParameter(ParameterPrefix + "FD_AnalysisSxlAve", resultmodel.AnalysSxlave),
                        new SQLiteParameter(ParameterPrefix + "FD_AnalysisSxlLow", resultmodel.AnalysSxllow),
                        new SQLiteParameter(ParameterPrefix + "FD_AnalysisSxlHigh", resultmodel.AnalysSxlhigh),

                        new SQLiteParameter(ParameterPrefix + "FD_AnalysisSddMax", resultmodel.AnalysSddmax),
                        new SQLiteParameter(ParameterPrefix + "FD_AnalysisSddMin", resultmodel.AnalysSddmin),
                        new SQLiteParameter(ParameterPrefix + "FD_AnalysisSddAve", resultmodel.AnalysSddave),
                        new SQLiteParameter(ParameterPrefix + "FD_AnalysisSddLow", resultmodel.AnalysSddlow),
                        new SQLiteParameter(ParameterPrefix + "FD_AnalysisSddHigh", resultmodel.AnalysSddhigh),

                        new SQLiteParameter(ParameterPrefix + "FD_AnalysisVolumeMax", resultmodel.AnalysVolumemax),
                        new SQLiteParameter(ParameterPrefix + "FD_AnalysisVolumeMin", resultmodel.AnalysVolumemin),
                        new SQLiteParameter(ParameterPrefix + "FD_AnalysisSxlsAve", resultmodel.AnalysSxlsave),
                        new SQLiteParameter(ParameterPrefix + "FD_AnalysisVolumeHigh", resultmodel.AnalysVolumehigh),
                        new SQLiteParameter(ParameterPrefix + "FD_AnalysisShunhouliu", resultmodel.AnalysShunhouliu),

                        new SQLiteParameter(ParameterPrefix + "FD_AnalysisClass", resultmodel.AnalysClass),
                        new SQLiteParameter(ParameterPrefix + "FD_AnalysisIsDiffuse", resultmodel.IsDiffuse),

                        new SQLiteParameter(ParameterPrefix + "FD_AnalysisangleFlag", resultmodel.AnalysAngleflag),
                        new SQLiteParameter(ParameterPrefix + "FD_AnalysisMinAngle1", resultmodel.AnalysMinAngle1),
                        new SQLiteParameter(ParameterPrefix + "FD_AnalysisMaxAngle1", resultmodel.AnalysMaxAngle1),
                        new SQLiteParameter(ParameterPrefix + "FD_AnalysisOutSideFlag1", resultmodel.AnalysOutSideFlag1),
                        new SQLiteParameter(ParameterPrefix + "FD_AnalysisMinAngle2", resultmodel.AnalysMinAngle2),
                        new SQLiteParameter(ParameterPrefix + "FD_AnalysisMaxAngle2", resultmodel.AnalysMaxAngle2),
                        new SQLiteParameter(ParameterPrefix + "FD_AnalysisOutSideFlag2", resultmodel.AnalysOutSideFlag2),
                        new SQLiteParameter(ParameterPrefix + "FD_IsUpload", 0));//上传/未上传

                // Runs on the same connection right after the insert and before disposal, so the
                // new row is committed within this call.
                DBHelper.CommitTransaction(connect);
            }
        }

        public List<TaskResultModel> GetResultByUserID(string userid)
        {
            return new List<TaskResultModel>();
        }
        /// <summary>
        /// 删除同步上传到服务器中的测试结果
        /// </summary>
        /// <returns></returns>
        public int DelSyncResult(int rstId)
        {
            using (var connect = DBHelper.GetDBConnect("DataBase.db"))
            {
                // Removes the row with this FD_ID only if its FD_IsUpload equals "1". A result
                // saved by InsertTaskResult and still flagged 0 is left untouched. The method
                // returns whatever count DBHelper.ExecuteNonQuery reports.
                return DBHelper.ExecuteNonQuery(connect, CommandType.Text,
                      @"DELETE FROM T_task_Result WHERE FD_ID = @FD_ID and FD_IsUpload = @FD_IsUpload",
                      new SQLiteParameter("@FD_ID", rstId),
                      new SQLiteParameter("@FD_IsUpload", "1"));

            }
        }
        /// <summary>
        /// 批量删除同步上传到服务器中的测试结果
        /// </summary>
        /// <param name="lstRstId"></param>
        /// <returns></returns>
        public int DelSyncListResult(List<string> lstRstId)
        {
            using (var connect = DBHelper.GetDBConnect("DataBase.db"))
            {
                // A null list throws at lstRstId.Count. An empty list skips the loop, leaving only
                // @FD_IsUpload.
                var parameters = new List<SQLiteParameter>();
                var names = new List<string>();
                for (int i = 0; i < lstRstId.Count; i++)
                {
                    // One numbered placeholder per id keeps the values out of the SQL text. For
                    // the list ["a","b"] the loop yields @FD_ID0 and @FD_ID1, bound to "a" and
                    // "b".
                    names.Add("@FD_ID" + i);
                    parameters.Add(new SQLiteParameter("@FD_ID" + i, lstRstId[i]));
                }
                // Added after the loop so its name cannot clash with the numbered id parameters.
                // As in DelSyncResult, only rows already flagged 1 are removed.
                parameters.Add(new SQLiteParameter("@FD_IsUpload", "1"));

                // The joined names give, for two ids, "FD_ID in(@FD_ID0,@FD_ID1)". With an empty
                // list the text becomes "in()", which SQLite treats as matching no row, so nothing
                // is deleted.
                return DBHelper.ExecuteNonQuery(connect, CommandType.Text,
                      @"DELETE FROM T_task_Result WHERE FD_ID in(" + string.Join(",", names) + ") and FD_IsUpload = @FD_IsUpload",
                      parameters.ToArray());

            }
        }
    }
}
