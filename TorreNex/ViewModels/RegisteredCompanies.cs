/*
 * Lists the companies stored locally, each paired with a company user record, in an observable
 * collection bound to the page. The constructor builds this list once, and RefreshCompanies clears
 * it and rebuilds it in place while IsRefreshing is set. The other commands read the privacy
 * policy from a local file and push a page that shows it, push the add-company page, or pop back.
 * Navigation must be assigned before any of these commands run.
 */
using Acr.UserDialogs;
using TorreNex.Models;
using TorreNex.Services;
using TorreNex.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;

namespace TorreNex.ViewModels
{
    public class RegisteredCompanies : INotifyPropertyChanged
    {
        public INavigation Navigation;

        public event PropertyChangedEventHandler PropertyChanged;
        private bool _isRefreshing;
        private ObservableCollection<UserCompanyWrapper> _wrapper;

        public RegisteredCompanies()
        {
            try
            {
                List<Company> _allCompany = DBMethods.GetCompany();
                List<CompanyUser> _allCompanyUsers = DBMethods.GetCompanyUsers(0);
                foreach (Company _company in _allCompany)
                {
                    // Takes the first user whose companyid matches the company, or null if there
                    // is none.
                    var _companyUser = DBMethods.GetCompanyUsers(_company.id).Find(e => e.companyid == _company.id);
                    Wrapper.Add(new UserCompanyWrapper { Company = _company, CompanyUser = _companyUser });
                }
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Wrapper"));
            }
            catch (Exception ex)
            {
                // Any failure shows its message; wrappers added before the failure stay in the
                // list.
                UserDialogs.Instance.Alert(ex.Message, "Alert");
            }
        }

        /// <summary>
        /// Observable, so Clear and Add update the bound list without replacing the collection.
        /// </summary>
        public ObservableCollection<UserCompanyWrapper> Wrapper { get { return this._wrapper = this._wrapper ?? new ObservableCollection<UserCompanyWrapper>(); } set { this._wrapper = value; this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Wrapper")); } }
        public bool IsRefreshing { get { return _isRefreshing; } set { _isRefreshing = value; this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsRefreshing")); } }

        public Command TapPrivacyPolicy
        {
            get
            {
                return new Command(() =>
                {
                    string file = "";
                    // The file is read while the loading dialog shows; the dialog closes before
                    // the page is pushed, and the push is not awaited.
                    using (UserDialogs.Instance.Loading("Getting Policy...", null, null, true, MaskType.None))
                        file = FileIO.ReadPolicy("privacy-policy");

                    this.Navigation.PushAsync(new Views.PrivacyPolicy(file), false);
                });
            }
        }

        public Command RefreshCompanies
        {
            get
            {
                return new Command(async (sender) =>
                {
                    // Set back to false after the block whether loading succeeds or fails, because
                    // the catch handles every exception.
                    this.IsRefreshing = true;
                    using (UserDialogs.Instance.Loading("Getting companies...", null, null, true, MaskType.None))
                        try
                        {
                            List<Company> _comp = DBMethods.GetCompany();
                            // Cleared before the loop, so a failure partway through leaves only
                            // the companies added so far.
                            this.Wrapper.Clear();
                            foreach (Company _company in _comp)
                            {
                                // Takes the first record returned for the company id, without the
                                // companyid check the constructor applies; null if none is
                                // returned.
                                CompanyUser _companyUser = DBMethods.GetCompanyUsers(_company.id).FirstOrDefault();
                                this.Wrapper.Add(new UserCompanyWrapper { Company = _company, CompanyUser = _companyUser });
                            }
                            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Wrapper"));
                        }
                        catch (Exception)
                        {
                            UserDialogs.Instance.Alert("Associated companies could not be found", "Alert");
                        }
                    this.IsRefreshing = false;
                });
            }

        }

        public Command AddCompany
        {
            get
            {
                return new Command(() =>
                {
                    /* Add Company */
                    this.Navigation.PushAsync(new Views.AddCompany(), false);
                });
            }
        }

        public Command PopRegistration
        {
            get
            {
                return new Command(async () =>
                {
                    /* Pop back navigation */
                    await this.Navigation.PopAsync();
                });
            }
        }
    }
}
