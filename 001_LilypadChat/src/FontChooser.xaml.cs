/*
 * Fills a font dialog with every system font family, sorted, and moves a family and size between
 * the dialog and any WPF element through the inherited TextElement font properties.
 * SetPropertiesFromObject loads the dialog from an element before it is shown.
 * ApplyPropertiesToObject writes the chosen values back after the OK button sets DialogResult.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace LilypadChat
{
    /// <summary>
    /// Interaction logic for FontChooser.xaml
    /// </summary>
    public partial class FontChooser : Window
    {
        private List<FontFamilyListItem> fontFamilies;

        public FontChooser()
        {
            InitializeComponent();

            fontFamilies = Fonts.SystemFontFamilies.Select(f => new FontFamilyListItem(f)).ToList();
            fontFamilies.Sort();
            fontFamilyList.ItemsSource = fontFamilies;
        }

        public void SetPropertiesFromObject(DependencyObject obj)
        {
            FontFamily family = (FontFamily)obj.GetValue(TextElement.FontFamilyProperty);
            // A family that is not in the system list finds no item, so the selection is cleared
            // and ApplyPropertiesToObject then leaves the element's family unchanged.
            fontFamilyList.SelectedItem = fontFamilies.FirstOrDefault(f => f.FontFamily.Equals(family));
            sizeTxt.Text = obj.GetValue(TextElement.FontSizeProperty).ToString();
        }

        /// <summary>
        /// A size that is not a positive number leaves the object's size as it was.
        /// </summary>
        public void ApplyPropertiesToObject(DependencyObject obj)
        {
            FontFamilyListItem selected = fontFamilyList.SelectedItem as FontFamilyListItem;
            if (selected != null)
            {
                obj.SetValue(TextElement.FontFamilyProperty, selected.FontFamily);
            }
            if (double.TryParse(sizeTxt.Text, out double size) && size > 0)
            {
                obj.SetValue(TextElement.FontSizeProperty, size);
            }
        }

        private void okBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
