// Stand-in for Syncfusion.Xamarin.SfListView (assembly Syncfusion.SfListView.XForms), which is not
// served here. It lays its rows out as plain Xamarin.Forms views: a header from GroupHeaderTemplate
// for each group of DataSource's group descriptor, bound to the group (whose Key is the value), and a
// row from ItemTemplate for each item, bound to the item. Swiping a row (the platform stand-in,
// stubs/Host, calls Swipe) shows LeftSwipeTemplate or RightSwipeTemplate bound to its item.
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    public class SfListView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfListView), null,
            propertyChanged: (bindable, oldValue, newValue) => ((SfListView)bindable).BuildRows());

        readonly StackLayout rows = new StackLayout();

        public SfListView()
        {
            Content = rows;
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate { get; set; }
        public DataTemplate GroupHeaderTemplate { get; set; }
        public DataTemplate LeftSwipeTemplate { get; set; }
        public DataTemplate RightSwipeTemplate { get; set; }
        public Syncfusion.DataSource.DataSource DataSource { get; set; }
        public bool AllowSwiping { get; set; }
        public double ItemSize { get; set; }
        public Color SelectionBackgroundColor { get; set; }

        internal static View Create(DataTemplate template, object bindingContext)
        {
            var content = template.CreateContent();
            var view = content as View ?? ((ViewCell)content).View;
            view.BindingContext = bindingContext;
            return view;
        }

        void BuildRows()
        {
            rows.Children.Clear();
            var items = ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>();
            string groupBy = DataSource?.GroupDescriptors.FirstOrDefault()?.PropertyName;
            foreach (var group in items.GroupBy(item => groupBy == null ? null : item.GetType().GetProperty(groupBy).GetValue(item)))
            {
                if (groupBy != null && GroupHeaderTemplate != null)
                    rows.Children.Add(Create(GroupHeaderTemplate, group));
                foreach (var item in group)
                    rows.Children.Add(new SwipeRow(this, item));
            }
        }

        public void Swipe(SwipeRow row, SwipeDirection direction)
        {
            if (!AllowSwiping)
                return;
            foreach (var other in rows.Children.OfType<SwipeRow>())
                other.ShowSwipe(null);
            row.ShowSwipe(direction == SwipeDirection.Left ? LeftSwipeTemplate : RightSwipeTemplate);
        }
    }

    public class SwipeRow : StackLayout
    {
        public SwipeRow(SfListView list, object item)
        {
            List = list;
            Item = item;
            Children.Add(SfListView.Create(list.ItemTemplate, item));
        }

        public SfListView List { get; }
        public object Item { get; }

        internal void ShowSwipe(DataTemplate template)
        {
            while (Children.Count > 1)
                Children.RemoveAt(1);
            if (template != null)
                Children.Add(SfListView.Create(template, Item));
        }
    }
}
