/*
 * Behavior for a Picker whose attach and detach hooks only call the base behavior, plus a bindable
 * ContinueCheck command.
 */
using Xamarin.Forms;

namespace TorreNex.Behaviors
{
	public class PickerValidationBehavior : Behavior<Xamarin.Forms.Picker>
	{
		protected override void OnAttachedTo(Xamarin.Forms.Picker bindable)
		{
			base.OnAttachedTo(bindable);
		}

		protected override void OnDetachingFrom(Xamarin.Forms.Picker bindable)
		{
			base.OnDetachingFrom(bindable);
		}

		/// <summary>
		/// Each read of this property builds a new Command instance, so two reads never return the
		/// same object.
		/// </summary>
		public Command ContinueCheck
		{
			get
			{
				return new Command(() => {

				});
			}
		}
	}
}
