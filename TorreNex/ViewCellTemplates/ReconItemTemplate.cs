/*
 * Builds a list row for a recon project that shows the project's name and end date, plus View and
 * Capture links. The labels are bound to the row's item, and both links look the project up again
 * by matching the shown name against all stored ElementReconProject records. View opens the
 * project's detail page. Capture pushes a QR scanner page and matches the first scan result to a
 * capture element for that project. On a match it waits up to 15 seconds for a location fix,
 * refreshes cached universe data for the project's campaign and opens the capture page; otherwise
 * it sends an InvalidBarcode message.
 */
using TorreNex.Models;
using TorreNex.Services;
using TorreNex.Views;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace TorreNex.ViewCellTemplates
{
    public class ReconItemTemplate : ViewCell
    {
        /// <summary>
        /// Taken from App.nav in the constructor and used for every page push from this row.
        /// </summary>
        public INavigation Navigation;
        public StackLayout bufferLayout;
        public StackLayout mainLayout, buttonLayout, infoLayout, detailLayout, headingLayout;
        public Label name, date, view, capture, type;
        /// <summary>
        /// Assigned from Constants.ZXingScannerPage when a capture starts; the scan handler stops
        /// scanning on it and it is the page that gets pushed.
        /// </summary>
        private ZXing.Net.Mobile.Forms.ZXingScannerPage captureQRCode;

        /// <summary>
        /// Set when Capture is tapped; the scan handler passes it to the barcode lookup, the cache
        /// refresh and the capture page.
        /// </summary>
        public ElementReconProject project;

        public string _name;

        public ReconItemTemplate()
        {
            Navigation = App.nav;

            // Tapping the row's outer layout runs a command with an empty body.
            TapGestureRecognizer bufferLayoutTapGestureRecognizer = new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    //Do nothing.
                })
            };

            TapGestureRecognizer viewTapGestureRecognizer = new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    // Find returns the first project whose name equals the label text, or null
                    // when none matches, and ViewRecon receives that value.
                    await Navigation.PushAsync(new ViewRecon(DBMethods.SelectAll<ElementReconProject>().Find(n => n.name == name.Text)), false);
                })
            };

            // GetQR builds a new Command on each read, so this recognizer keeps the one built
            // here.
            TapGestureRecognizer captureTapGestureRecognizer = new TapGestureRecognizer
            {
                Command = GetQR
            };

            // The styles come from application resources by key; "as Style" leaves Style null when
            // the resource is not a Style.
            bufferLayout = new StackLayout { Style = Application.Current.Resources["bufferLayout"] as Style };
            mainLayout = new StackLayout { Style = Application.Current.Resources["mainLayout"] as Style };
            headingLayout = new StackLayout { Style = Application.Current.Resources["headingLayout"] as Style };
            infoLayout = new StackLayout { Style = Application.Current.Resources["infoLayout"] as Style };
            detailLayout = new StackLayout { Style = Application.Current.Resources["detailLayout"] as Style };
            buttonLayout = new StackLayout { Style = Application.Current.Resources["buttonLayout"] as Style };

            name = new Label { Style = Application.Current.Resources["campaignListHeading"] as Style };
            date = new Label { Style = Application.Current.Resources["campaignListDetail"] as Style };

            view = new Label { Style = Application.Current.Resources["campaignListButton"] as Style, Text = "View" };
            capture = new Label { Style = Application.Current.Resources["campaignListButton"] as Style, Text = "Capture" };

            type = new Label { };


            bufferLayout.GestureRecognizers.Add(bufferLayoutTapGestureRecognizer);
            view.GestureRecognizers.Add(viewTapGestureRecognizer);
            capture.GestureRecognizers.Add(captureTapGestureRecognizer);

            detailLayout.Children.Add(date);


            headingLayout.Children.Add(name);
            infoLayout.Children.Add(headingLayout);
            infoLayout.Children.Add(detailLayout);


            buttonLayout.Children.Add(capture);
            buttonLayout.Children.Add(view);


            mainLayout.Children.Add(infoLayout);
            mainLayout.Children.Add(buttonLayout);

            bufferLayout.Children.Add(mainLayout);

            // These bindings resolve against the cell's BindingContext, so the item needs name and
            // enddate properties. The format gives a two-digit day, abbreviated month and
            // four-digit year after "End Date : ".
            name.SetBinding(Label.TextProperty, "name");
            date.SetBinding(Label.TextProperty, "enddate", stringFormat: "End Date : {0:dd MMM yyyy}");

            // The outer layout becomes the cell's view and wraps mainLayout, which holds the info
            // and button layouts.
            View = bufferLayout;
        }

        public Command GetQR
        {
            get
            {
                return new Command(async () =>
                {
                    // The project is looked up when the tap happens, so it matches the name the
                    // row shows at that moment.
                    project = DBMethods.SelectAll<ElementReconProject>().Find(n => n.name == name.Text);
                    captureQRCode = Constants.ZXingScannerPage;

                    // Local to this run of the command and captured by the handler, so only the
                    // first result of this run goes through.
                    bool hasScanned = false;
                    captureQRCode.Title = "Scan QR Code";
                    captureQRCode.OnScanResult += (result) =>
                    {
                        // The scanner can report results repeatedly while scanning, so later ones
                        // are ignored.
                        if (hasScanned)
                            return;

                        // Scanning is stopped and the flag set here on the callback's thread, before
                        // the work below is queued.
                        captureQRCode.IsScanning = false;
                        hasScanned = true;

                        // The database lookup, dialogs and navigation run on the main thread.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            // Null means the barcode matched no element in this project.
                            CampaignCapture element = DBMethods.GetElementReconByBarcode(result.Text, project);

                            if (element != null)
                            {
                                // The loading dialog stays up until the using block ends, covering
                                // the location wait, the refresh and the push.
                                using (Acr.UserDialogs.UserDialogs.Instance.Loading("Detecting Location...", maskType: Acr.UserDialogs.MaskType.Black))
                                {
                                    var location = GPSLocation.Instance.RefreshCurrentLocation();
                                    // WhenAny returns whichever task finishes first. If the
                                    // location task finishes within 15000 ms, this branch runs;
                                    // otherwise the delay wins and the else branch runs, while the
                                    // location task keeps running uncancelled.
                                    if (await Task.WhenAny(location, Task.Delay(15000)) == location)
                                    {
                                        try
                                        {
                                            // Refreshes cached ElementReconUniverse data for the
                                            // project's campaign before the capture page opens.
                                            await DBMethods.RefreshCache(typeof(ElementReconUniverse), project.campaignid);
                                            await Navigation.PushAsync(new CaptureRecon(element, project), false);
                                        }
                                        catch (Exception exception)
                                        {
                                            // An exception with exactly this message still opens
                                            // the capture page. Any other message is shown in an
                                            // alert, and no navigation happens.
                                            if (exception.Message == "Store could not be found.")
                                                await Navigation.PushAsync(new CaptureRecon(element, project), false);
                                            else
                                                Acr.UserDialogs.UserDialogs.Instance.Alert(exception.Message, "Alert", null);
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // The same refresh and push run when no location
                                            // arrived within the wait.
                                            await DBMethods.RefreshCache(typeof(ElementReconUniverse), project.campaignid);
                                            await Navigation.PushAsync(new CaptureRecon(element, project), false);
                                        }
                                        catch (Exception exception)
                                        {
                                            if (exception.Message == "Store could not be found.")
                                                await Navigation.PushAsync(new CaptureRecon(element, project), false);
                                            else
                                                Acr.UserDialogs.UserDialogs.Instance.Alert(exception.Message, "Alert", null);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Sent with this cell as the sender; subscribers handle the
                                // unmatched barcode.
                                MessagingCenter.Send(this, "InvalidBarcode");
                            }
                        });
                    };
                    // The handler is attached before the scanner page is pushed, so it is in place
                    // for the first result.
                    await Navigation.PushAsync(captureQRCode, false);
                });
            }
        }
    }
}
