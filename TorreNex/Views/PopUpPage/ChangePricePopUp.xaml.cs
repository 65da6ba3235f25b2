/*
 * Shows a price as two labels, whole units and two-digit cents, built from keystrokes typed into
 * an entry that the labels hand focus to. Each added character shifts digits left and each
 * deletion shifts them right, like a till display. Closing parses the labels into a float and
 * broadcasts it under "ChangePrice" before popping; the ClosePopUp command pops without sending
 * anything.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorreNex.Views.PopUpPage
{
    public partial class ChangePricePopUp : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Holds the parsed value on a successful close, the same value the "ChangePrice" message
        /// carries.
        /// </summary>
        public float newPrice { get; set; }
        private float price { get; set; }
        private float SKUPrice;
    
        public ChangePricePopUp()
        {
 
            InitializeComponent();
            BindingContext = this;
            this.Appearing += (sender, e) => { entryNewPrice.Focus(); };
            TapGestureRecognizer tapGest = new TapGestureRecognizer();

            // Tapping either label refocuses the entry, because digits only arrive through its
            // TextChanged event.
            tapGest.Tapped += (sender, e) =>
            {
                entryNewPrice.Focus();
            };
            lblCents.GestureRecognizers.Add(tapGest);
            lblRands.GestureRecognizers.Add(tapGest);
         }

        void OnClose(object sender, EventArgs e)
        {

            try
            {
                // Invariant culture makes "." the separator on any device locale; text that fails
                // to parse throws into the catch below.
                string priceText = lblRands.Text + "." + lblCents.Text;
                this.newPrice = Single.Parse(priceText, CultureInfo.InvariantCulture);
                if (newPrice >= 0)
                {
                    
                    MessagingCenter.Send<ChangePricePopUp, float>(this, "ChangePrice", newPrice);
                    PopupNavigation.PopAsync(false);
                    
                }
                else
                {
                    this.DisplayAlert("Alert", "Please enter a valid value", "OK");
                    return;
                }
            }
            catch (Exception)
            {
                this.DisplayAlert("Alert", "Please enter a valid value", "OK");
                return;
            }
            

        }

        public Command ClosePopUp
        {
            get
            {
                // A new Command is built on each read; it dismisses with animation and sends no
                // price.
                return new Command((sender) =>
           {
               Navigation.PopPopupAsync(true);
           });

            }
        }

        public void UpdatePrice(object sender,TextChangedEventArgs e)
        {
            string tempCents = lblCents.Text;
            string tempRands = lblRands.Text;

            // A null old value is taken as the first character typed and handled like any growth.
            if (e.OldTextValue == null)
            {
                tempRands += tempCents[0];
                // With two-digit cents, Replace then Remove shift cents left one place: rands "0",
                // cents "12", typing '7' gives rands "01" then "1", cents "22", "2", "27", so
                // 1.27.
                tempCents = tempCents.Replace(tempCents[0], tempCents[1]);
                tempCents = tempCents.Remove(tempCents.Length - 2, 1);
                tempCents = tempCents + entryNewPrice.Text[entryNewPrice.Text.Length-1];
                if(tempRands[0] == '0')
                {
                    tempRands = tempRands.Remove(0, 1);
                }
                lblRands.Text = tempRands;
                lblCents.Text = tempCents;
            }
            else if (e.NewTextValue.Length > e.OldTextValue.Length)
            {
                tempRands += tempCents[0];
                tempCents = tempCents.Replace(tempCents[0], tempCents[1]);
                tempCents = tempCents.Remove(tempCents.Length - 2, 1);
                tempCents = tempCents + entryNewPrice.Text[entryNewPrice.Text.Length-1];
                if (tempRands[0] == '0')
                {
                    tempRands = tempRands.Remove(0, 1);
                }
                lblRands.Text = tempRands;
                lblCents.Text = tempCents;
            }
            else if(e.NewTextValue.Length < e.OldTextValue.Length)
            {
                // Deletion reverses the shift: rands "1", cents "27" pads to "01", cents goes "2"
                // then "12", rands "0", so 0.12.
                if(tempRands.Length < 2)
                {
                    tempRands = "0" + tempRands;
                }
                tempCents = tempCents.Remove(tempCents.Length - 1,1);
                tempCents = tempRands[tempRands.Length - 1].ToString() + tempCents;
                tempRands = tempRands.Remove(tempRands.Length - 1, 1);
                
                lblRands.Text = tempRands;
                lblCents.Text = tempCents;
            }
        }
        
    }
}
