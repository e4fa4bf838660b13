/*
 * A TextBlock list item that shows a font family by its display name, chosen through
 * NameDictionaryHelper as the family name best matching the current UI culture, and sorts against
 * other items by that name. The text is drawn in the family itself, except for symbol fonts, which
 * are drawn in the system message font.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Markup;

namespace LilypadChat
{
    internal class FontFamilyListItem : TextBlock, IComparable
    {
        private string _displayName;
        public FontFamilyListItem(FontFamily fontFamily)
        {
            _displayName = GetDisplayName(fontFamily);
            FontFamily = fontFamily;
            this.Text = _displayName;
            this.ToolTip = _displayName;

            // Symbol fonts cannot render their own names legibly, so show those
            // items in the system message font instead.
            if (IsSymbolFont(fontFamily))
            {
                TextRange tr = new TextRange(this.ContentStart, this.ContentEnd);
                tr.ApplyPropertyValue(TextBlock.FontFamilyProperty, SystemFonts.MessageFontFamily);
            }
        }

        public override string ToString()
        {
            return _displayName;
        }

        int IComparable.CompareTo(object obj)
        {
            // Compares against the other object's ToString text, ignoring case under the current
            // culture, so any object can be compared, not only another item.
            return string.Compare(_displayName, obj.ToString(), true, CultureInfo.CurrentCulture);
        }

        internal static bool IsSymbolFont(FontFamily fontFamily)
        {
            // Only the first typeface whose glyph typeface loads decides the answer; later
            // typefaces are not checked.
            foreach (Typeface typeface in fontFamily.GetTypefaces())
            {
                GlyphTypeface glyphTypeface;
                if (typeface.TryGetGlyphTypeface(out glyphTypeface))
                {
                    return glyphTypeface.Symbol;
                }
            }
            // No loadable glyph typeface means the family is treated as a normal text font.
            return false;
        }
        
        internal static string GetDisplayName(FontFamily family)
        {
            return NameDictionaryHelper.GetDisplayName(family.FamilyNames);
        }
    }
}
