// Part of the phone stand-in: what Xamarin.Forms' Android renderers would show, as lines of text, each with what tapping it does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Acr.UserDialogs;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using ZXing.Net.Mobile.Forms;

namespace Handset
{
    sealed class Line
    {
        public Line(string text, Action<string> tap = null)
        {
            Text = text;
            Tap = tap;
        }

        public string Text { get; }

        /// <summary>What tapping the line does, given the text the user named; null when it can't be tapped.</summary>
        public Action<string> Tap { get; }
    }

    sealed class Screen
    {
        readonly Func<Map, GoogleMap> _mapOf;
        readonly IReadOnlyDictionary<int, string> _drawables;

        public Screen(Func<Map, GoogleMap> mapOf, IReadOnlyDictionary<int, string> drawables)
        {
            _mapOf = mapOf;
            _drawables = drawables;
        }

        public List<Line> Lines { get; } = new List<Line>();
        public List<InputView> Inputs { get; } = new List<InputView>();
        public List<Switch> Switches { get; } = new List<Switch>();
        public List<(GoogleMap Map, Marker Marker)> Markers { get; } = new List<(GoogleMap, Marker)>();
        public List<Map> Maps { get; } = new List<Map>();
        public Dialog Dialog { get; private set; }

        public override string ToString() => string.Join(Environment.NewLine, Lines.Select(l => l.Text));

        void Add(string text, Action<string> tap = null) => Lines.Add(new Line(text, tap));

        /// <summary>The page on top: the modal stack first, then the navigation stack, the menu when open.</summary>
        public static Page TopPage(Application app)
        {
            var page = app?.MainPage?.Navigation.ModalStack.LastOrDefault() ?? app?.MainPage;
            while (true)
            {
                switch (page)
                {
                    case NavigationPage navigation:
                        page = navigation.CurrentPage;
                        continue;
                    case FlyoutPage flyout:
                        page = flyout.IsPresented ? flyout.Flyout : flyout.Detail;
                        continue;
                    case TabbedPage tabbed:
                        page = tabbed.CurrentPage;
                        continue;
                    default:
                        return page;
                }
            }
        }

        public void Build(Application app)
        {
            Dialog = UserDialogs.Instance.Current;
            // While a dialog is open, only the dialog is listed and the page is left out, though
            // Android still shows that page dimmed behind it.
            if (Dialog != null)
            {
                Add("[dialog] " + Dialog.Title);
                foreach (var line in (Dialog.Message ?? "").Split('\n'))
                    Add(line);
                foreach (var button in Dialog.Buttons)
                {
                    var tapped = button;
                    Add("[" + button + "]", _ => Dialog.Tap(tapped));
                }
                return;
            }

            // The loading text replaces the whole page here, while Acr.UserDialogs on Android
            // shows its loading overlay on top of the page.
            if (UserDialogs.Instance.LoadingText != null)
            {
                Add("(loading) " + UserDialogs.Instance.LoadingText);
                return;
            }

            var page = TopPage(app);
            if (page == null)
                return;
            Add("== " + page.Title + " ==");
            foreach (var item in page.ToolbarItems)
            {
                var toolbarItem = item;
                // Every toolbar item is listed as a button, including secondary ones that Android
                // puts in the overflow menu.
                Add("[" + (string.IsNullOrEmpty(item.Text) ? Name(item.IconImageSource) : item.Text) + "]",
                    _ => ((IMenuItemController)toolbarItem).Activate());
            }
            // Any other kind of page lists only its title and toolbar items here, while
            // Xamarin.Forms renders its contents.
            if (page is ContentPage content)
                Walk(content.Content, null);
        }

        static string Name(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file:
                    return file.File;
                case UriImageSource uri:
                    return uri.Uri?.ToString();
                default:
                    return null;
            }
        }

        static Action<string> TapOf(View view, Action<string> inherited)
        {
            var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            return tap == null ? inherited : _ => tap.SendTapped(view);
        }

        static string TextOf(Label label) =>
            label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;

        void Walk(Element element, Action<string> inheritedTap)
        {
            if (element == null || element is VisualElement visual && !visual.IsVisible)
                return;

            switch (element)
            {
                case ZXingBarcodeImageView barcode:
                    Add("barcode: " + barcode.BarcodeValue);
                    if (barcode.Matrix != null)
                        Add(Bars(barcode.Matrix));
                    return;
                case Image image:
                    var name = Name(image.Source);
                    if (name != null)
                        Add("image: " + name, TapOf(image, inheritedTap));
                    return;
                case Label label:
                    var text = TextOf(label);
                    if (!string.IsNullOrEmpty(text))
                        Add(text, LabelTap(label, inheritedTap));
                    return;
                case Button button:
                    Add("[" + button.Text + "]" + (button.IsEnabled ? "" : " (disabled)"),
                        button.IsEnabled ? _ => ((IButtonController)button).SendClicked() : (Action<string>)null);
                    return;
                case InputView input:
                    Inputs.Add(input);
                    Add(Inputs.Count + ": " + Placeholder(input) + " = " + input.Text);
                    return;
                case Switch toggle:
                    Switches.Add(toggle);
                    // Tapping the switch line runs the surrounding tap rather than toggling;
                    // flipping it takes its own numbered command, while on Android touching a
                    // switch toggles it.
                    Add(Switches.Count + ": (" + (toggle.IsToggled ? "on" : "off") + ")", inheritedTap);
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                        Add("(busy)");
                    return;
                case WebView web:
                    WalkWeb(web);
                    return;
                case ListView list:
                    WalkList(list);
                    return;
                case TableView table:
                    WalkTable(table);
                    return;
                case Map map:
                    WalkMap(map);
                    return;
                case View view:
                    var tap = TapOf(view, inheritedTap);
                    foreach (var child in ((IElementController)view).LogicalChildren)
                        Walk(child, tap);
                    return;
            }
        }

        static string Placeholder(InputView input)
        {
            switch (input)
            {
                case Entry entry: return entry.Placeholder;
                case Editor editor: return editor.Placeholder;
                case SearchBar search: return search.Placeholder;
                default: return "";
            }
        }

        static Action<string> LabelTap(Label label, Action<string> inheritedTap)
        {
            var spans = label.FormattedText?.Spans.Where(s => s.GestureRecognizers.OfType<TapGestureRecognizer>().Any()).ToList();
            if (spans != null && spans.Count > 0)
                return named =>
                {
                    var span = spans.FirstOrDefault(s => Matches(s.Text, named)) ?? spans[0];
                    span.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(label);
                };
            return TapOf(label, inheritedTap);
        }

        public static bool Matches(string text, string named) =>
            text != null && text.IndexOf(named, StringComparison.CurrentCultureIgnoreCase) >= 0;

        /// <summary>A list row as one line: its texts, buttons, switches and images in order.</summary>
        static string Flatten(Element element)
        {
            var parts = new List<string>();
            void Collect(Element e)
            {
                if (e == null || e is VisualElement v && !v.IsVisible)
                    return;
                switch (e)
                {
                    case Label label:
                        if (!string.IsNullOrEmpty(TextOf(label)))
                            parts.Add(TextOf(label));
                        return;
                    case Button button:
                        parts.Add("[" + button.Text + "]");
                        return;
                    case Switch toggle:
                        parts.Add("(" + (toggle.IsToggled ? "on" : "off") + ")");
                        return;
                    case Image image:
                        var name = Name(image.Source);
                        if (name != null)
                            parts.Add("(" + name + ")");
                        return;
                }
                foreach (var child in ((IElementController)e).LogicalChildren)
                    Collect(child);
            }
            Collect(element);
            return string.Join(" | ", parts);
        }

        static string Flatten(Cell cell)
        {
            switch (cell)
            {
                case ViewCell viewCell:
                    return Flatten(viewCell.View);
                case TextCell textCell:
                    return string.IsNullOrEmpty(textCell.Detail) ? textCell.Text : textCell.Text + " | " + textCell.Detail;
                default:
                    return "";
            }
        }

        void WalkList(ListView list)
        {
            if (list.Header is View header)
                Walk(header, null);
            var row = 0;
            if (list.IsGroupingEnabled)
            {
                var groups = (ITemplatedItemsList<Cell>)list.TemplatedItems;
                for (var g = 0; g < groups.Count; g++)
                {
                    var group = groups.GetGroup(g);
                    if (group.HeaderContent != null)
                        Add("-- " + Flatten(group.HeaderContent) + " --");
                    for (var i = 0; i < group.Count; i++)
                    {
                        int groupIndex = g, inGroupIndex = i;
                        var cell = group[i];
                        Add("  " + ++row + ". " + Flatten(cell), _ => list.NotifyRowTapped(groupIndex, inGroupIndex, cell));
                    }
                }
            }
            else
            {
                var cells = list.TemplatedItems;
                for (var i = 0; i < cells.Count; i++)
                {
                    var index = i;
                    var cell = cells[i];
                    Add("  " + ++row + ". " + Flatten(cell), _ => list.NotifyRowTapped(index, cell));
                }
            }
            if (!list.HasUnevenRows && list.RowHeight > 0)
                Add("(rows " + list.RowHeight + " high)");
            if (list.Footer is View footer)
                Walk(footer, null);
        }

        void WalkTable(TableView table)
        {
            var model = ((ITableViewController)table).Model;
            for (var s = 0; s < model.GetSectionCount(); s++)
            {
                var title = model.GetSectionTitle(s);
                if (!string.IsNullOrEmpty(title))
                    Add("-- " + title + " --");
                for (var r = 0; r < model.GetRowCount(s); r++)
                {
                    int section = s, row = r;
                    Action<string> tap = _ => model.RowSelected(section, row);
                    var cell = model.GetCell(s, r);
                    switch (cell)
                    {
                        case ViewCell viewCell:
                            Walk(viewCell.View, tap);
                            break;
                        case SwitchCell switchCell:
                            Add("(" + (switchCell.On ? "on" : "off") + ") " + switchCell.Text, tap);
                            break;
                        default:
                            Add(Flatten(cell), tap);
                            break;
                    }
                }
            }
        }

        void WalkMap(Map map)
        {
            Maps.Add(map);
            var region = map.VisibleRegion;
            Add("map" + (region == null ? "" : string.Format(CultureInfo.InvariantCulture, " around {0:0.#####}, {1:0.#####}", region.Center.Latitude, region.Center.Longitude)));
            var googleMap = _mapOf(map);
            if (googleMap == null)
                return;
            foreach (var marker in googleMap.Markers)
            {
                Markers.Add((googleMap, marker));
                var icon = marker.Icon.ResourceId == 0 ? "default" : _drawables.TryGetValue(marker.Icon.ResourceId, out var n) ? n : marker.Icon.ResourceId.ToString();
                Add(string.Format(CultureInfo.InvariantCulture, "marker {0}: {1}{2} @ {3:0.#####}, {4:0.#####} icon {5}",
                    Markers.Count, marker.Title, string.IsNullOrEmpty(marker.Snippet) ? "" : " - " + marker.Snippet,
                    marker.Position.Latitude, marker.Position.Longitude, icon));
            }
        }

        static readonly Regex Anchor = new Regex("<a\\s[^>]*href\\s*=\\s*[\"']([^\"']*)[\"'][^>]*>(.*?)</a>", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        void WalkWeb(WebView web)
        {
            if (web.Source is UrlWebViewSource url)
            {
                // Only the address is listed and nothing is fetched from it, unlike a WebView on
                // Android, which loads and renders the page.
                Add("web: " + url.Url);
                return;
            }
            if (!(web.Source is HtmlWebViewSource source) || source.Html == null)
                return;

            var html = Regex.Replace(source.Html, "<(style|script)[^>]*>.*?</\\1>", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            var links = new List<(string Text, string Url)>();
            html = Anchor.Replace(html, m =>
            {
                var text = WebUtility.HtmlDecode(Regex.Replace(m.Groups[2].Value, "<[^>]*>", ""));
                links.Add((text, m.Groups[1].Value));
                return "[" + text + "]";
            });
            html = Regex.Replace(html, "<(br|/p|/h\\d|/li|/div|/tr)[^>]*>", "\n", RegexOptions.IgnoreCase);
            html = WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", ""));
            foreach (var raw in html.Split('\n'))
            {
                var line = Regex.Replace(raw, "\\s+", " ").Trim();
                if (line.Length == 0)
                    continue;
                var lineLinks = links.Where(l => line.Contains("[" + l.Text + "]")).ToList();
                Add(line, lineLinks.Count == 0 ? (Action<string>)null : named =>
                {
                    var link = lineLinks.FirstOrDefault(l => Matches(l.Text, named));
                    if (link.Url == null)
                        link = lineLinks[0];
                    // Only Navigating is raised: Cancel on the arguments is not read, the page is
                    // not loaded and no Navigated follows, whereas Xamarin.Forms goes on to load
                    // the link unless a handler cancels it.
                    var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, link.Url);
                    ((IWebViewController)web).SendNavigating(args);
                });
            }
        }

        /// <summary>The middle row of a barcode, one character a module: bars as blocks, spaces as spaces.</summary>
        static string Bars(ZXing.Common.BitMatrix matrix)
        {
            var y = matrix.Height / 2;
            var runs = new List<(bool Bar, int Length)>();
            for (var x = 0; x < matrix.Width; x++)
            {
                var bar = matrix[x, y];
                if (runs.Count > 0 && runs[runs.Count - 1].Bar == bar)
                    runs[runs.Count - 1] = (bar, runs[runs.Count - 1].Length + 1);
                else
                    runs.Add((bar, 1));
            }
            var inner = runs.SkipWhile(r => !r.Bar).Reverse().SkipWhile(r => !r.Bar).Reverse().ToList();
            if (inner.Count == 0)
                return "";
            var module = inner.Min(r => r.Length);
            var bars = new StringBuilder();
            foreach (var run in inner)
                bars.Append(run.Bar ? '█' : ' ', (int)Math.Round((double)run.Length / module));
            return bars.ToString();
        }
    }
}
