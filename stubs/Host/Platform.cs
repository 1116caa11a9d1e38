// Part of the stand-in for the phone platform (stubs/Host), which is not served here: the main loop
// on which the app's work, its timers and the user's actions run, and the platform services that
// Xamarin.Forms asks a platform for. It renders nothing.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Toasts;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TimeInOffice.Host
{
    public class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback Work, object State)> queue = new BlockingCollection<(SendOrPostCallback, object)>();

        // How long the loop must stay idle before the app's async work counts as settled.
        static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(300);

        public Thread Thread { get; private set; } = Thread.CurrentThread;

        public override void Post(SendOrPostCallback d, object state) => queue.Add((d, state));

        public override SynchronizationContext CreateCopy() => this;

        // Runs the queued work for at least atLeast, then until none has come for Quiet.
        public void Run(TimeSpan atLeast)
        {
            SetSynchronizationContext(this);
            Thread = Thread.CurrentThread;
            var until = DateTime.Now + atLeast;
            while (queue.TryTake(out var item, until - DateTime.Now > Quiet ? until - DateTime.Now : Quiet))
                item.Work(item.State);
        }

        public void Invoke(Action action)
        {
            Post(_ => action(), null);
            Run(TimeSpan.Zero);
        }
    }

    class PlatformServices : IPlatformServices
    {
        readonly MainLoop loop;

        public PlatformServices(MainLoop loop) => this.loop = loop;

        public bool IsInvokeRequired => Thread.CurrentThread != loop.Thread;
        /// <summary>
        /// Reports "Console" where a device reports its own platform, such as Android or iOS, to
        /// Device.RuntimePlatform.
        /// </summary>
        public string RuntimePlatform => "Console";
        /// <summary>
        /// Always Light, whatever theme a device would report.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => loop.Post(_ => action(), null);
        public Ticker CreateTicker() => new LoopTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
        public Color GetNamedColor(string name) => Color.Default;
        /// <summary>
        /// Every view measures as zero, where a device measures the native control.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small => 14,
            NamedSize.Medium => 17,
            NamedSize.Large => 22,
            _ => 14
        };

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            bool running = true;
            Timer timer = null;
            timer = new Timer(_ => loop.Post(__ =>
            {
                if (running && !callback())
                {
                    running = false;
                    timer.Dispose();
                }
            }, null), null, interval, interval);
        }

        /// <summary>
        /// These throw where a device would fetch the stream, give isolated storage, open the URI
        /// or quit the app.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException("no network here");
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri uri) => throw new NotSupportedException();
        public void QuitApplication() => throw new NotSupportedException();
    }

    // Drives Xamarin.Forms' animations from the main loop, about sixty times a second.
    class LoopTicker : Ticker
    {
        bool enabled;

        protected override void EnableTimer()
        {
            enabled = true;
            Device.StartTimer(TimeSpan.FromMilliseconds(16), () =>
            {
                if (enabled)
                    SendSignals(-1);
                return enabled;
            });
        }

        protected override void DisableTimer() => enabled = false;
    }

    class SystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// Empty, where a device supplies the system styles behind Device.Styles.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    class Toasts : IToastNotificator
    {
        readonly ConsoleHost host;

        public Toasts(ConsoleHost host) => this.host = host;

        public Task Notify(NotificationOptions options)
        {
            host.Say($"Toast: {options.Title} {options.Description}");
            return Task.CompletedTask;
        }
    }
}
