// Stand-in for the phone platform (the Android/iOS renderers and the app's launcher), which is not
// served here. It starts the real App on one main loop, prints the page on top as text after each
// action, and takes the user's actions, one a line, from standard input (see README.md). It renders
// nothing: each visible element is a line, and each one that takes an action has a number.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Plugin.LocalNotifications;
using Plugin.Toasts;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TimeInOffice.Host
{
    public class ConsoleHost
    {
        class Target
        {
            public Element Element;
            public string Name;
            public string Text;
            public Action Tap;
        }

        readonly List<Target> targets = new List<Target>();
        readonly Queue<AlertArguments> alerts = new Queue<AlertArguments>();
        readonly StringBuilder said = new StringBuilder();

        public MainLoop Loop { get; } = new MainLoop();
        public App App { get; private set; }

        public ConsoleHost()
        {
            Device.PlatformServices = new PlatformServices(Loop);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.RegisterSingleton<IToastNotificator>(new Toasts(this));
            // A device shows each alert as a dialog at once; here alerts wait in arrival order,
            // the oldest is printed with the screen, and Do refuses every other action until an
            // answer line resolves it.
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) => alerts.Enqueue(alert));
            // A device gives each app its data folder; App keeps its database there.
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create);
        }

        public static void Main()
        {
            var host = new ConsoleHost();
            Console.WriteLine(host.Start());
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                if (Console.IsInputRedirected)
                    Console.WriteLine("> " + line);
                Console.WriteLine(host.Act(line));
            }
            host.Loop.Invoke(() => host.App.SendSleep());
        }

        internal void Say(string text) => said.AppendLine(text);

        public string Start()
        {
            Loop.Invoke(() =>
            {
                App = new App();
                App.SendStart();
            });
            return Screen();
        }

        public string Act(string line)
        {
            var words = line.Trim().Split(' ');
            string verb = words[0];
            // App timers and posted work run only inside Invoke or a wait line; between input
            // lines nothing runs, whereas a device's main loop never pauses.
            if (verb == "wait" && double.TryParse(words.ElementAtOrDefault(1), NumberStyles.Float, CultureInfo.InvariantCulture, out double seconds))
            {
                Loop.Run(TimeSpan.FromSeconds(seconds));
                return Screen();
            }
            string refusal = null;
            Loop.Invoke(() => refusal = Do(verb, words.Skip(1).ToArray()));
            return refusal ?? Screen();
        }

        string Do(string verb, string[] args)
        {
            if (verb == "answer")
            {
                string button = string.Join(" ", args);
                var alert = alerts.Count > 0 ? alerts.Peek() : null;
                if (alert == null || (button != alert.Accept && button != alert.Cancel))
                    return "No alert has the button \"" + button + "\".";
                alerts.Dequeue().SetResult(button == alert.Accept);
                return null;
            }
            if (alerts.Count > 0)
                return "Answer the alert first.";
            if (verb == "menu" && App.MainPage is FlyoutPage flyout)
            {
                flyout.IsPresented = true;
                return null;
            }
            // The target's name may be several words; the value is the rest of the line.
            for (int taken = args.Length; taken > 0; taken--)
            {
                var target = Find(string.Join(" ", args.Take(taken)));
                if (target == null)
                    continue;
                string value = string.Join(" ", args.Skip(taken));
                switch (verb, target.Element)
                {
                    case ("tap", _) when target.Tap != null:
                        target.Tap();
                        return null;
                    case ("type", Entry entry):
                        entry.Text = value;
                        return null;
                    case ("set", DatePicker picker) when DateTime.TryParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date):
                        picker.Date = date;
                        return null;
                    case ("set", TimePicker picker) when TimeSpan.TryParseExact(value, @"hh\:mm", CultureInfo.InvariantCulture, out var time):
                        picker.Time = time;
                        return null;
                    case ("swipe", SwipeRow row) when value == "left" || value == "right":
                        row.List.Swipe(row, value == "left" ? SwipeDirection.Left : SwipeDirection.Right);
                        return null;
                }
            }
            return "Nothing on the screen takes \"" + string.Join(" ", new[] { verb }.Concat(args)) + "\".";
        }

        Target Find(string x)
        {
            if (int.TryParse(x, out int number))
                return number >= 1 && number <= targets.Count ? targets[number - 1] : null;
            return targets.FirstOrDefault(t => t.Name == x) ?? targets.FirstOrDefault(t => t.Text == x);
        }

        static Page TopPage()
        {
            if (PopupNavigation.PopupStack.Count > 0)
                return PopupNavigation.PopupStack.Last();
            var page = Application.Current.MainPage;
            if (page is FlyoutPage flyout)
                page = flyout.IsPresented ? flyout.Flyout : flyout.Detail;
            return page is NavigationPage navigation ? navigation.CurrentPage : page;
        }

        public string Screen()
        {
            // A device shows a notification at its time; here it appears with the first screen
            // printed after that time.
            foreach (var notification in CrossLocalNotifications.Current.TakeDue(DateTime.Now))
                Say($"Notification: {notification.Title}: {notification.Body}");
            var page = TopPage();
            page.IsPlatformEnabled = true;
            targets.Clear();
            var lines = new List<string>();
            Walk(page, lines);
            var screen = new StringBuilder(said.ToString());
            said.Clear();
            screen.AppendLine("== " + (string.IsNullOrEmpty(page.Title) ? page.GetType().Name : page.Title) + " ==");
            foreach (var line in lines)
                screen.AppendLine(line);
            if (alerts.Count > 0)
            {
                var alert = alerts.Peek();
                screen.AppendLine($"Alert: {alert.Title}: {alert.Message} [{alert.Accept}] [{alert.Cancel}]".Replace(" []", ""));
            }
            return screen.ToString();
        }

        string Number(Element element, string text, Action tap = null)
        {
            targets.Add(new Target { Element = element, Name = element.StyleId, Text = text, Tap = tap });
            return $"[{targets.Count}] {text}";
        }

        void Walk(Element element, List<string> lines)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            switch (element)
            {
                case Label label when !string.IsNullOrEmpty(label.Text):
                    var taps = label.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                    // Only tap recognizers act; a device would also deliver other gestures, which
                    // do nothing here.
                    lines.Add(taps.Count == 0 ? label.Text : Number(label, label.Text, () => taps.ForEach(tap => tap.SendTapped(label))));
                    return;
                case Entry entry:
                    lines.Add(Number(entry, $"{entry.StyleId} = {entry.Text}"));
                    return;
                case Button button:
                    lines.Add(Number(button, button.Text, ((IButtonController)button).SendClicked));
                    return;
                case ImageButton imageButton:
                    lines.Add(Number(imageButton, imageButton.StyleId ?? (imageButton.Source as FileImageSource)?.File, ((IButtonController)imageButton).SendClicked));
                    return;
                case DatePicker datePicker:
                    lines.Add(Number(datePicker, $"{datePicker.StyleId} = {datePicker.Date:yyyy-MM-dd}"));
                    return;
                case TimePicker timePicker:
                    lines.Add(Number(timePicker, $"{timePicker.StyleId} = {timePicker.Time:hh\\:mm}"));
                    return;
                case ListView list:
                    var cells = ((IEnumerable)((ITemplatedItemsView<Cell>)list).TemplatedItems).Cast<ViewCell>().ToList();
                    for (int i = 0; i < cells.Count; i++)
                    {
                        int row = i;
                        WalkRow(cells[row], cells[row].View, lines, () => list.NotifyRowTapped(row, cells[row]));
                    }
                    return;
                case SwipeRow swipeRow:
                    WalkRow(swipeRow, swipeRow, lines, null);
                    return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                Walk(child, lines);
        }

        // A row is one line: its own number, then what its template shows, with the numbers of
        // the elements in it.
        void WalkRow(Element row, Element content, List<string> lines, Action tap)
        {
            var target = new Target { Element = row, Tap = tap };
            targets.Add(target);
            int number = targets.Count;
            var parts = new List<string>();
            foreach (var child in ((IElementController)content).LogicalChildren)
                Walk(child, parts);
            target.Text = string.Join("  ", parts.Where(part => !part.StartsWith("[")));
            lines.Add($"[{number}] " + string.Join("  ", parts));
        }
    }
}
