/*
 * Defines a message record and a wrapper holding a list of them with state and error text.
 */
using System.Collections.Generic;
using SELMELIO.Models;

namespace SELMELIO.SelvaRa.Model
{
    public class MessageModel : BaseModel
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string Content { get; set; }
        public int Level { get; set; }
        public string Platform { get; set; }
    }

    public class MessageResult
    {
        /// <summary>
        /// May be null; nothing here initializes the list.
        /// </summary>
        public List<MessageModel> Result { get; set; }
        public string State { get; set; }
        public string Errmsg { get; set; }
    }
}
