// Stand-in for Rg.Plugins.Popup's popup navigation: a stack of popups the screen shows on top.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        static readonly List<PopupPage> popupStack = new List<PopupPage>();

        public static IReadOnlyList<PopupPage> PopupStack
        {
            get
            {
                lock (popupStack)
                    return popupStack.ToArray();
            }
        }

        public static Task PushAsync(PopupPage page, bool animate = true)
        {
            // The animate flag is ignored here, whereas Rg.Plugins.Popup plays the page's
            // Animation when it is true.
            return Device.InvokeOnMainThreadAsync(() =>
            {
                page.Parent = Application.Current.MainPage;
                lock (popupStack)
                    popupStack.Add(page);
                page.SendAppearing();
            });
        }

        public static Task PopAsync(bool animate = true)
        {
            return Device.InvokeOnMainThreadAsync(() =>
            {
                PopupPage page;
                lock (popupStack)
                {
                    if (popupStack.Count == 0)
                        throw new IndexOutOfRangeException("No Page in PopupStack");
                    page = popupStack[popupStack.Count - 1];
                    popupStack.RemoveAt(popupStack.Count - 1);
                }
                page.SendDisappearing();
                page.Parent = null;
            });
        }
    }
}
