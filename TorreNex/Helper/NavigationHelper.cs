/*
 * Collapses several navigation levels after a confirmation popup. PopContext carries a PopResult
 * of either Continue or Menu.
 */
using System;
using Acr.UserDialogs;
using Newtonsoft.Json;
using TorreNex.Models;
using TorreNex.Services.RestResponse;
using Xamarin.Forms;

namespace TorreNex.Helper
{
    public static class NavigationHelper
    {
        public enum PopResult
        {
            Continue,
            Menu
        }

        public class PopContext
        {
            public PopResult PopResult { get; set; }
        }

        public static async void PopFromPopupConfirm(INavigation navigation, int backCount)
        {
            try
            {
                // Removes backCount-1 pages just below the top page, then pops the top without
                // animation. For example, backCount 3 on [A,B,C,D] removes C, then B, leaving
                // [A,D], and the pop leaves [A].
                for (int levels = 1; levels < backCount; levels++)
                {
                    navigation.RemovePage(navigation.NavigationStack[navigation.NavigationStack.Count - 2]);
                }
                await navigation.PopAsync(false);
            }
            catch (Exception) { }
        }
    }
}
