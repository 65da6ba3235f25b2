/*
 * Modal page that shows the sync log in a web view, with a close button.
 */
using System;

using Xamarin.Forms;

namespace TorreNex
{
	public partial class ViewLogPage : ContentPage
	{
		public ViewLogPage()
		{
			InitializeComponent();
			// Newlines are turned into <br /> tags so the log's line breaks show up in HTML.
			webLog.Source = new HtmlWebViewSource
			{
				Html = Helper.Runtime.SyncLog.Replace(Environment.NewLine, "<br />")
			};
		}

		void Handle_Clicked(object sender, System.EventArgs e)
		{
			Navigation.PopModalAsync();
		}
	}
}
