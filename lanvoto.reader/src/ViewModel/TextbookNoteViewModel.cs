/*
 * Loads a user's notes for a textbook and deletes the selected note both on the server and
 * locally. InitNote fetches the notes and splits them into three PageNum bands, each sorted. It
 * joins the bands in a fixed order, optionally filters them to a page range, and assigns the
 * result as a new LstNotes collection. DelNote sends a remote delete request and logs any failure,
 * then removes the local record and the list entry either way.
 */
using SELMELIO.Data;
using SELMELIO.Logs;
using SELMELIO.Models;
using lanvoto.models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace lanvoto.reader.ViewModel
{
    public class TextbookNoteViewModel : BaseModel
    {
        private UserResourceModel mSelectNote;
        public UserResourceModel SelectNote
        {
            get { return mSelectNote; }
            set { mSelectNote = value; OnPropertyChanged(() => SelectNote); }
        }

        private ObservableCollection<UserResourceModel> mlstNotes;
        public ObservableCollection<UserResourceModel> LstNotes
        {
            get { return mlstNotes; }
            // This setter raises no property-change notification, unlike SelectNote.
            set { mlstNotes = value; }
        }

        /// <summary>
        /// 初始化笔记列表
        /// </summary>
        /// <param name="strTbID">教材id</param>
        /// <param name="userid">用户id</param>
        /// <param name="pageRange">书页的范围</param>
        public void InitNote(string strTbID, string userid,int[] pageRange = null)
        {
            UserResourceModelList lstNotes = new UserResourceDataAccess().GetAllNotesByTbIdAndUserID(strTbID, userid,"1");

            if (lstNotes != null)
            {
                //获取目录数据
                List<UserResourceModel> mutualNotes = lstNotes.Where(a => a.PageNum > 1000 && a.PageNum < 2000)
                    .OrderBy(a => a.PageNum).ToList();

                //获取注释数据
                List<UserResourceModel> annotationNotes = lstNotes.Where(a => a.PageNum > 0 && a.PageNum < 1000)
                    .OrderBy(a => a.PageNum).ToList();

                //获取手写数据
                List<UserResourceModel> handWritingNotes = lstNotes.Where(a => a.PageNum > 3000 && a.PageNum < 4000)
                    .OrderBy(a => a.PageNum).ToList();
                                
                List<UserResourceModel> lstAllNotes = new List<UserResourceModel>();
                lstAllNotes.AddRange(mutualNotes);
                lstAllNotes.AddRange(annotationNotes);
                lstAllNotes.AddRange(handWritingNotes);
                // The bounds are inclusive and are applied after banding, so band order is kept.
                // Example: [1, 999] keeps only the second band. An array with fewer than two
                // elements is ignored.
                if (pageRange != null && pageRange.Length >= 2)
                {
                    lstAllNotes = lstAllNotes.Where(item => item.PageNum >= pageRange[0] && item.PageNum <= pageRange[1]).ToList();
                }
                    

                this.LstNotes = new ObservableCollection<UserResourceModel>(lstAllNotes);
            }
            else
            {
                this.LstNotes = new ObservableCollection<UserResourceModel>();
            }
        }

        /// <summary>
        /// 删除笔记
        /// </summary>
        public void DelNote()
        {
            try
            {
                // A failed remote call is caught and logged, so the local delete below still runs.
                // SelectNote must be non-null.
                SELMELIO.SelvaRa.Common.WebRequestHelper.HttpGetRequest(String.Format(lanvoto.utility.WebApiConstants.DELETE_RESOURCE_URL + "?id={0}", SelectNote.ID), 30000, 0, false);
            }
            catch (Exception e)
            {
                LogHelper.Instance.Error("删除云端笔记失败！" + e.ToString());
            }
            
            new UserResourceDataAccess().TrueDelUserResources(SelectNote.ID);
            // Guards the case where SelectNote is not in the current list, for example after
            // InitNote filtered it out by page range.
            if (LstNotes.Contains(SelectNote))
            {
                LstNotes.Remove(SelectNote);
            }
        }
    }

}
