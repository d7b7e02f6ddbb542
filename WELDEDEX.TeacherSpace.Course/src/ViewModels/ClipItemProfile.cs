/*
 * Pairs a set of file extension names with a resource path and the window type used to show
 * matching items. The defaults point to an image resource and ImageShow.
 */
using System;
using WELDEDEX.TeacherSpace.Course.Views;

namespace WELDEDEX.TeacherSpace.Course.ViewModels
{
    public class ClipItemProfile
    {
        public String[] ExtensionNames { get; set; } = new string[] { };

        public String ResourcePath { get; set; } = "../Resources/iTunesArtwork.png";

        public Type ModalViewType { get; set; } = typeof(ImageShow);

        public String Extension1 { get; set; } = "这里是默认值";

        public ClipItemProfile()
        {

        }

        public ClipItemProfile(string[] keys, string path, Type t)
        {
            // The arguments are assigned as given, so a null keys array replaces the empty default
            // array.
            this.ExtensionNames = keys;
            this.ResourcePath = path;
            this.ModalViewType = t;
        }


    }
}
