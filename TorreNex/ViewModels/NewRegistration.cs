/*
 * Backs a sign-up page. Bindings fill NewUser and ConfirmPassword. TapRegister first checks that
 * the two passwords match, then that every field is filled, then sends the user to the server and
 * shows the server's message, popping the page on success. TapTerms opens the terms document
 * through the device, and TapPrivacyPolicy fetches the policy text from the server and pushes a
 * page that shows it. Navigation must be assigned before the commands that push or pop run.
 */
using Acr.UserDialogs;
using TorreNex.Models;
using TorreNex.Services.Client;
using TorreNex.Services.RestResponse;
using TorreNex.Views;
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace TorreNex.ViewModels
{
    public class NewRegistration : INotifyPropertyChanged
    {
        public INavigation Navigation;

        public event PropertyChangedEventHandler PropertyChanged;

        private NewUser _newUser;
        private string _confirmPassword;

        public NewRegistration() { }

        public Command TapTerms
        {
            get
            {
                return new Command(async () =>
                {
                    // Disposing the loading dialog closes it when the block ends; the catch also
                    // hides it before showing the alert.
                    using (UserDialogs.Instance.Loading("Getting Terms...", null, null, true, MaskType.None))
                        try
                        {
                            Device.OpenUri(new Uri("http://www.vendor.example/uploads/TermsOfUse.pdf"));
                        }
                        catch
                        {
                            UserDialogs.Instance.HideLoading();
                            UserDialogs.Instance.Alert("Please connect to the internet.", "Error");
                        }
                });
            }
        }

        public Command TapPrivacyPolicy
        {
            get
            {
                return new Command(async () =>
                {
                    using (UserDialogs.Instance.Loading("Getting Policy...", null, null, true, MaskType.None))
                        try
                        {
                            var result = await GetClient.GetPolicy();
                            // Empty content is thrown so that it reaches the same catch as a
                            // failed request, and the user sees the connection alert.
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

        /// <summary>
        /// Created lazily, so bindings and PasswordCorrect always get an object.
        /// </summary>
        public NewUser NewUser
        {
            get
            {
                if (_newUser == null)
                    _newUser = new NewUser();
                return _newUser;
            }
            set
            {
                _newUser = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("NewUser"));
            }
        }

        public string ConfirmPassword { get { return _confirmPassword; } set { _confirmPassword = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ConfirmPassword")); } }

        /// <summary>
        /// Also true when both values are null, so empty passwords pass this check and are rejected
        /// by CheckEntries instead.
        /// </summary>
        public bool PasswordCorrect
        {
            get
            {
                return this.NewUser.password == this.ConfirmPassword;
            }
        }

        /// <summary>
        /// Reads _newUser directly and would fail if it were null; TapRegister calls
        /// PasswordCorrect first, whose NewUser getter creates the object.
        /// </summary>
        public bool CheckEntries
        {
            get
            {
                return
                    !string.IsNullOrEmpty(_newUser.name) &&
                    !string.IsNullOrEmpty(_newUser.surname) &&
                    !string.IsNullOrEmpty(_newUser.email) &&
                    !string.IsNullOrEmpty(_newUser.registrationverificationcode) &&
                    !string.IsNullOrEmpty(_newUser.password) &&
                    !string.IsNullOrEmpty(this.ConfirmPassword);
            }
        }

        public Command TapRegister
        {
            get
            {
                return new Command(async () =>
                {
                    UserDialogs.Instance.ShowLoading("Adding User Details...", MaskType.Black);
                    try
                    {
                        // The mismatch check comes first, so password "a" with an empty
                        // confirmation reports a mismatch rather than missing fields.
                        if (!this.PasswordCorrect)
                        {
                            UserDialogs.Instance.HideLoading();
                            throw new Exception("Password mismatch.");
                        }
                        if (!this.CheckEntries)
                        {
                            UserDialogs.Instance.HideLoading();
                            throw new Exception("Please make sure that all information is entered.");
                        }
                        RegistrationResponse _response = await GetClient.Register_User(NewUser);
                        if (_response.success)
                        {
                            // On success the message is shown, the page is popped and the dialog
                            // hidden, and the return skips the final HideLoading.
                            await UserDialogs.Instance.AlertAsync(_response.message, "Alert");

                            await Navigation.PopAsync();
                            UserDialogs.Instance.HideLoading();
                            return;
                        }
                        if (!_response.success)
                            await UserDialogs.Instance.AlertAsync(_response.message, "Error");
                    }
                    catch (Exception ex)
                    {
                        // Shows both the validation messages thrown above and any error from the
                        // request.
                        await UserDialogs.Instance.AlertAsync(ex.Message, "Error");
                    }
                    // Hides the dialog after a server rejection or an exception.
                    UserDialogs.Instance.HideLoading();
                });
            }
        }
    }
}
