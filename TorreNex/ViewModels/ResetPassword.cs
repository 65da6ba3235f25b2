/*
 * Backs the reset-password page with three commands. RestPassword sends the bound Email through
 * GetClient.PasswordReset behind a loading mask, shows the reply's message, and pops the page only
 * when the reply reports success. PopResetPassword simply pops the page. TapTermsAndConditions
 * fetches the policy text and pushes it onto a PrivacyPolicy page. Each command navigates through
 * the Navigation field, so the page must set it before any command runs.
 */
using Acr.UserDialogs;
using Torrenex.Services;
using TorreNex.Services.Client;
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace TorreNex.ViewModels
{
    /// <summary>
    /// Reset password page view model. It asks the server to send a new password to the given
    /// email address.
    /// </summary>
    public class ResetPassword : INotifyPropertyChanged
    {
        public INavigation Navigation;

        public event PropertyChangedEventHandler PropertyChanged;

        private string _email;

        public ResetPassword() { }

        public string Email { get { return _email; } set { _email = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Email")); } }

        /// <summary>
        /// A new Command is built on every read of this property.
        /// </summary>
        public Command RestPassword
        {
            get
            {
                return new Command(async () =>
                {
                    UserDialogs.Instance.ShowLoading("Resetting Password...", MaskType.Black);
                    try
                    {
                        // The reply's success flag picks the branch. On success its message shows
                        // under "Alert" and the page pops; otherwise it shows under "Error" and
                        // the page stays for another try.
                        RestResult _result = await GetClient.PasswordReset(Email);
                        // The mask is hidden before any alert, here and in the catch, so no alert
                        // opens under the loading overlay.
                        UserDialogs.Instance.HideLoading();
                        if (_result.success)
                        {
                            await UserDialogs.Instance.AlertAsync(_result.message, "Alert");
                            await Navigation.PopAsync();
                            return;
                        }
                        await UserDialogs.Instance.AlertAsync(_result.message, "Error");
                    }
                    catch (Exception ex)
                    {
                        UserDialogs.Instance.HideLoading();
                        // Any exception, such as a failed request, reaches the user as its own
                        // message rather than the server's.
                        await UserDialogs.Instance.AlertAsync(ex.Message, "Error");
                    }
                });
            }
        }

        public Command PopResetPassword
        {
            get
            {
                return new Command(async () =>
                {
                    await Navigation.PopAsync();
                });
            }
        }

        public Command TapTermsAndConditions
        {
            get
            {
                return new Command(async () =>
                {
                    // The loading dialog is disposed when the using block ends, which closes it on
                    // both paths.
                    using (UserDialogs.Instance.Loading("Getting Policy...", null, null, true, MaskType.None))
                        try
                        {
                            var result = await GetClient.GetPolicy();
                            // Empty policy text is thrown into the catch, so the user gets the
                            // same connection alert as for a failed fetch instead of a blank page.
                            if (result.data.content == "")
                                throw new Exception();

                            await Navigation.PushAsync(new Views.PrivacyPolicy(result.data.content), false);
                        }
                        catch
                        {
                            UserDialogs.Instance.HideLoading();
                            UserDialogs.Instance.Alert("Please connect to the internet.", "Error");
                        }
                });
            }
        }
    }
}
