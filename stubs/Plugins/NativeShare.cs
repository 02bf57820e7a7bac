// Stand-in for the NativeShare plugin (the system share sheet): prints what would be shared.
using UnityEngine;

public static class NativeShare
{
    public static void ShareImageAndText(string title, string text, Texture2D image, string url)
    {
        string picture = image != null ? $"a {image.width}x{image.height} image" : "no image";
        Print(title, text, picture, url);
    }

    public static void ShareImageAndText(string title, string text, string imagePath, string url)
    {
        Print(title, text, string.IsNullOrEmpty(imagePath) ? "no image" : "image " + imagePath, url);
    }

    private static void Print(string title, string text, string picture, string url)
    {
        string link = string.IsNullOrEmpty(url) ? "" : $", link {url}";
        Debug.Log($"[Share] {title}: \"{text}\" with {picture}{link}");
    }
}
