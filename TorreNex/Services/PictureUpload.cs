/*
 * Opens a captured picture from PCLStorage local storage and wraps the read stream in
 * StreamContent, ready to send as an HTTP request body.
 */
using PCLStorage;
using TorreNex.Models;
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;

namespace TorreNex.Services
{
    public static class PictureUpload
    {
        public static async System.Threading.Tasks.Task<System.Net.Http.StreamContent> GetPictureData(PictureCaptures picture)
        {
            var folder = PCLStorage.FileSystem.Current.LocalStorage;
            // picturepath is looked up relative to the local storage root folder.
            var filePath = picture.picturepath;
            var storageFile = await folder.GetFileAsync(filePath);

            var picData = await storageFile.OpenAsync(PCLStorage.FileAccess.Read);

            return new StreamContent(picData);
        }
    }
}
