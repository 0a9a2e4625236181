namespace BelveNex.Plugins.Network.Actions
{
    /// <summary>
    /// Where Upload photo puts the photos: on the profile, into an existing album, or into a new
    /// album.
    /// </summary>
    public enum PhotoTypes
    {
        UseExistingPhoto,
        UsePhotoAlbum,
        CreatePhotoAlbum
    }
}
