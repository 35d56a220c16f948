/*
 * A list cell with three bindable properties, each copied into a child control: a visibility flag,
 * a label text and an editor text. Values can arrive through bindings or the property setters.
 * Both routes update the child control, through a property callback or directly in the setter.
 */
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp
{
    public partial class ListEditorCell : AccessoryCell
    {
        /// <summary>
        /// A binding sets the value without the setter, so this callback keeps CellContent
        /// visibility in step; true hides the content, and the default false leaves it shown.
        /// </summary>
        public static readonly BindableProperty IsHiddenProperty =
           BindableProperty.Create(
               nameof(IsHidden),
               typeof(bool),
               typeof(ListEditorCell),
               false,
               BindingMode.OneWay,
               propertyChanged: (bindable, oldValue, newValue) => {
                   ((ListEditorCell)bindable).CellContent.IsVisible = !(bool)newValue;
               });

        /// <summary>
        /// This runs as propertyChanging, before the new value is stored, so the label shows the
        /// incoming text even while GetValue still returns the old one.
        /// </summary>
        public static readonly BindableProperty LabelProperty =
                    BindableProperty.Create(
                        nameof(Label),
                        typeof(string),
                        typeof(ListEditorCell),
                        string.Empty,
                        BindingMode.OneWay,
                        propertyChanging: (bindable, oldValue, newValue) => {
                            ((ListEditorCell)bindable).DescriptionLabel.Text = (string)newValue;
                        });

        public static readonly BindableProperty EditorTextProperty =
            BindableProperty.Create(
                nameof(EditorText),
                typeof(string),
                typeof(ListEditorCell),
                string.Empty,
                BindingMode.OneWay,
                propertyChanging: (bindable, oldValue, newValue) => {
                    ((ListEditorCell)bindable).Editor.Text = newValue?.ToString();
                });

        public ListEditorCell()
        {
            // This must run before any property is set, because the callbacks and setters write to
            // its child controls.
            InitializeComponent();
        }

        public bool IsHidden
        {
            get { return (bool)GetValue(IsHiddenProperty); }
            set
            {
                // An unchanged value returns early, so no write or notification follows; the same
                // guard is used for Label and EditorText.
                if (IsHidden != value)
                {
                    SetValue(IsHiddenProperty, value);
                    CellContent.IsVisible = !value;
                    OnPropertyChanged(nameof(IsHidden));
                }
            }
        }

        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set
            {
                if (Label != value)
                {
                    SetValue(LabelProperty, value);
                    DescriptionLabel.Text = value;
                    OnPropertyChanged(nameof(Label));
                }
            }
        }

        public string EditorText
        {
            get { return (string)GetValue(EditorTextProperty); }
            set
            {
                if (EditorText != value)
                {
                    SetValue(EditorTextProperty, value);
                    Editor.Text = value;
                    OnPropertyChanged(nameof(EditorText));
                }
            }
        }
    }
}
