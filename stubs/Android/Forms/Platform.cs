// Stand-in for Xamarin.Forms.Platform.Android: the activity that loads the app, and the renderer base the app's custom renderer extends.
using System;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        Application application;

        protected void LoadApplication(Application application)
        {
            if (application == null)
                throw new ArgumentNullException(nameof(application));
            // Only sets the current application and keeps it for OnStart; unlike Android, nothing
            // here builds a platform or renders the main page.
            this.application = application;
            Application.SetCurrentApplication(application);
        }

        protected internal override void OnStart()
        {
            base.OnStart();
            application?.SendStart();
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer : IRegisterable
    {
        void SetElement(VisualElement element);
    }

    public abstract class ViewRenderer<TView, TNativeView> : IVisualElementRenderer where TView : View where TNativeView : global::Android.Views.View
    {
        protected global::Android.Content.Context Context => Forms.Context;

        public TView Element { get; private set; }

        public TNativeView Control { get; private set; }

        void IVisualElementRenderer.SetElement(VisualElement element)
        {
            TView oldElement = Element;
            Element = (TView)element;
            OnElementChanged(new ElementChangedEventArgs<TView>(oldElement, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
        }

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
        }
    }

    public class PickerRenderer : ViewRenderer<Picker, global::Android.Widget.EditText>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            if (e.NewElement != null && Control == null)
                SetNativeControl(new global::Android.Widget.EditText(Context));
            base.OnElementChanged(e);
        }
    }
}
