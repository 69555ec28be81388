// Stand-in for the NativeGallery plugin: this desktop player has no gallery, so every pick calls back with
// null (as the plugin does off Android/iOS) and permission is reported as granted.
public static class NativeGallery
{
    public enum Permission { Denied = 0, Granted = 1, ShouldAsk = 2 }

    public delegate void MediaPickCallback(string path);

    public static Permission GetImageFromGallery(MediaPickCallback callback, string title = "", string mime = "image/*", int maxSize = -1)
    {
        callback?.Invoke(null);
        return Permission.Granted;
    }

    public static Permission GetVideoFromGallery(MediaPickCallback callback, string title = "", string mime = "video/*")
    {
        callback?.Invoke(null);
        return Permission.Granted;
    }
}
