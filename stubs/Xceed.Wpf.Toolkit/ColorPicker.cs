// Stand-in for the ColorPicker of Extended.Wpf.Toolkit (Xceed), which NuGet does not serve here:
// a drop-down of the named colours with only the members LilypadChat's room tab uses.
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// Unlike Xceed's ColorPicker, which is a Control with colour palettes and an advanced colour
    /// canvas, this stub is a ComboBox whose items are only the names of the Colors properties. A
    /// colour that has no name leaves no item selected.
    /// </summary>
    public class ColorPicker : ComboBox
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
            "SelectedColor", typeof(Color?), typeof(ColorPicker), new PropertyMetadata(null, OnSelectedColorChanged));

        public static readonly RoutedEvent SelectedColorChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectedColorChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<Color?>), typeof(ColorPicker));

        private static readonly PropertyInfo[] namedColors = typeof(Colors).GetProperties();

        public ColorPicker()
        {
            ItemsSource = namedColors.Select(p => p.Name).ToList();
        }

        public event RoutedPropertyChangedEventHandler<Color?> SelectedColorChanged
        {
            add { AddHandler(SelectedColorChangedEvent, value); }
            remove { RemoveHandler(SelectedColorChangedEvent, value); }
        }

        public Color? SelectedColor
        {
            get { return (Color?)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        /// <summary>
        /// The colour's name when it is a named colour, else its #AARRGGBB text; ColorConverter
        /// parses both.
        /// </summary>
        public string SelectedColorText
        {
            get
            {
                if (SelectedColor == null)
                {
                    return null;
                }
                return colorName(SelectedColor.Value) ?? SelectedColor.Value.ToString();
            }
        }

        private static string colorName(Color color)
        {
            return namedColors.Where(p => (Color)p.GetValue(null) == color).Select(p => p.Name).FirstOrDefault();
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (SelectedItem != null)
            {
                SelectedColor = (Color)ColorConverter.ConvertFromString((string)SelectedItem);
            }
        }

        private static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorPicker picker = (ColorPicker)d;
            Color? color = (Color?)e.NewValue;
            picker.SelectedItem = color == null ? null : colorName(color.Value);
            picker.RaiseEvent(new RoutedPropertyChangedEventArgs<Color?>((Color?)e.OldValue, color, SelectedColorChangedEvent));
        }
    }
}
