/*
 * Builds the push-check page's view tree in code. The page is a table of check rows, each bound by
 * property name to the binding context, plus a row with an entry for the push token. The table and
 * a no-internet message share one grid cell. Their visibility is bound to IsConnected, with the
 * message's going through InverseBoolConverter. A missing resource key throws while the page is
 * being built.
 */
using Torrito.Mobile.Afvalapp.Helpers;
using Xam.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Torrito.Mobile.Afvalapp
{
    public partial class PushCheckPage : ContentPage
    {
        private void InitializeComponent()
        {
            Title = Translate("TitlePushCheckPage");
            NavigationPage.SetBackButtonTitle(this, "");
            BackgroundColor = GetResource<Color>("BackgroundColor");
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);

            var checksSection = new TableSection(Translate("NotificationChecks"));

            checksSection.Add(CreateCheckCell("CheckIsLocalPushEnabled", "CheckingIsLocalPushEnabled", "IsLocalPushEnabled"));

            var installIdCell = CreateCheckCell("CheckHasInstallId", "CheckingHasInstallId", "HasInstallId");
            var installIdBehaviors = new BehaviorCollection();
            var showInstallId = new EventToCommand();
            showInstallId.SetValue(EventToCommand.EventNameProperty, "Tapped");
            showInstallId.SetBinding(EventToCommand.CommandProperty, "ShowInstallIdCommand");
            installIdBehaviors.Add(showInstallId);
            installIdCell.SetValue(Interaction.BehaviorsProperty, installIdBehaviors);
            checksSection.Add(installIdCell);

            checksSection.Add(CreateCheckCell("CheckIsInstallIdRemoteRegistered", "CheckingIsInstallIdRemoteRegistered", "IsInstallIdRemoteRegistered"));
            checksSection.Add(CreateCheckCell("CheckIsAlarmSavedRemote", "CheckingIsAlarmSavedRemote", "IsAlarmSavedRemote"));
            checksSection.Add(CreateCheckCell("CheckIsAlarmSavedLocal", "CheckingIsAlarmSavedLocal", "IsAlarmSavedLocal"));
            checksSection.Add(CreateCheckCell("CheckIsAlarmEnabled", "CheckingIsAlarmEnabled", "IsAlarmEnabled"));

            var tokenGrid = new Grid();
            tokenGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            tokenGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var tokenLabel = new Label
            {
                Style = GetResource<Style>("DefaultLabel"),
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(15, 0, 0, 0),
                Text = Translate("PushTokenLabel")
            };
            Grid.SetColumn(tokenLabel, 0);
            tokenGrid.Children.Add(tokenLabel);

            var tokenEntry = new Entry
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 0, 15, 0),
                HorizontalOptions = LayoutOptions.End
            };
            tokenEntry.SetBinding(Entry.TextProperty, "PushToken");
            Grid.SetColumn(tokenEntry, 1);
            tokenGrid.Children.Add(tokenEntry);

            tokenGrid.Children.Add(new ContentView { HeightRequest = 40 });

            checksSection.Add(new ViewCell { View = tokenGrid });

            var checksTable = new TableView
            {
                Intent = TableIntent.Form,
                HasUnevenRows = true,
                BackgroundColor = Device.RuntimePlatform == Device.Android ? Color.White : default(Color)
            };
            checksTable.SetBinding(VisualElement.IsVisibleProperty, "IsConnected");
            checksTable.Root.Add(checksSection);

            var noInternetMessage = new MessageView
            {
                Title = Translate("NoInternetTitle"),
                Message = Translate("NoInternetText")
            };
            noInternetMessage.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("IsConnected", converter: GetResource<IValueConverter>("InverseBoolConverter")));

            var rootGrid = new Grid();
            rootGrid.Children.Add(checksTable);
            rootGrid.Children.Add(noInternetMessage);

            Content = rootGrid;
        }

        /// <summary>
        /// In each row the spinner and the result image share column 1. The spinner's visibility is
        /// bound directly to checkingPath and the image's goes through InverseBoolConverter, so
        /// they take turns.
        /// </summary>
        private static ViewCell CreateCheckCell(string textKey, string checkingPath, string resultPath)
        {
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var label = new Label
            {
                Style = GetResource<Style>("DefaultLabel"),
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(15, 0, 0, 0),
                Text = Translate(textKey),
                LineBreakMode = LineBreakMode.TailTruncation
            };
            Grid.SetColumn(label, 0);
            grid.Children.Add(label);

            var resultImage = new Image
            {
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 15, 0),
                HorizontalOptions = LayoutOptions.End,
                HeightRequest = 40,
                WidthRequest = 40
            };
            Grid.SetColumn(resultImage, 1);
            resultImage.SetBinding(VisualElement.IsVisibleProperty,
                new Binding(checkingPath, converter: GetResource<IValueConverter>("InverseBoolConverter")));
            // The image source comes from the result flag, passed through BoolToCheckConverter.
            resultImage.SetBinding(Image.SourceProperty,
                new Binding(resultPath, converter: GetResource<IValueConverter>("BoolToCheckConverter")));
            grid.Children.Add(resultImage);

            var busyIndicator = new ActivityIndicator
            {
                Color = Color.Gray,
                Margin = new Thickness(0, 0, 15, 0),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End
            };
            Grid.SetColumn(busyIndicator, 1);
            busyIndicator.SetBinding(VisualElement.IsVisibleProperty, checkingPath);
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, checkingPath);
            grid.Children.Add(busyIndicator);

            // The empty 40-high view gives the row a minimum height, since the table allows uneven
            // rows.
            grid.Children.Add(new ContentView { HeightRequest = 40 });

            return new ViewCell { View = grid };
        }

        private static string Translate(string key)
        {
            // The markup extension is used from code here, so it gets no service provider.
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        private static T GetResource<T>(string key)
        {
            // Throws if the key is missing from the application resources, or if the stored value
            // is not of type T or an OnPlatform of T, whose cast picks the running platform's value.
            var value = Application.Current.Resources[key];
            return value is OnPlatform<T> onPlatform ? (T)onPlatform : (T)value;
        }
    }
}
