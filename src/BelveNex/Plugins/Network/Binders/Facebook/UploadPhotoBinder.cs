using BelveNex.Plugins.Network.Actions;

namespace BelveNex.Plugins.Network.Binders.Facebook
{
    /// <summary>
    /// Settings of Upload photo: the files (a path or folder and the filter options), the comment,
    /// where they go, and the dataset of the new ids.
    /// </summary>
    public class UploadPhotoBinder : FacebookControlBinder
    {
        public UploadPhotoBinder()
        {
            IfOlderThan = new DateTimeBinder();
            IfNewerThan = new DateTimeBinder();
            AttributesBinder = new AttributesBinder();
        }

        public string PhotoFilePath { get; set; }
        public bool IncludeSubFolders { get; set; }

        /// <summary>Wildcard masks of files to leave out, separated by ';'.</summary>
        public string ExcludeMask { get; set; }

        /// <summary>Files whose names match this expression are left out.</summary>
        public string ExcludeRegularExpression { get; set; }

        public bool HasIfOlderThan { get; set; }
        public DateTimeBinder IfOlderThan { get; set; }
        public bool HasIfNewerThan { get; set; }
        public DateTimeBinder IfNewerThan { get; set; }
        public AttributesBinder AttributesBinder { get; set; }

        public string Comment { get; set; }
        public PhotoTypes PhotoType { get; set; }
        public string AlbumID { get; set; }
        public string AlbumTitle { get; set; }
        public string PhotoDataset { get; set; }
    }
}
