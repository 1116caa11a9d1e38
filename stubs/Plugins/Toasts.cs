// Stand-in for Toasts.Forms.Plugin (Plugin.Toasts), which is not served here: the toast contract that
// a platform registers in DependencyService; stubs/Host registers the one that shows the toast.
using System.Threading.Tasks;

namespace Plugin.Toasts
{
    public class NotificationOptions
    {
        public string Title { get; set; }
        public string Description { get; set; }
    }

    public interface IToastNotificator
    {
        Task Notify(NotificationOptions options);
    }
}
