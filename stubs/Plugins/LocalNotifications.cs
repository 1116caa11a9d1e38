// Stand-in for Xam.Plugins.Notifier (Plugin.LocalNotifications), which is not served here. It keeps
// the scheduled notifications by id until they fall due or are cancelled; the platform stand-in
// (stubs/Host) takes the due ones and shows them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Plugin.LocalNotifications
{
    public class LocalNotification
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public DateTime NotifyTime { get; set; }
    }

    public class LocalNotifications
    {
        readonly Dictionary<int, LocalNotification> scheduled = new Dictionary<int, LocalNotification>();

        public IReadOnlyCollection<LocalNotification> Scheduled => scheduled.Values;

        public void Show(string title, string body, int id, DateTime notifyTime)
        {
            scheduled[id] = new LocalNotification { Id = id, Title = title, Body = body, NotifyTime = notifyTime };
        }

        public void Cancel(int id)
        {
            scheduled.Remove(id);
        }

        public List<LocalNotification> TakeDue(DateTime now)
        {
            var due = scheduled.Values.Where(n => n.NotifyTime <= now).OrderBy(n => n.NotifyTime).ToList();
            foreach (var notification in due)
                scheduled.Remove(notification.Id);
            return due;
        }
    }

    public static class CrossLocalNotifications
    {
        public static LocalNotifications Current { get; } = new LocalNotifications();
    }
}
