/*
 * Empty view model for the privacy policy page; holds no state.
 */
using Xamarin.Forms;
using TorreNex.Helper;
using TorreNex.Views;

namespace TorreNex.ViewModels
{
	public class PrivacyPolicy
	{
		public PrivacyPolicy()
		{
		}
	}
}
