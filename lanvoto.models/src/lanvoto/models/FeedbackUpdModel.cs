/*
 * Holds one feedback entry for Newtonsoft.Json serialization: its id, text, server-side image
 * paths, and the book, page and chapter it refers to. Local image paths sit alongside but are
 * marked JsonIgnore, so only ImgList carries image paths in the JSON.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace lanvoto.models
{
    public class FeedbackUpdModel
    {
        /// <summary>
        /// 反馈ID
        /// </summary>
        string id;
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// 反馈内容
        /// </summary>
        string content;
        public string Content
        {
            get { return content; }
            set { content = value; }
        }


        /// <summary>
        /// 反馈的图片(服务器端图片路径)
        /// </summary>
        List<string> imgList;
        /// <summary>
        /// Not initialised here, so it stays null until assigned.
        /// </summary>
        public List<string> ImgList
        {
            get { return imgList; }
            set { imgList = value; }
        }
        /// <summary>
        /// 反馈的图片(本地图片路径)
        /// </summary>
        List<string> localImgs;
        /// <summary>
        /// Skipped by the serializer in both directions, so this list never appears in or comes
        /// from the JSON.
        /// </summary>
        [JsonIgnore]
        public List<string> LocalImgs
        {
            get { return localImgs; }
            set { localImgs = value; }
        }

        /// <summary>
        /// 反馈页面的书本唯一标识
        /// </summary>
        string bookId;
        public string BookId
        {
            get { return bookId; }
            set { bookId = value; }
        }

        /// <summary>
        /// 反馈的PageNum
        /// </summary>
        int pageNum;
        /// <summary>
        /// An int, so an unset page serializes as 0 rather than null.
        /// </summary>
        public int PageNum
        {
            get { return pageNum; }
            set { pageNum = value; }
        }


        /// <summary>
        /// 反馈的chapterID
        /// </summary>
        string chapterId;
        public string ChapterId
        {
            get { return chapterId; }
            set { chapterId = value; }
        }
    }
}
