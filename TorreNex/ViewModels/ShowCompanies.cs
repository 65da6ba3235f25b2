/*
 * Builds, for one project type, a list pairing each company with the number of its projects of
 * that type that are active today. All the work happens in the constructor: it loads the
 * companies, takes the first user of each, counts that type's projects whose companyid matches the
 * user's, and appends one CampaignCountWrapper per company to InfoWrapper. The type string chooses
 * which project table is read. Companies and InfoWrapper create empty lists on first read, so they
 * are never null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Acr.UserDialogs;
using TorreNex.Models;
using TorreNex.Services;
using TorreNex.Views;
using TorreNex.Views.PopUpPage;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace TorreNex.ViewModels
{
    public class ShowCompanies : INotifyPropertyChanged
    {
        public INavigation Navigation;
        private List<Company> _companies;
        private List<object> _projects;
        private int _count;
        private object _source;
        private string _selectedItem;
        private List<CampaignCountWrapper> _infoWrapper;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// selectedType is matched exactly against "Campaigns", "Recon", "New Products" or
        /// "Assets". Any other value matches no case, so every company is added with a count of 0.
        /// </summary>
        public ShowCompanies(string selectedType)
        {
            try
            {
                Companies = DBMethods.GetCompany();
                SelectedItem = selectedType;
                // Same active-today window as the home counts: a project must end on or after
                // today's midnight and start no later than 23:59:59 today.
                DateTime endDate = DateTime.Now.Date;
                DateTime startDate = DateTime.Now.Date.AddHours(23).AddMinutes(59).AddSeconds(59);
                foreach (var item in Companies)
                {
                    // The filters below match on the companyid of the company's first user. If the
                    // company has no user, none of its projects match and its count is 0.
                    var user = DBMethods.GetCompanyUsers(item.id).FirstOrDefault();
                    // Every pass reloads the whole project table and filters it in memory, so one
                    // full table read happens per company.
                    switch (SelectedItem)
                    {
                        case "Campaigns":
                            Count = DBMethods.SelectAll<CampaignProject>().FindAll(e => e.enddate >= endDate && e.startdate <= startDate && user?.companyid == e.companyid).Count;
                            break;
                        case "Recon":
                            Count = DBMethods.SelectAll<ElementReconProject>().FindAll(e => e.enddate >= endDate && e.startdate <= startDate && user?.companyid == e.companyid).Count;
                            break;
                        case "New Products":
                            Count = DBMethods.SelectAll<NPDProject>().FindAll(e => e.enddate >= endDate && e.startdate <= startDate && user?.companyid == e.companyid).Count;
                            break;
                        case "Assets":
                            Count = DBMethods.SelectAll<AssetProject>().FindAll(e => e.enddate >= endDate && e.startdate <= startDate && user?.companyid == e.companyid).Count;
                            break;
                    }
                    // Count serves as a per-company scratch value; resetting it to 0 keeps one
                    // company's total from carrying into the next pass, and each change raises a
                    // Count notification.
                    InfoWrapper.Add(new CampaignCountWrapper() { Company = item, ProjectCount = Count });
                    Count = 0;
                }
            }
            catch (Exception)
            {
                // An exception stops the loop where it occurred. Any wrappers already added stay
                // in InfoWrapper, and the remaining companies are not processed.
                UserDialogs.Instance.Alert("Associated companies could not be found", "Alert");
            }

        }
        public List<Company> Companies
        {
            get
            {
                // A null or unset list is replaced here by an empty one, so the constructor's loop
                // over Companies runs zero times instead of throwing.
                if (_companies == null)
                {
                    _companies = new List<Company>();
                }
                return this._companies;
            }
            set
            {
                _companies = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Companies"));
                }
            }
        }
        public int Count
        {
            get { return _count; }
            set
            {
                _count = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Count"));
                }
            }
        }

        public string SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("SelectedItem"));
                }
            }
        }

        /// <summary>
        /// Items are added to the returned list in place, which raises no PropertyChanged; only
        /// assigning a new list notifies. The list is filled before the constructor returns.
        /// </summary>
        public List<CampaignCountWrapper> InfoWrapper
        {
            get
            {
                if (this._infoWrapper == null)
                {
                    _infoWrapper = new List<CampaignCountWrapper>();
                }
                return this._infoWrapper;
            }
            set
            {
                _infoWrapper = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("InfoWrapper"));
                }
            }
        }
    }
}
