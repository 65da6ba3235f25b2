// Stand-in for Xamarin.Forms' Android platform start (Forms.Init): platform services on the phone's main loop, device info, system resources, renderers.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Screen;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static global::Android.Content.Context Context { get; private set; }

        public static bool IsInitialized { get; private set; }

        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new AndroidPlatformServices(MainLoop.Instance);
            Device.Info = new AndroidDeviceInfo();
            // The idiom is always Phone, where Android's Forms.Init picks Tablet on wide screens.
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, ResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            IsInitialized = true;
        }

        class AndroidPlatformServices : IPlatformServices
        {
            readonly MainLoop loop;

            public AndroidPlatformServices(MainLoop loop)
            {
                this.loop = loop;
            }

            public bool IsInvokeRequired => Thread.CurrentThread != loop.Thread;

            public string RuntimePlatform => Device.Android;

            /// <summary>
            /// Always Light, where Android follows the system's dark mode setting.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action)
            {
                loop.Post(_ => action(), null);
            }

            public Ticker CreateTicker()
            {
                return new NoAnimationTicker();
            }

            public Assembly[] GetAssemblies()
            {
                return AppDomain.CurrentDomain.GetAssemblies();
            }

            public string GetHash(string input)
            {
                return GetMD5Hash(input);
            }

            public string GetMD5Hash(string input)
            {
                return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
            }

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro:
                        return 10;
                    case NamedSize.Small:
                        return 14;
                    case NamedSize.Medium:
                        return 17;
                    case NamedSize.Large:
                        return 22;
                    case NamedSize.Body:
                        return 16;
                    case NamedSize.Caption:
                        return 12;
                    case NamedSize.Title:
                        return 24;
                    case NamedSize.Subtitle:
                        return 16;
                    default:
                        return targetElementType == typeof(Label) ? 14 : 18;
                }
            }

            public Color GetNamedColor(string name)
            {
                return Color.Default;
            }

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                return new HttpClient().GetStreamAsync(uri, cancellationToken);
            }

            public IIsolatedStorageFile GetUserStoreForApplication()
            {
                // Throws, where Android returns the app's isolated storage.
                throw new NotSupportedException();
            }

            /// <summary>
            /// The phone has no browser: the address is written to the terminal.
            /// </summary>
            public void OpenUriAction(Uri uri)
            {
                Console.Error.WriteLine("open " + uri);
            }

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                loop.StartTimer(interval, callback);
            }

            public void QuitApplication()
            {
            }

            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                // Every native view measures as zero here, where Android asks the native view for
                // its size.
                return new SizeRequest(Size.Zero);
            }
        }

        /// <summary>
        /// Animations are off on this screen (as with Android's animator scale 0), so they finish at once.
        /// </summary>
        class NoAnimationTicker : Ticker
        {
            public override bool SystemEnabled => false;

            protected override void EnableTimer()
            {
            }

            protected override void DisableTimer()
            {
            }
        }

        class AndroidDeviceInfo : DeviceInfo
        {
            /// <summary>
            /// A fixed 1080 by 1920 screen at factor 3, which gives the 360 by 640 scaled size;
            /// Android reads the real display.
            /// </summary>
            public override Size PixelScreenSize => new Size(1080, 1920);

            public override Size ScaledScreenSize => new Size(360, 640);

            public override double ScalingFactor => 3;
        }

        class ResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources()
            {
                // An empty dictionary, where Android supplies its system styles.
                return new ResourceDictionary();
            }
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
