// Stand-in for VoxelBusters Native Plugins (NPBinding with its sharing, media library and UI services, ShareSheet):
// no device. Saved images and shown share sheets are kept in public lists (for tests to read) and logged; the
// completion callbacks run on the next frame, as after the native dialog closes.
using System.Collections.Generic;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public enum eShareResult { CLOSED }

    public delegate void SharingCompletion(eShareResult result);

    public delegate void SaveImageToGalleryCompletion(bool saveSuccessful);

    public class ShareSheet
    {
        public string Text { get; set; }
        public string URL { get; set; }
        public string ImagePath { get; private set; }
        public Texture2D Image { get; private set; }

        public void AttachImage(Texture2D texture) { Image = texture; ImagePath = null; }
        public void AttachImageAtPath(string imagePath) { ImagePath = imagePath; Image = null; }
    }

    public class Sharing
    {
        public readonly List<ShareSheet> Shown = new List<ShareSheet>();

        public void ShowView(ShareSheet shareSheet, SharingCompletion onCompletion)
        {
            Shown.Add(shareSheet);
            Debug.Log("Share sheet: \"" + shareSheet.Text + "\"" + (shareSheet.Image != null ? " with an image" : shareSheet.ImagePath != null ? " with " + shareSheet.ImagePath : ""));
            if (onCompletion != null) Engine.Later(() => onCompletion(eShareResult.CLOSED));
        }
    }

    public class MediaLibrary
    {
        public readonly List<Texture2D> Saved = new List<Texture2D>();

        public void SaveImageToGallery(Texture2D texture, SaveImageToGalleryCompletion onCompletion)
        {
            bool ok = texture != null;
            if (ok) Saved.Add(texture);
            Debug.Log("Media library: " + (ok ? "image saved to the gallery" : "no image to save"));
            if (onCompletion != null) Engine.Later(() => onCompletion(ok));
        }
    }

    public class UserInterface
    {
        public int PopoverPointRequests { get; private set; }
        public void SetPopoverPointAtLastTouchPosition() => PopoverPointRequests++;
    }

    public static class NPBinding
    {
        public static Sharing Sharing { get; private set; } = new Sharing();
        public static MediaLibrary MediaLibrary { get; private set; } = new MediaLibrary();
        public static UserInterface UI { get; private set; } = new UserInterface();

        static NPBinding() { Engine.Resetting += () => { Sharing = new Sharing(); MediaLibrary = new MediaLibrary(); UI = new UserInterface(); }; }
    }
}
