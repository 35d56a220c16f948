/*
 * Builds the dashboard's waste-calendar list in code. The constructor loads the XAML, gives the
 * list a cell template and sizes the list whenever a reload message arrives. Each cell shows an
 * image and two labels bound to the item's pickup fields, with converters and styles looked up by
 * key, page resources before application resources.
 */
using FormsToolkit;
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp
{
    public partial class DashboardPage : ContentPage
    {
        public DashboardPage()
        {
            InitializeComponent();

            CalendarList.ItemTemplate = LoadDataTemplate();

            // The list sits in a scroll view, so it gets the height of its rows whenever the
            // page model reloads them.
            MessagingService.Current.Subscribe<DashboardPageModel>(MessageKeys.WasteCalendarReloaded, (service, pageModel) =>
            {
                // Only the page model bound to this page resizes it. Four items at a row height of
                // 60 give a list 240 high.
                if (pageModel == BindingContext)
                    CalendarList.HeightRequest = pageModel.CalendarItems.Count * pageModel.RowHeightWasteCalendarList;
            });
        }

        private DataTemplate LoadDataTemplate()
        {
            // The factory runs once for each cell the list creates, so the resource lookups inside
            // it repeat per cell.
            return new DataTemplate(() =>
            {
                // The fixed 50-wide first column holds the icon, and the two star rows split the
                // cell height evenly between the date and the type.
                var grid = new Grid
                {
                    ColumnSpacing = 10,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(50) },
                        new ColumnDefinition { Width = GridLength.Star }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Star },
                        new RowDefinition { Height = GridLength.Star }
                    }
                };

                var image = new Image
                {
                    Margin = 5,
                    HorizontalOptions = LayoutOptions.Center
                };
                Grid.SetRow(image, 0);
                Grid.SetColumn(image, 0);
                // Spanning both rows keeps the icon beside both labels.
                Grid.SetRowSpan(image, 2);
                image.SetBinding(Image.SourceProperty, new Binding("PickupType",
                    converter: (IValueConverter)FindResource("WasteCalendarTypeToImageConverter")));
                grid.Children.Add(image);

                var dateLabel = new Label
                {
                    Style = (Style)FindResource("BoldLabel"),
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                Grid.SetRow(dateLabel, 0);
                Grid.SetColumn(dateLabel, 1);
                dateLabel.SetBinding(Label.TextProperty, new Binding("PickupDate",
                    converter: (IValueConverter)FindResource("DateToTextConverter")));
                grid.Children.Add(dateLabel);

                var typeLabel = new Label
                {
                    Margin = new Thickness(0, -5, 0, 0),
                    Style = (Style)FindResource("DefaultLabel"),
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                Grid.SetRow(typeLabel, 1);
                Grid.SetColumn(typeLabel, 1);
                typeLabel.SetBinding(Label.TextProperty, new Binding("PickupType",
                    converter: (IValueConverter)FindResource("WasteCalendarTypeToTextConverter")));
                grid.Children.Add(typeLabel);

                return new ViewCell { View = grid };
            });
        }

        private object FindResource(string key)
        {
            // A key found on the page wins over the application's entry of the same name and is
            // returned unconverted.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                // The label styles are OnPlatform values; the cast picks the running platform's.
                return value is OnPlatform<Style> style ? (Style)style : value;
            // A missing key yields null, so the binding gets no converter or the label no style.
            return null;
        }
    }
}
