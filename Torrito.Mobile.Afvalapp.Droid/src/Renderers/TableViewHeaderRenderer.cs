/*
 * Replaces the renderer of every Xamarin.Forms TableView so that TextCell rows are restyled after
 * the base renderer builds them. Each such row gets the BackgroundColor resource as background,
 * start-aligned bold 16 text in MainTextColor, and a divider tinted MainTextColor. The styling
 * walks a fixed child layout of the base cell view, and any exception along the way is swallowed,
 * leaving the row as the base renderer made it.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Torrito.Mobile.Afvalapp.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;

[assembly: ExportRenderer(typeof(TableView), typeof(TableViewHeaderRenderer))]
namespace Torrito.Mobile.Afvalapp.Droid.Renderers
{
    public class TableViewHeaderRenderer : TableViewRenderer
	{
        public TableViewHeaderRenderer(Context context) : base(context)
		{
		}

        /// <summary>
        /// Supplying this model renderer routes every row through the overridden GetView.
        /// </summary>
        protected override TableViewModelRenderer GetModelRenderer(Android.Widget.ListView listView, TableView view)
		{
            return new CustomHeaderTableViewModelRenderer(Context, listView, view);
		}

        private class CustomHeaderTableViewModelRenderer : TableViewModelRenderer
		{   
			private readonly TableView tableView;
            public CustomHeaderTableViewModelRenderer(Context context, Android.Widget.ListView listView, TableView view)
				: base(context, listView, view)
			{
				tableView = view;
			}

			public override Android.Views.View GetView(int position, Android.Views.View convertView, ViewGroup parent)
			{
				var cell = base.GetView(position, convertView, parent);
				var formsCell = GetCellForPosition(position);

				// The type check is exact, so subclasses of TextCell are not restyled.
				if (formsCell.GetType() == typeof(TextCell))
				{
					try
					{
                        var layout = cell as LinearLayout;

                        // Assumes the cell is a LinearLayout whose first child is a LinearLayout
                        // with the text container at index 1. The title TextView is expected first
                        // inside that container, and the divider is the cell's second child; any
                        // other structure causes a cast or null error that is caught below.
                        var textContainer = ((LinearLayout)layout.GetChildAt(0))
                                   .GetChildAt(1) as LinearLayout;

                        var textView = textContainer.GetChildAt(0) as TextView;

                        var divider = layout.GetChildAt(1);

                        Color mainTextColor = (Color)Application.Current.Resources["MainTextColor"];
                        Color backgroundColor = (Color)Application.Current.Resources["BackgroundColor"];

                        layout.SetBackgroundColor(backgroundColor.ToAndroid());
                        textView.SetTextColor(mainTextColor.ToAndroid());
                        textView.TextAlignment = Android.Views.TextAlignment.ViewStart;
                        textView.Gravity = GravityFlags.Start;

                        textView.TextSize = 16f;
                        textView.SetTypeface(Android.Graphics.Typeface.Default, TypefaceStyle.Bold);
                        
                        divider.SetBackgroundColor(mainTextColor.ToAndroid());
					}
					catch (Exception)
					{
						// Do nothing... fails when scrolling down
					}
				}

				return cell;
			}
		}   
	}
}
