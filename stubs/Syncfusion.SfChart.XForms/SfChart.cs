// Stand-in for Syncfusion.Xamarin.SfChart (assembly Syncfusion.SfChart.XForms), which is not served
// here. It draws no chart: each series shows its CenterView, then a label a segment with the point's
// X value and its share of the whole, as plain Xamarin.Forms views in the page's tree.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public class ChartAxis
    {
    }

    public class CategoryAxis : ChartAxis
    {
    }

    public class NumericalAxis : ChartAxis
    {
    }

    public class ChartLegend
    {
    }

    public class SfChart : ContentView
    {
        public SfChart()
        {
            var seriesViews = new StackLayout();
            Content = seriesViews;
            Series.CollectionChanged += (sender, e) =>
            {
                seriesViews.Children.Clear();
                foreach (var series in Series)
                    seriesViews.Children.Add(series);
            };
        }

        /// <summary>
        /// Axes and legend are only stored here; the library draws them with the chart.
        /// </summary>
        public ChartAxis PrimaryAxis { get; set; }
        public ChartAxis SecondaryAxis { get; set; }
        public ChartLegend Legend { get; set; }
        public ObservableCollection<ChartSeries> Series { get; } = new ObservableCollection<ChartSeries>();
    }

    public class ChartSeries : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ChartSeries), null,
            propertyChanged: (bindable, oldValue, newValue) => ((ChartSeries)bindable).DrawSegments());

        protected readonly StackLayout Segments = new StackLayout();

        public ChartSeries()
        {
            Content = Segments;
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public string XBindingPath { get; set; }
        public string YBindingPath { get; set; }

        object Read(object point, string path) => point.GetType().GetProperty(path).GetValue(point);

        void DrawSegments()
        {
            Segments.Children.Clear();
            var points = ItemsSource?.Cast<object>().ToList();
            if (points == null)
                return;
            double whole = points.Sum(point => Convert.ToDouble(Read(point, YBindingPath)));
            foreach (var point in points)
            {
                double share = whole == 0 ? 0 : Convert.ToDouble(Read(point, YBindingPath)) / whole * 100;
                Segments.Children.Add(new Label { Text = $"{Read(point, XBindingPath)}: {share:0.#}%" });
            }
        }
    }

    public class DoughnutSeries : ChartSeries
    {
        View centerView;

        public View CenterView
        {
            get => centerView;
            set
            {
                centerView = value;
                // Setting CenterView rebuilds Content, putting the view above the labels rather
                // than in the doughnut's hole.
                Content = new StackLayout { Children = { value, Segments } };
            }
        }
    }
}
