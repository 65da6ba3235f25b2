/*
 * Sends the typed registration code through GetClient.AddUserCompany behind a loading mask, then
 * shows the server's message. On success it goes back one page. Navigation is a public field that
 * the page must set before any command runs, because every command pushes or pops through it. The
 * privacy command loads the policy and opens it in a new page. Any failure there is reported as a
 * missing internet connection.
 */
using Acr.UserDialogs;
using TorreNex.Services.Client;
using TorreNex.Services.RestResponse;
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace TorreNex.ViewModels
{
    /// <summary>
    /// Add company page view model. It sends a company registration code to link the logged in
    /// user to that company.
    /// </summary>
    public class AddCompany : INotifyPropertyChanged
    {
        public INavigation Navigation;

        public event PropertyChangedEventHandler PropertyChanged;

        private string _registrationCode;

        public AddCompany() { }

        /// <summary>
        /// Raising PropertyChanged keeps a two-way bound entry and this value in step.
        /// </summary>
        public string RegistrationCode { get { return _registrationCode; } set { _registrationCode = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("RegistrationCode")); } }

        public Command AddNewCompany
        {
            get
            {
                return new Command(async () =>
                {
                    UserDialogs.Instance.ShowLoading("Adding Company...", MaskType.Black);
                    try
                    {
                        AddCompanyResponse _response = await GetClient.AddUserCompany(RegistrationCode);
                        // The mask is hidden before either alert; the catch hides it again for
                        // exceptions thrown before this line.
                        UserDialogs.Instance.HideLoading();
                        if (_response.success)
                        {
                            // On success the message is shown first, and the page pops only after
                            // the user closes the alert.
                            await UserDialogs.Instance.AlertAsync(_response.message, "Alert");
                            await Navigation.PopAsync();
                            return;
                        }
                        // On failure the page stays open, so the user can correct the code and try
                        // again.
                        await UserDialogs.Instance.AlertAsync(_response.message, "Error");
                    }
                    catch (Exception ex)
                    {
                        UserDialogs.Instance.HideLoading();
                        await UserDialogs.Instance.AlertAsync(ex.Message, "Error");
                    }
                });
            }
        }

        public Command PopPage
        {
            get
            {
                return new Command(async () =>
                {
                    // Goes back one page on the Navigation that the page handed to this model.
                    await Navigation.PopAsync();
                });
            }
        }

        public Command TapPrivacyPolicy
        {
            get
            {
                return new Command(async () =>
                {
                    // The mask stays up until the using block ends, which covers both the pushed
                    // page and the catch path.
                    using (UserDialogs.Instance.Loading("Getting Policy...", null, null, true, MaskType.None))
                        try
                        {
                            var result = await GetClient.GetPolicy();
                            // An empty policy is turned into an exception so that it shares the
                            // catch below; a reply with no data ends there too.
                            if (result.data.content == "")
                                throw new Exception();

                            // The policy page is pushed without animation while the mask is still
                            // open; leaving the using block closes the mask.
                            await Navigation.PushAsync(new Views.PrivacyPolicy(result.data.content), false);
                        }
                        catch
                        {
                            // Whatever the cause, the same internet message is shown once the mask
                            // is hidden.
                            UserDialogs.Instance.HideLoading();
                            UserDialogs.Instance.Alert("Please connect to the internet.", "Error");
                        }
                });
            }
        }
    }
}
