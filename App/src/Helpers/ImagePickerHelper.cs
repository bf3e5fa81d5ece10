/*
 * Starts an image pick from a fragment, by camera capture or by gallery selection. The result
 * returns to that fragment's OnActivityResult with REQUEST_CODE_CAMERA or REQUEST_CODE_GALLERY.
 * For CameraOrGallery on a device with a camera, a localized dialog lets the user choose. Camera
 * falls back to the gallery when no camera exists, and Gallery always opens the gallery. Camera
 * capture writes into a temp file "contribute.png" created through FileProviderHelper, and the
 * receiver rebuilds its URI from that same name.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Java.IO;
using Android.Net;
using Android.Graphics;
using System.Runtime.CompilerServices;
using Android.Support.V4.Content;
using Android.Provider;
using Android.Runtime;
using App.Core;
using Android.Support.V7.App;
using App.Fragments;

namespace App.Helpers
{
    public class ImagePickerHelper
    {
        #region Constants
        public enum SourceType
        {
            Camera,
            Gallery,
            CameraOrGallery,
        }

        /// <summary>
        /// Request codes the receiving fragment compares in OnActivityResult to tell camera results
        /// from gallery results.
        /// </summary>
        public const int REQUEST_CODE_CAMERA = 0;
        public const int REQUEST_CODE_GALLERY = 1;
        #endregion

        public static void OpenImagePicker(SourceType sourceType, Context context, BaseFragment fromFragment)
        {
            // Without a camera, CameraOrGallery falls through to the final branch and opens the
            // gallery directly.
            if (sourceType == SourceType.CameraOrGallery && IsCameraAvailable(context))
            {
                Android.Support.V7.App.AlertDialog.Builder alert = new Android.Support.V7.App.AlertDialog.Builder(context);
                alert.SetTitle(TogetherStrings.Localize("ImagePickerAlertTitle"));

                string[] dialogOptions = new string[]{
                    TogetherStrings.Localize("ImagePickerAlertCamera"),
                    TogetherStrings.Localize("ImagePickerAlertGallery")
                };

                alert.SetItems(dialogOptions, (sender, e) =>
                {
                    // e.Which is the index of the tapped item: 0 is the camera label and 1 is the
                    // gallery label.
                    string option = dialogOptions[e.Which];

                    if (option == dialogOptions[0])
                    {
                        OpenPicker(
                           useCamera: true,
                           context: context,
                           fromFragment: fromFragment);
                        return;
                    }

                    if (option == dialogOptions[1])
                    {
                        OpenPicker(
                            useCamera: false,
                            context: context,
                            fromFragment: fromFragment);
                    }
                });

                alert.Show();
            }
            else if (sourceType == SourceType.Camera && IsCameraAvailable(context))
            {
                OpenPicker(
                    useCamera: true,
                    context: context,
                    fromFragment: fromFragment);
            }
            else
            {
                OpenPicker(
                    useCamera: false,
                    context: context,
                    fromFragment: fromFragment);
            }
        }

        private static void OpenPicker(bool useCamera, Context context, BaseFragment fromFragment)
        {
            if (useCamera)
            {
                // ExtraOutput tells the camera app to write the full image to the given URI. The
                // file is recreated empty first.
                Intent cameraIntent = new Intent(MediaStore.ActionImageCapture);
                Android.Net.Uri imageFileUri = FileProviderHelper.CreateTempImageFile(
                    context: context,
                    filename: "contribute.png");

                cameraIntent.PutExtra(MediaStore.ExtraOutput, imageFileUri);

                fromFragment.StartActivityForResult(cameraIntent, REQUEST_CODE_CAMERA);
            }
            else
            {
                Intent galleryIntent = new Intent(Intent.ActionPick);
                // Accepts any image MIME type.
                galleryIntent.SetType("image/*");

                fromFragment.StartActivityForResult(galleryIntent, REQUEST_CODE_GALLERY);
            }
        }

        private static bool IsCameraAvailable(Context context)
        {
            // True for any camera, whether front, back or external.
            return context.PackageManager.HasSystemFeature(PackageManager.FeatureCameraAny);
        }
    }
}
