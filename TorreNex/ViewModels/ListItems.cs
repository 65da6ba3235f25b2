using System;
using System.Collections.Generic;
using System.ComponentModel;
using TorreNex.Models;
using TorreNex.Services;
using Xamarin.Forms;

namespace TorreNex.ViewModels
{
    /// <summary>
    /// View model of the project list for one company and one kind of project.
    /// </summary>
    public class ListItems : INotifyPropertyChanged
    {
        /// <summary>
        /// Static, so the list cells can read it when they are built; the page sets it.
        /// </summary>
        public static INavigation Navigation;
        private Company _company;
        private string _selectedItem;

        public event PropertyChangedEventHandler PropertyChanged;

        public ListItems(string selectedItem, Company company)
        {
            SelectedItem = selectedItem;
            Company = company;
        }

        public Company Company { get { return _company; } set { _company = value; this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Company")); this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Title")); } }
        public string SelectedItem { get { return _selectedItem; } set { _selectedItem = value; this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SelectedItem")); } }
        public string Title { get { return Company?.name; } }

        /// <summary>
        /// Reads the company's projects of type T that are active today again, with the same day
        /// window as the page.
        /// </summary>
        public List<T> UpdateList<T>() where T : new()
        {
            var endDate = DateTime.Now.Date;
            var startDate = DateTime.Now.Date.AddHours(23).AddMinutes(59).AddSeconds(59);
            return DBMethods.SelectAll<T>().FindAll(e =>
            {
                dynamic project = e;
                return project.enddate >= endDate && project.startdate <= startDate && project.companyid == Company.id;
            });
        }
    }
}
