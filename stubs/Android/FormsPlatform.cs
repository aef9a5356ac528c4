// Stands in for Xamarin.Forms.Platform.Android: Forms.Init, FormsAppCompatActivity, EntryRenderer and ExportRenderer.
using System;
using Android.App;
using Android.Content;
using Android.OS;
using StandIn;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        /// <summary>
        /// Gives Xamarin.Forms the platform services, resources, property store and device info it needs.
        /// </summary>
        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new PlatformServices();
            Device.Info = new StandInDeviceInfo();
            Device.SetIdiom(TargetIdiom.Tablet);
            Device.SetFlags(new string[0]);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            DependencyService.RegisterSingleton<IDeserializer>(new Deserializer());
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        /// <summary>
        /// Puts the app's MainPage on the text screen.
        /// </summary>
        protected void LoadApplication(Application application) => TextScreen.Load(application);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement NewElement { get; }

        public TElement OldElement { get; }
    }

    /// <summary>
    /// The native text box; there is none on the text screen, so a renderer's Control stays null.
    /// </summary>
    public class FormsEditText : Java.Lang.Object
    {
        public int PaddingLeft { get; private set; }

        public int PaddingRight { get; private set; }

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingRight = right;
        }
    }

    public class EntryRenderer : Java.Lang.Object
    {
        public EntryRenderer(Context context)
        {
        }

        public FormsEditText Control { get; }

        protected virtual void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
        }
    }
}
