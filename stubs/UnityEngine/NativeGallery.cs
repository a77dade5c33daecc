/*
 * Stand-in for NativeGallery, the phone's photo picker (a device); see README. A pick hands its
 * callback the path of the image file that the player has set as picked, or null when none is, as
 * when the user cancels.
 */
using System.IO;
using UnityEngine;

public static class NativeGallery
{
    public delegate void MediaPickCallback(string path);

    internal static string pickedPath;

    public static void GetImageFromGallery(MediaPickCallback callback, string title = "", string mime = "image/*")
    {
        callback(pickedPath);
    }

    /// <summary>Loads the image file into a texture, or gives null when it cannot.</summary>
    public static Texture2D LoadImageAtPath(string imagePath, int maxSize = -1)
    {
        var texture = new Texture2D(2, 2);
        return File.Exists(imagePath) && texture.LoadImage(File.ReadAllBytes(imagePath)) ? texture : null;
    }
}
