/*
 * Adds a settable integer error code and error message text to the partial ActiveObject class.
 */
using SELMELIO.Controls;
using SELMELIO.HttpProxy;
using SELMELIO.Logs;
using SELMELIO.Windows;
using lanvoto.books.ViewModel;
using lanvoto.utility;
using lanvoto.models;
using System.Windows;
using SELMELIO.Controls.Enums;
using SELMELIO.Models;
using SELMELIO.Enums;

namespace lanvoto.books.Common
{
    public partial class ActiveObject
    {
        public int errno { get; set; }

        public string errmsg { get; set; }
    }
}
