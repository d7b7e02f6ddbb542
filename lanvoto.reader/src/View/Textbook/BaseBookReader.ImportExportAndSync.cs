/*
 * Runs three kinds of work for the textbook reader window. It finishes a background import of
 * lesson-preparation data by closing the progress box, reporting the outcome and deleting the
 * import files. It syncs textbook data: guard checks start a background worker, which asks the
 * transfer layer what to sync, then queues resource uploads and downloads through the shared
 * SyncResourcesManager queues and uploads or downloads the FDF annotation file and the bookmark
 * JSON, each step reporting back through callbacks. It also opens the new-resource dialog for the
 * current page or pages. State shared between these steps includes mPrgBox, mPortBookOper,
 * mlstFinishedUpload and isSyncContent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SELMELIO.DataAnalytics.Activity;
using SELMELIO.DataAnalytics.Bootstrap;
using SELMELIO.Enums;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.Reader;
using SELMELIO.Threading;
using SELMELIO.Utilities;
using SELMELIO.Windows;
using ZenlaNix;
using SELMELIO.Data;
using SELMELIO.LocalDB;
using SELMELIO.SelvaRa.Common;
using SELMELIO.SelvaRa.Model;
using SELMELIO.SelvaRa.Paramter;
using SELMELIO.SelvaRa.View;
using SELMELIO.ZaldeNix;
using lanvoto.utility;
using lanvoto.reader.TextbookUtils;
using lanvoto.reader.ViewModel;

namespace lanvoto.reader.View.Textbook
{
	/// <summary>
	/// BaseBookReader
	/// </summary>
	public partial class BaseBookReader : Window
	{
		#region 备课资源导入器回调

		private void MImportResWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			try
			{
				// The exchange type is reset first, so it goes back to None even if a later step
				// in this handler throws.
				CommonParamter.Instance.DataExChangeType = SELMELIO.SelvaRa.Paramter.ExChangeEnum.None;

				// The progress box is closed and the field cleared, so SetImportProgressValue
				// calls that arrive later see null and do nothing.
				if (mPrgBox != null)
				{
					mPrgBox.Close(); mPrgBox = null;
				}

                if (e.Error != null)
                {
                    CustomMessageBox.Info("导入备课数据失败！", "确定", string.Empty, this);
                    LogHelper.Instance.Error("导入备授课数据失败！[MImportResWorker_RunWorkerCompleted +e.Error]。" + e.Error.ToString());
                }
                else
                {
                    // A cancelled import shows no message at all, neither success nor failure.
                    if (!e.Cancelled)
                    {
						// A non-null Result is shown as message text; only a null Result counts as
						// a successful import.
						if (e.Result != null)
						{
							CustomMessageBox.Info(e.Result.ToString(), "确定", string.Empty, this);
						}
						else
						{
							this.ucReader.Refresh();

							// Marks the FDF data as edited after the reader has been refreshed
							// with the imported data.
							this.FdfEditFlg = true;
							CustomMessageBox.Info("导入备课数据成功！", "确定", string.Empty, this);

                            SELMELIO.DataAnalytics.Bootstrap.TrackerManager.Tracker.OnEvent(new EventActivity()
                            {
                                ActionId = "jx200040",
                                Passive = TextbookID,
                                FromPos = mClassPath + ".MImportResWorker_RunWorkerCompleted"
                            });
                        }
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.Instance.Error("导入备授课数据失败！[MImportResWorker_RunWorkerCompleted +ex]" + ex.ToString());
			}
			finally
			{
				// Import files are deleted in the finally block on a background thread, so this
				// happens after success, failure or cancellation alike and does not block the UI.
				ThreadEx.Run(() =>
				{
					if (mPortBookOper != null)
					{
						mPortBookOper.DeleteImportFiles();
					}
				});
			}
		}

		/// <summary>
		/// Can be called from the worker thread: BeginInvoke queues the update on the UI thread
		/// without waiting, and the null check runs there because the box may have been closed in
		/// the meantime.
		/// </summary>
		private void SetImportProgressValue(double progress)
		{
			this.Dispatcher.BeginInvoke(new Action(() =>
			{
				if (mPrgBox != null)
				{
					this.mPrgBox.Progress = progress;
				}
			}));
		}

		/// <summary>
		/// Uses the synchronous Dispatcher.Invoke, so a worker-thread caller blocks until the user
		/// answers; the result is true only when the dialog returns true, and false or null both
		/// give false.
		/// </summary>
		private bool ShowQuestionMessage(string strMessage)
		{
			bool bReVal = false;

			this.Dispatcher.Invoke(new Action(() =>
			{
				bReVal = CustomMessageBox.Question(strMessage, "是", "否", this) == true;
			}));

			return bReVal;
		}

		private void CancelExport()
		{
			try
			{
				// Does nothing unless the import worker is running.
				if (mImportResWorker.IsBusy)
				{
					if (mPrgBox != null)
					{
						// Shows the cover layer on the progress box, so it cannot be used while
						// the cancellation takes effect.
						mPrgBox.borCover.Visibility = System.Windows.Visibility.Visible;
					}

					// CancelAsync only sets CancellationPending on the worker; the Cancel flag on
					// the operation's worker argument is set as well, so the work that checks that
					// argument also sees the request.
					mImportResWorker.CancelAsync();

					if (mPortBookOper != null)
					{
						if (mPortBookOper.DoWorkerArg != null)
						{
							mPortBookOper.DoWorkerArg.Cancel = true;
						}
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.Instance.Error("取消导入书籍出错：" + ex.ToString());
			}
		}

		#endregion

		#region 同步教材数据

		/// <summary>
		/// 同步教材事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void Textbook_OnSync(object sender, EventArgs e)
		{
			try
			{
				// The three guards run in this order, and each shows an error toast and stops: an
				// invalid login token on the WebSite branch, a Bad network state, and a sync
				// already running.
				if (SELMELIO.ZaldeNix.SdkConstants.PROJECT_BRANCH_TYPE == SELMELIO.Enums.ProjectBranchEnum.WebSite && SELMELIO.ZaldeNix.SdkConstants.IsTokenInvalid)
				{
					ToastInfo info = new ToastInfo { Content = "登录已过期或在其它设备登录，请重新登录。", IconType = ToastMessageIconType.Error };
					ShowToastInfo(info);
					return;
				}
				if (SELMELIO.SelvaRa.Common.CommonHandle.GetInternetConnectedState() == ConnectedState.Bad)
				{
					ToastInfo info = new ToastInfo { Content = "当前网络状态不可用！", IconType = ToastMessageIconType.Error };
					ShowToastInfo(info);
					return;
				}
                // RunWorkerAsync throws if the worker is still busy, so a second click during a
                // sync shows a toast instead of raising an error.
                if (mSysncBookWorker.IsBusy)
                {
					ToastInfo info = new ToastInfo { Content = "教材正在同步中，请稍后再试！", IconType = ToastMessageIconType.Error };
					ShowToastInfo(info);
					return;
                }

                mSysncBookWorker.RunWorkerAsync();

                SELMELIO.DataAnalytics.Bootstrap.TrackerManager.Tracker.OnEvent(new EventActivity()
                {
                    ActionId = "jx200026",
                    Passive = TextbookID,
                    FromPos = mClassPath + ".Textbook_OnSync"
                });
            }
			catch (Exception ex)
			{
				CustomMessageBox.Info("教材同步失败！", "确定", "", this);
				LogHelper.Instance.Error("教材同步失败！" + ex.ToString());
			}
		}

		/// <summary>
		/// Runs SysncBook on the worker thread; any exception from it reaches
		/// MSysncBookWorker_RunWorkerCompleted through e.Error.
		/// </summary>
		private void MSysncBookWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			SysncBook();
		}

		/// <summary>
		/// Only errors are reported here; success and "nothing to sync" are already reported by
		/// SysncBook itself.
		/// </summary>
		private void MSysncBookWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			string str = "同步教材失败！";
			if (e.Error != null)
			{
				LogHelper.Instance.Error(str + "[MSysncBookWorker_RunWorkerCompleted]" + e.Error.ToString());
				CustomMessageBox.Info("教材同步失败！", "确定", "", this);
			}
		}

		private void SysncBook()
		{
			// Reset at the start of every sync and set to true only when FDF or bookmark data is
			// present in the result.
			isSyncContent = false;

			// The token is checked after this call, so the flag that GettSyncRes may update during
			// the server request is the one tested.
			var sysResult = GettSyncRes(TextbookID);
			if (SELMELIO.ZaldeNix.SdkConstants.PROJECT_BRANCH_TYPE == SELMELIO.Enums.ProjectBranchEnum.WebSite && SELMELIO.ZaldeNix.SdkConstants.IsTokenInvalid)
			{
				MessageBus.Default.Send(new ToastInfo { Content = "登录已过期或在其它设备登录，请重新登录。", IconType = ToastMessageIconType.Error }, SELMELIO.ZaldeNix.SdkConstants.MESSAGEBUS_TOKEN_INNERBOOK);
				LogHelper.Instance.Error("登录已过期或在其它电脑登录，请重新登录。");
				return;
			}
			// When Item4 has entries and Item3 is null or empty, every model in Item4 has its user
			// annotation removed on a background thread; this happens before the Item1 check, so
			// it runs even when the method then reports that nothing needs syncing.
			if (sysResult != null && sysResult.Item4 != null && sysResult.Item4.Count > 0)
			{
				if (sysResult.Item3 == null || sysResult.Item3.Count == 0)
				{
					ThreadEx.Run(() =>
					{
						sysResult.Item4.ForEach(model =>
						{
							Instance.RemoveUserAnnotByModel(model);
						});
					});
				}
			}
			// A null result or a false Item1 ends the sync with an info toast.
			if (sysResult == null || sysResult.Item1 == false)
            {
				ShowToastInfo(new ToastInfo { Content = "数据已为最新,无需同步", IconType = ToastMessageIconType.Info });
				return;
            }


			// Example: Item2 has 0 entries and Item3 has 2, so the download radio button is
			// checked and the transfer window is shown; SyncUploadUserReses then returns at once
			// for the empty list and SyncDownloadUserReses queues the two downloads.
			if (sysResult.Item2.Count + sysResult.Item3.Count > 0)
			{
				// The transfer window is created and shown through a blocking Invoke on the UI
				// thread, so it exists before any transfers are queued into it.
				Dispatcher.Invoke(new Action(() =>
				{
					if (sysResult.Item2.Count > 0)
					{
						DownloadResourcesWindow.GetInstance().uploadrbtn.IsChecked = true;
					}
					else if (sysResult.Item3.Count > 0)
					{
						DownloadResourcesWindow.GetInstance().downloadrbtn.IsChecked = true;
					}

					DownloadResourcesWindow.GetInstance().ShowTranslateWindow(this);
				}));

				SyncUploadUserReses(sysResult.Item2);
				SyncDownloadUserReses(sysResult.Item3);
			}

			// Item5 carries FDF transfer data and Item6 carries bookmark data; bookmark data is
			// only acted on when its UploadFlg is true.
			if (sysResult.Item5 != null)
			{
				isSyncContent = true;
				SysFDFData(sysResult.Item5);
			}

			if (sysResult.Item6 != null)
			{
				isSyncContent = true;
				if (sysResult.Item6.UploadFlg == true)
				{
					SysBookmarkData(sysResult.Item6);
				}

			}
		}

		/// <summary>
		/// Annotations are exported first, so the server comparison works on the current local
		/// state. Example path: OrgsPath "/a/b/", user "u1" and book "bk" give
		/// "/my_cloud/a/b/u1/sys/annot/bk". Exceptions are logged and rethrown, so the worker's
		/// completion handler shows the failure. The method is virtual and can be overridden by
		/// derived readers.
		/// </summary>
		public virtual Tuple<bool, List<UserResourceModel>, List<UserResourceModel>, List<UserResourceModel>, FDFInfoTransferModel, BookmarkTransferModel> GettSyncRes(string bookid)
		{
			try
			{
				ExportAnnotInfo(CommonParamter.Instance.LoginUserId);
				TransferListDataAccess transferList = new TransferListDataAccess();
				string fileFolder = string.Format("/my_cloud/{0}/{1}/sys/annot/{2}", CommonParamter.Instance.OrgsPath.Trim('/'), CommonParamter.Instance.LoginUserId.Trim('/'), bookid);
				return transferList.GetSyncBookData(fileFolder, CommonParamter.Instance.LoginUserId, bookid);
			}
			catch (Exception ex)
			{
				LogHelper.Instance.Error("获取是否是否存在同步资源出错：" + ex.ToString());
				throw;
			}
		}

		/// <summary>
		/// 同步上传用户资源
		/// </summary>
		/// <param name="lstUserResMdl"></param>
		public void SyncUploadUserReses(List<UserResourceModel> lstUserResMdl)
		{
			// A null or empty list changes nothing: the stored list and the callbacks stay as they
			// were.
			if (lstUserResMdl != null && lstUserResMdl.Count > 0)
			{
				// The list is kept for ResUploadAllFinished, which reports all of its IDs and then
				// clears it.
				mlstFinishedUpload = lstUserResMdl;

				// The upload queue is shared through SyncResourcesManager.Instance, so its
				// callbacks are overwritten on every call and the latest caller's handlers are the
				// ones that fire; SingleFailedCallback is cleared and not set again.
				SyncResourcesManager.Instance.LstUploadUserRes.TransferList.SingleIsFinishedCallBack = null;
				SyncResourcesManager.Instance.LstUploadUserRes.TransferList.AllIsFinishedCallBack = null;
				SyncResourcesManager.Instance.LstUploadUserRes.TransferList.SingleFailedCallback = null;
				SyncResourcesManager.Instance.LstUploadUserRes.TransferList.SingleIsFinishedCallBack = ResUploadIsFinished;
				SyncResourcesManager.Instance.LstUploadUserRes.TransferList.AllIsFinishedCallBack = ResUploadAllFinished;

				foreach (UserResourceModel umodel in lstUserResMdl)
				{
					string savePath = PathHelper.GetServerSaveDir(umodel.FilePath);
					string fileFullPath = PathHelper.GetConvertPath(umodel.FullPath);

					// A resource that is already uploading is restarted in the transfer window
					// rather than queued a second time.
					if (CommonHandle.CheckIsUploading(umodel.ID) == true)
					{
						DownloadResourcesWindow.GetInstance().ReStartUpload(umodel.ID);
					}
					else
					{
						SyncResourcesManager.Instance.LstUploadUserRes.UpLoadFile(savePath, fileFullPath, umodel, true, new NotifyInfo(DownloadResourcesWindow.GetInstance().NotifyChange));
                        SELMELIO.DataAnalytics.Bootstrap.TrackerManager.Tracker.OnEvent(new EventActivity()
                        {
                            ActionId = "jx200027",
                            Passive = umodel.ID,
                            FromPos = mClassPath + ".SyncUploadUserReses"
                        });
                    }
				}
			}
		}

		//上传资源中，每个存在网络上资源上传成。
		private void ResUploadIsFinished(TransferFileModel usermodel)
		{
			try
			{
				// Null input returns before the window notification and before tracking.
				if (usermodel == null || usermodel.UserRm == null)
				{
					return;
				}


				// 向展示窗口通知该任务的状态改变
				Dispatcher.BeginInvoke(new Action(() =>
				{
					DownloadResourcesWindow.GetInstance().NotifyUploadIsFinished(usermodel);
				}));

				List<UserResourceModel> resList = new List<UserResourceModel>();
				resList.Add(usermodel.UserRm);
				// The single finished resource is sent as a one-element JSON list in the "resList"
				// form field.
				string strResList = mJsHelper.ListToJson(resList);
				Dictionary<string, string> dicParam = new Dictionary<string, string>();
				dicParam.Add("resList", strResList);
				string ReturnXml = WebRequestHelper.HttpPostRequest(WebApiConstants.SAVE_RESOURCE_URL, dicParam);
				var ResultModel = mJsHelper.JsonsDeserialize<SELMELIO.SelvaRa.Model.ReturnJsonUserResourcesModel>(ReturnXml);
				// The local record gets PosType 3 and is saved only when the response parses and
				// its Result equals "110"; otherwise the raw response is logged. The tracker event
				// is sent in both cases.
				if (ResultModel != null && ResultModel.Result == "110")
				{
					usermodel.UserRm.PosType = 3;
					mUserResourceDA.UpdateUserRes(usermodel.UserRm);
				}
				else
				{
					LogHelper.Instance.Error("同步上传用户资源提交数据失败，返回错误消息：" + ReturnXml + "。");
				}
                SELMELIO.DataAnalytics.Bootstrap.TrackerManager.Tracker.OnEvent(new EventActivity()
                {
                    ActionId = "jx200028",
                    Passive = usermodel?.UserRm?.ID,
                    FromPos = mClassPath + ".ResUploadIsFinished"
                });
            }
			catch (Exception ex)
			{
				LogHelper.Instance.Error("教材同步每个资源上传成功回调失败[ResUploadIsFinished]！" + ex.ToString());
			}
		}

		private void ResUploadAllFinished()
		{
			try 
			{
                SELMELIO.DataAnalytics.Bootstrap.TrackerManager.Tracker.OnEvent(new EventActivity()
                {
                    ActionId = "jx200185",
                    Passive = mlstFinishedUpload == null || mlstFinishedUpload.Count == 0 ? "" : string.Join(",", mlstFinishedUpload?.Select(a => a.ID)),
                    FromPos = mClassPath + ".ResUploadAllFinished"
                });
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("教材同步所有资源上传成功回调函数失败[ResUploadAllFinished]！" + ex.ToString());
            }
			// Cleared outside the try, so the list is released even if tracking throws.
			mlstFinishedUpload = null;
        }

		/// <summary>
		/// 同步下载用户资源
		/// </summary>
		/// <param name="lstUserResMdl"></param>
		public void SyncDownloadUserReses(List<UserResourceModel> lstUserResMdl,bool bIsReloadResToPdf = true)
		{
			// A null or empty list changes nothing, and the existing callbacks remain.
			if (lstUserResMdl != null && lstUserResMdl.Count > 0)
			{
				// As with uploads, the download queue is shared, so its callbacks are replaced
				// here. When bIsReloadResToPdf is false the all-finished callback stays null and
				// ReloadUserRes is not called after the batch.
				SyncResourcesManager.Instance.LstDownloadUserRes.TransferOperList.SingleIsFinishedCallBack = null;
				SyncResourcesManager.Instance.LstDownloadUserRes.TransferOperList.AllIsFinishedCallBack = null;
				SyncResourcesManager.Instance.LstDownloadUserRes.TransferOperList.SingleIsFinishedCallBack = ResDownloadIsFinished;
				if (bIsReloadResToPdf)
				{
					SyncResourcesManager.Instance.LstDownloadUserRes.TransferOperList.AllIsFinishedCallBack = ResDownloadAllFinished;
				}
				foreach (UserResourceModel umodel in lstUserResMdl)
				{
					Tuple<bool, string, string, DeviceFlags> info = UserResourcesManager.Instance.GetUserResInfo(umodel, CommonParamter.Instance.LoginUserId);
					// Resources for which GetUserResInfo returns false in Item1 are skipped; Item2
					// is the source path, Item3 the local folder and Item4 the device flags passed
					// on to the download.
					if (info.Item1 == false) { continue; }
					string fromPath = info.Item2;
					string localPath = info.Item3;
					DeviceFlags CurDeviceFlags = info.Item4;
					{
						//取得用户的资源本地文件名
						var localFilePath = System.IO.Path.Combine(localPath, System.IO.Path.GetFileName(PathHelper.GetConvertPath(umodel.FilePath)));
						// The local target is the file name of the converted FilePath inside the
						// local folder, for example "b.pdf" from ".../a/b.pdf"; a file already
						// downloading there is restarted in the window instead of being queued
						// again.
						if (CommonHandle.CheckIsDownloading(localFilePath) == false)
						{
							SyncResourcesManager.Instance.LstDownloadUserRes.DownLoadFile2Path(fromPath, localPath, umodel, true, CurDeviceFlags, new NotifyInfo(DownloadResourcesWindow.GetInstance().NotifyChange));
                            SELMELIO.DataAnalytics.Bootstrap.TrackerManager.Tracker.OnEvent(new EventActivity()
                            {
                                ActionId = "jx200029",
                                Passive = umodel.ID,
                                FromPos = mClassPath + ".SyncDownloadUserReses"
                            });
                        }
						else
						{
							DownloadResourcesWindow.GetInstance().ReStartDownload(umodel.ID);
						}
					}
				}
			}
		}


		//下载资源中，每个存在网络上资源下载完成。
		private void ResDownloadIsFinished(TransferFileModel transFile)
		{
			try
			{
				// The window is notified before the null check, so it receives every finished
				// transfer, including one without a model.
				Application.Current.Dispatcher.BeginInvoke((Action)(() =>
				{
					try
					{
						DownloadResourcesWindow.GetInstance().NotifyDownloadIsFinished1(transFile);
					}
					catch (Exception ex)
					{
						LogHelper.Instance.Error("教材同步下载资源，下载界面从下载列表移动到完成列表失败！" + ex.ToString());
					}
				}));

				if (transFile == null || transFile.UserRm == null)
				{
					return;
				}

				transFile.UserRm.TbName = TextBookInfoDataHelper.Instance.GetTextBookName(transFile.UserRm.Tbid);
				// The second comma-separated field of OriTreePos becomes the page number, so
				// "x,12,y" gives PageNum 12; a non-numeric field makes Convert.ToInt32 throw, and
				// the outer catch then skips saving this resource.
				if (!string.IsNullOrEmpty(transFile.UserRm.OriTreePos) && (transFile.UserRm.OriTreePos.Split(',').Length >= 2))
				{
					int pagenum = Convert.ToInt32(transFile.UserRm.OriTreePos.Split(',')[1]);
					transFile.UserRm.PageNum = pagenum;

				}

				// The MD5 hash of the downloaded file is stored with the record before it is saved
				// with PosType 3 and copied to the reference location.
				Md5Helper md5 = new Md5Helper();
				string md5string = md5.GetFileMd5Value(PathHelper.GetConvertPath(transFile.UserRm.FullPath));
				transFile.UserRm.FileMd5 = md5string;

				transFile.UserRm.PosType = 3;
				mUserResourceDA.SaveUserRes(transFile.UserRm);
				UtilityHelper.CopyFileToReference(transFile.UserRm);

                SELMELIO.DataAnalytics.Bootstrap.TrackerManager.Tracker.OnEvent(new EventActivity()
                {
                    ActionId = "jx200030",
                    Passive = transFile.UserRm?.ID,
                    FromPos = mClassPath + ".ResDownloadIsFinished"
                });
            }
			catch (Exception ex)
			{
				LogHelper.Instance.Error("教材同步每个资源下载完成回调失败[ResDownloadIsFinished]！" + ex.ToString());
			}
		}

		/// <summary>
		/// 下载资源完成后，重新加载用户资源。
		/// </summary>
		private void ResDownloadAllFinished()
		{
			// Runs once the whole download batch has finished, and only when SyncDownloadUserReses
			// was called with bIsReloadResToPdf set to true.
			ReloadUserRes();
		}


		#region 同步FDF回调函数

		/// <summary>
		/// 同步fdf数据
		/// </summary>
		/// <param name="fdfTransferInfo"></param>
		public void SysFDFData(FDFInfoTransferModel fdfTransferInfo, bool isReloadFdfData = true)
		{
			// UploadFlg chooses the direction: true uploads the local FDF file and its JSON file
			// to UrlFloder, and false downloads the FDF file from UrlFloder into LocalFolder.
			if (fdfTransferInfo == null)
			{
				return;
			}
            string actionId = string.Empty;
			//将最新的注释信息上传到服务器下载
			if (fdfTransferInfo.UploadFlg)
			{
				UpLoadHelper uploadHelp = new UpLoadHelper();
				// UploadFDFInfoFinish fires once, after both queued files have finished uploading.
				uploadHelp.TransferList.AllIsFinishedCallBack = UploadFDFInfoFinish;
				uploadHelp.UpLoadFile(fdfTransferInfo.UrlFloder, fdfTransferInfo.LocalFolder + "\\" + fdfTransferInfo.FDFName, true);
				uploadHelp.UpLoadFile(fdfTransferInfo.UrlFloder, fdfTransferInfo.FDFJsonFilePath, true);
                actionId = "jx200031";
            }
            else
			{
                DownloadHelper downloadHelp = new DownloadHelper();
                downloadHelp.TransferOperList.SingleIsFinishedCallBack = null;
                // When isReloadFdfData is false, the downloaded file only gets its write time set
                // and the annotations are not reloaded into the reader.
                if (isReloadFdfData)
                {
                    downloadHelp.TransferOperList.SingleIsFinishedCallBack = FinishSyncAnnot;
                }
                else
                {
                    downloadHelp.TransferOperList.SingleIsFinishedCallBack = FinishSyncAnnotSetWriteTime;
                }
				
                downloadHelp.DownLoadFile2Path(fdfTransferInfo.UrlFloder + @"/" + fdfTransferInfo.FDFName, fdfTransferInfo.LocalFolder, fdfTransferInfo.LastWriteTime);

                actionId = "jx200033";
            }

            // The tracker event is chosen by direction and is sent right after the transfer is
            // queued, before the transfer has finished.
            SELMELIO.DataAnalytics.Bootstrap.TrackerManager.Tracker.OnEvent(new EventActivity()
			{
				ActionId = actionId,
                Passive = TextbookID,
                FromPos = mClassPath + ".SysFDFData"
            });
        }

        private void UploadFDFInfoFinish()
        {
            SELMELIO.DataAnalytics.Bootstrap.TrackerManager.Tracker.OnEvent(new EventActivity()
            {
                ActionId = "jx200032",
                Passive = TextbookID,
                FromPos = mClassPath + ".UploadFDFInfoFinish"
            });
        }


        /// <summary>
        /// Sets the write time before reloading, so the reloaded file already carries the time from
        /// the transfer model; any failure is logged and not rethrown.
        /// </summary>
        private void FinishSyncAnnot(TransferFileModel transFile)
        {
            try
            {
                FinishSyncAnnotSetWriteTime(transFile);

                ReloadFDFData(CommonParamter.Instance.LoginUserId, TextbookID);
                LogHelper.Instance.Info(DateTime.Now.ToString() + "fdf同步完成");
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("fdf同步完成回调函数中重新加载fdf信息失败！[FinishSyncAnnot]" + ex.ToString());
            }
        }

		private void FinishSyncAnnotSetWriteTime(TransferFileModel transFile)
		{
			//设置文件的修改时间
			if (transFile != null)
			{
				// Stamps the downloaded file, at DestPath plus FileName, with the LastWriteTime
				// from the transfer model.
				SetFileWriteTime(Path.Combine(transFile.DestPath, transFile.FileName), transFile.LastWriteTime);
			}
		}

		/// <summary>
		/// 设置文件写入时间
		/// </summary>
		/// <param name="strFilePath"></param>
		/// <param name="strWriteTime"></param>
		private void SetFileWriteTime(string strFilePath, string strWriteTime)
		{
			DateTime dDownlaod;
			try
			{
				// Does nothing when the file is missing or the time string is empty or cannot be
				// parsed.
				if (File.Exists(strFilePath) && !string.IsNullOrEmpty(strWriteTime) && DateTime.TryParse(strWriteTime, out dDownlaod))
				{
					System.IO.FileInfo fileInfo = new System.IO.FileInfo(strFilePath);
					// File attributes such as ReadOnly are reset to Normal before the timestamp is
					// written, so the write is not refused for those attributes.
					fileInfo.Attributes = System.IO.FileAttributes.Normal;
					fileInfo.LastWriteTime = dDownlaod;
				}
			}
			catch (Exception ex)
			{
				LogHelper.Instance.Error("设置文件写入时间失败!" + ex.ToString());
			}
		}
		#endregion

		#region 同步FDF -笔记
		/// <summary>
		/// 同步书签数据
		/// </summary>
		/// <param name="bookmarTransferInfo"></param>
		public void SysBookmarkData(BookmarkTransferModel bookmarTransferInfo)
        {
            // Upload only: the bookmark JSON file is sent to UrlFloder, and SysncBook calls this
            // only when the model's UploadFlg is true.
            if (bookmarTransferInfo == null) { return; }

            UpLoadHelper uploadHelp = new UpLoadHelper();
            // The single-file callback fits here because exactly one file is queued on this new
            // helper.
            uploadHelp.TransferList.SingleIsFinishedCallBack = FinishSyncBookmark;
            uploadHelp.UpLoadFile(bookmarTransferInfo.UrlFloder, bookmarTransferInfo.BookmarkJsonFilePath, true);

            SELMELIO.DataAnalytics.Bootstrap.TrackerManager.Tracker.OnEvent(new EventActivity()
            {
                ActionId = "jx200035",
                Passive = TextbookID,
                FromPos = mClassPath + ".SysBookmarkData"
            });
        }

        private void FinishSyncBookmark(TransferFileModel transFile)
        {
            LogHelper.Instance.Info("书签同步完成！");
            SELMELIO.DataAnalytics.Bootstrap.TrackerManager.Tracker.OnEvent(new EventActivity()
            {
                ActionId = "jx200036",
                Passive = TextbookID,
                FromPos = mClassPath + ".FinishSyncBookmark"
            });
        }
        #endregion
        #endregion

        #region 右键资源库回调
        /// <summary>
        /// 教材创建资源事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Textbook_OnCreateRes(object sender, EventArgs e)
		{
			try
			{
				// The whole action is passed to OnAction, and any other open create-resource
				// window is closed first.
				this.OnAction(() =>
				{
					//先关闭其他创建资源的窗口
					this.mBookResHelper.CloseResWindow(true);

					CreateNewResParamter param = new CreateNewResParamter();
					param.BookID = this.TextbookID;
					param.BookName = this.TextbookName;

					Tuple<string, string, string> chapterInfo = null;
					Tuple<string, string, string> chapterInfoRight = null;

					//获取当前页面的页码和树定位节点
					int pageNum = this.mTextbookHelper.GetCurPageNum();
					// Page data is looked up only for a positive page number; otherwise neither
					// the left nor the right page is queried and the toast below is shown.
					if (pageNum > 0)
					{
						//设置基本参数
						param.PageNum = pageNum;
						param.OriTreePos = GetOriTreePos(pageNum);

						chapterInfo = mTextBookReaderVM.GetChapterInfo(param.BookID, pageNum);

						//获取双视图右侧页码
						int rightPageNum = mTextbookHelper.GetDoubleRightPageNum();
						// A positive right page number comes from the double-page view, and its
						// data is stored in the RightPage fields.
						if (rightPageNum > 0)
						{
							param.RightPageNum = rightPageNum;
							param.RightPageOriTreePos = GetOriTreePos(rightPageNum);

							chapterInfoRight = mTextBookReaderVM.GetChapterInfo(param.BookID, rightPageNum);
						}
					}

					//未获取到页码信息的
					//都获取不到，就直接提示出错
					if (chapterInfo == null && chapterInfoRight == null)
					{
						this.ShowToastInfo(new ToastInfo() { Content = "抱歉，本页不能创建资源!", IconType = ToastMessageIconType.Error });
						return;
					}

					//主视图的数据为空的时，使用次级视图的数据
					if (chapterInfo == null)
					{
						chapterInfo = chapterInfoRight;

						param.PageNum = param.RightPageNum;
						param.OriTreePos = param.RightPageOriTreePos;
					}

					//设置章节ID等
					param.ChapterID = chapterInfo?.Item1;
					param.ChapterName = chapterInfo?.Item2;
					param.Keywords = chapterInfo?.Item3;

					param.RightPageChapterID = chapterInfoRight?.Item1;
					param.RightPageChapterName = chapterInfoRight?.Item2;
					param.RightPageKeywords = chapterInfoRight?.Item3;

					SELMELIO.DataAnalytics.Bootstrap.TrackerManager.Tracker.OnEvent(new SELMELIO.DataAnalytics.Activity.EventActivity()
					{
						ActionId = "jx200045",
                        Passive = TextbookID,
						FromPos = mClassPath + ".Textbook_OnCreateRes",
						Params = string.Format("章节ID:" + chapterInfo?.Item1 + ",关键字:" + chapterInfo?.Item3)
					});

					// The dialog reports a created resource through
					// CreatNewRes_CreatedUserResourceEvent, and it receives the statistics upload
					// callback only when DataStatistic is set.
					CreateNewRes win_CreateNewRes = new CreateNewRes(param);
					win_CreateNewRes.IsOnline = IsOnline;
					win_CreateNewRes.Owner = this;
					win_CreateNewRes.CreateGroupDataCallBack = CreateGroupDataCallBack;
					win_CreateNewRes.CreatedUserResourceEvent += new CreateNewRes.CreatedUserResourceHandle(CreatNewRes_CreatedUserResourceEvent);
					if (DataStatistic != null)
					{
						win_CreateNewRes.UploadDataCallback = DataStatistic.UploadCreateResData;
					}
					// ShowDialog blocks until the dialog closes; mouse capture is then corrected
					// through a queued dispatcher call.
					win_CreateNewRes.ShowDialog();

					this.Dispatcher.BeginInvoke(new Action(() =>
					{
						VisualHelper.CorrectMouseCapture(this);
					}));
				});
			}
			catch (Exception ex)
			{
				SELMELIO.Logs.LogHelper.Instance.Error(ex.ToString());
				CustomMessageBox.Info("新建资源画面启动失败！", "确定", "", this);
			}
		}
        #endregion
    }
}
