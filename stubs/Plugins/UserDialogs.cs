// Stand-in for Acr.UserDialogs: dialogs go through Xamarin.Forms page alerts; Loading keeps a title the screen shows.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
    public enum MaskType
    {
        Black,
        Clear,
        Gradient,
        None
    }

    public class ConfirmConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "Ok";
        public string CancelText { get; set; } = "Cancel";
    }

    public class UserDialogs
    {
        public static UserDialogs Instance { get; } = new UserDialogs();

        /// <summary>
        /// The title of the loading dialog shown, null when none is shown.
        /// </summary>
        public static volatile string LoadingTitle;

        /// <summary>
        /// This returns nothing here, while the real Alert returns an IDisposable that can close
        /// the dialog.
        /// </summary>
        public void Alert(string message, string title = null, string okText = null)
        {
            Device.BeginInvokeOnMainThread(() => Application.Current.MainPage.DisplayAlert(title, message, okText ?? "Ok"));
        }

        public Task AlertAsync(string message, string title = null, string okText = null)
        {
            return Device.InvokeOnMainThreadAsync(() => Application.Current.MainPage.DisplayAlert(title, message, okText ?? "Ok"));
        }

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null)
        {
            return Device.InvokeOnMainThreadAsync(() => Application.Current.MainPage.DisplayAlert(title, message, okText ?? "Ok", cancelText ?? "Cancel"));
        }

        public Task<bool> ConfirmAsync(ConfirmConfig config)
        {
            return ConfirmAsync(config.Message, config.Title, config.OkText, config.CancelText);
        }

        /// <summary>
        /// The onCancel, cancelText and maskType arguments are ignored, so no cancel button is
        /// offered, unlike the real library's progress dialog.
        /// </summary>
        public IDisposable Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
        {
            if (show)
                ShowLoading(title, maskType);
            return new LoadingDialog();
        }

        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
            LoadingTitle = title ?? string.Empty;
        }

        public void HideLoading()
        {
            LoadingTitle = null;
        }

        class LoadingDialog : IDisposable
        {
            public void Dispose()
            {
                Instance.HideLoading();
            }
        }
    }
}
