/*
 * Implements IHelper on Android with text files in the app's personal folder, runtime permission
 * prompts, GPS checks and JPEG resizing. Each file method rebuilds the folder path itself.
 * ReadFile and WriteFile append .txt, while FilePath and FileExists use the name as given, so
 * FileExists must be passed the .txt name to find a file that WriteFile created.
 * RequestPermissions chains GetPermission over location, storage and camera. CheckForGPS and
 * IsLocationEnabled both query the location service's gps provider, but only CheckForGPS opens the
 * settings screen.
 */
using Android.Graphics.Drawables;
using TorreNex.Helper;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions;
using Android.Content;
using Android.Locations;
using Xamarin.Forms;
using Plugin.Permissions.Abstractions;
using Android.Graphics;

namespace TorreNex.Droid.Interface
{
    public class HelperInterface : IHelper
    {
        public string FilePath(string filename)
        {
            string folderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            folderPath = Path.Combine(folderPath, filename);
            return folderPath;
        }

        public bool FileExists(string filename)
        {
            string folderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            return File.Exists(Path.Combine(folderPath, filename));
        }
		public string ReadFile(string filename)
		{
			string folderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

			// ReadFile("notes") reads notes.txt in the personal folder, and a missing file makes
			// File.ReadAllText throw.
			string filePath = Path.Combine(folderPath, (filename + ".txt"));
            return File.ReadAllText(filePath);
		}

		public void WriteFile(string filename, string contents)
		{
			string folderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

			string filePath = Path.Combine(folderPath, (filename + ".txt"));
			// Creates the file, or replaces its whole contents if it already exists.
			File.WriteAllText(filePath, contents);
		}

		// LOCATION, STORAGE & CAMERA PERMISSIONS 
		public async Task<bool> RequestPermissions()
        {
            var permissionCheck = await GetPermission(Plugin.Permissions.Abstractions.Permission.Location);

            // Each later prompt runs only if the earlier permission was granted, so a refused
            // location permission skips storage and camera and returns false.
            if (permissionCheck)
                permissionCheck = await GetPermission(Permission.Storage);

            if (permissionCheck)
                permissionCheck = await GetPermission(Permission.Camera);

            return permissionCheck;
        }

        public async Task<bool> GetPermission(Plugin.Permissions.Abstractions.Permission permission)
        {
            var returnResult = false;
            try
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);

                // Only a permission that is not yet granted triggers the system prompt; an already
                // granted one returns true without asking.
                if (status != PermissionStatus.Granted)
                {
                    await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(permission);
                    var result = await CrossPermissions.Current.RequestPermissionsAsync(new[] { permission });

                    // If the result map lacks this permission, the status from the first check
                    // stands.
                    if (result.ContainsKey(permission))
                        status = result[permission];
                }

                // Every status other than Granted leaves returnResult false.
                if (status == PermissionStatus.Granted)
                {
                    returnResult = true;
                }
                else if (status != PermissionStatus.Denied)
                {
                    returnResult = false;
                }

                return returnResult;
            }
            catch (Exception)
            {
                // An exception from the permission plugin counts as not granted.
                return returnResult;
            }
        }

        public async Task<bool> CheckForGPS()
        {
            bool locationServicesEnabled = await Task.Run<bool>(() =>
                {
                    LocationManager lManager = (LocationManager)Forms.Context.GetSystemService("location");

                    // When gps is off, the location settings screen is started with request code
                    // 1. The provider is read again straight after starting it, so the result
                    // reflects that moment, not the user's later choice.
                    if (!lManager.IsProviderEnabled("gps"))
                        {
                            Android.App.Activity activity = (Android.App.Activity)Forms.Context;
                            Intent intent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
                            activity.StartActivityForResult(intent, 1);
                        }

                    return lManager.IsProviderEnabled("gps");
                });

            return locationServicesEnabled;
        }

        public bool IsLocationEnabled()
        {
            LocationManager lManager = (LocationManager)Forms.Context.GetSystemService("location");

            if (!lManager.IsProviderEnabled("gps"))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public byte[] ResizeImage(byte[] imageData, float width, float height)
        {
            // Load the bitmap 
            Bitmap originalImage = BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length);
            Bitmap resizedImage = null;

            // Landscape images become width by height. Portrait and square images get the two
            // values swapped: with width 800 and height 600, a 3000x4000 photo becomes 600x800.
            // The original aspect ratio is not otherwise kept.
            if (originalImage.Width > originalImage.Height)
            {
                resizedImage = Bitmap.CreateScaledBitmap(originalImage, (int)width, (int)height, false);
            }
            else
            {
                resizedImage = Bitmap.CreateScaledBitmap(originalImage, (int)height, (int)width, false);
            }
            
            using (MemoryStream ms = new MemoryStream())
            {
                // Encodes at JPEG quality 75 into the stream. The bytes are already in the stream,
                // so both bitmaps can be recycled before the array is returned.
                resizedImage.Compress(Bitmap.CompressFormat.Jpeg, 75, ms);
                originalImage.Recycle();
                resizedImage.Recycle();
                return ms.ToArray();
            }
        }
    }
}
