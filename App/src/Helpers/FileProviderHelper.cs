/*
 * Builds content URIs for image files in an "images" folder under the app's cache directory, using
 * the FileProvider authority formed from the package name. CreateTempImageFile makes a fresh empty
 * file, optionally fills it with a PNG of a bitmap, and returns its URI. GetUriForTempImageFile
 * only rebuilds the URI for a file of the same name, so callers pair the two methods by filename.
 */
using System;
using System.IO;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.Support.V4.Content;
using Java.IO;
using File = Java.IO.File;

namespace App.Helpers
{
    public static class FileProviderHelper
    {
        public static Android.Net.Uri CreateTempImageFile(
            Context context,
            string filename,
            Bitmap bitmap = null)
        {
            File imagesDirectory = new File(
                parent: context.CacheDir,
                child: "images");

            File imageFile = new File(
                parent: imagesDirectory,
                child: filename);

            // Does nothing if the folder already exists.
            Directory.CreateDirectory(imagesDirectory.AbsolutePath);

            // Removes any earlier file so each call starts with an empty file.
            if (imageFile.Exists())
            {
                imageFile.Delete();
            }

            imageFile.CreateNewFile();

            if (bitmap != null)
            {
                using (FileStream fileStream = new FileStream(imageFile.AbsolutePath, FileMode.Create))
                {
                    // PNG is lossless, so the quality value 100 is ignored.
                    bitmap.Compress(Bitmap.CompressFormat.Png, 100, fileStream);
                }
            }

            // Must match the provider authority declared for the app. For example, package
            // "com.example.app" gives "com.example.app.fileprovider".
            string authority = System.String.Format(
                format: "{0}.fileprovider",
                arg0: context.ApplicationContext.PackageName);

            return FileProvider.GetUriForFile(
                context: context,
                authority: authority,
                file: imageFile);
        }

        public static Android.Net.Uri GetUriForTempImageFile(
            Context context,
            string filename)
        {
            string authority = System.String.Format(
               format: "{0}.fileprovider",
               arg0: context.ApplicationContext.PackageName);

            // Neither creates nor checks the file; it only maps the path to a URI.
            return FileProvider.GetUriForFile(
                context: context,
                authority: authority,
                file: new File(
                    parent:new File(
                        parent:context.CacheDir,
                        child: "images"),
                    child: filename));
        }
    }
}
