// Stand-in for Syncfusion.Xamarin.DataSource (assembly Syncfusion.DataSource.Portable), which is not
// served here: it holds the group descriptions by which the list stand-in groups its rows.
using System.Collections.ObjectModel;

namespace Syncfusion.DataSource
{
    public class DataSource
    {
        public ObservableCollection<GroupDescriptor> GroupDescriptors { get; } = new ObservableCollection<GroupDescriptor>();
    }

    public class GroupDescriptor
    {
        public string PropertyName { get; set; }
    }
}
