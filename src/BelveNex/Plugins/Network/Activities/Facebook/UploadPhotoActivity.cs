using BelveNex.Plugins.Network.Binders.Facebook;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Activities.Facebook
{
    /// <summary>
    /// Uploads photos to the profile, to an album or to a new album.
    /// </summary>
    public class UploadPhotoActivity : Activity<UploadPhotoBinder>
    {
    }
}
