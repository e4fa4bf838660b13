using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Markup;
using System.Windows.Media;

namespace LilypadChat
{
    internal static class NameDictionaryHelper
    {
        public static string GetDisplayName(LanguageSpecificStringDictionary nameDictionary)
        {
            // The user's language comes from the UI culture's IETF tag, not the formatting
            // culture.
            XmlLanguage userLanguage = XmlLanguage.GetLanguage(CultureInfo.CurrentUICulture.IetfLanguageTag);
            string result;
            if (nameDictionary.TryGetValue(userLanguage, out result))
            {
                return result;
            }
            // No exact match: pick the entry whose language is closest to the user's

            int minRelatedness = -1;
            string bestValue = string.Empty;

            foreach (KeyValuePair<XmlLanguage, string> pair in nameDictionary)
            {
                int relatedness = GetRelatedness(pair.Key, userLanguage);
                // Starting at -1 lets the first entry win even at relatedness 0, so a non-empty
                // dictionary always yields a name; ties keep the earlier entry. An empty
                // dictionary returns string.Empty.
                if (relatedness > minRelatedness)
                {
                    minRelatedness = relatedness;
                    bestValue = pair.Value;
                }
            }
            return bestValue;
        }

        public static string GetDisplayName(IDictionary<CultureInfo, string> nameDictionary)
        {
            string result;
            if (nameDictionary.TryGetValue(CultureInfo.CurrentUICulture, out result))
            {
                return result;
            }

            // No exact match: pick the entry whose culture is closest to the user's

            int minRelatedness = -1;
            string bestValue = string.Empty;
            XmlLanguage userLanguage = XmlLanguage.GetLanguage(CultureInfo.CurrentUICulture.IetfLanguageTag);
            foreach (KeyValuePair<CultureInfo, string> pair in nameDictionary)
            {
                int relatedness = GetRelatedness(XmlLanguage.GetLanguage(pair.Key.IetfLanguageTag), userLanguage);
                if (relatedness > minRelatedness)
                {
                    minRelatedness = relatedness;
                    bestValue = pair.Value;
                }
            }
            return bestValue;
        }

        // Compute how related 2 languages are
        // Returns 2 (most similar) if the key language is a wider range of the user's language (en and en-US)
        // Returns 1 if the languages share the primary language (en-US and en-GB)
        // Returns 0 (least similar) if languages are not related at all
        private static int GetRelatedness(XmlLanguage keyLang, XmlLanguage userLang)
        {
            try
            {
                CultureInfo keyCulture = CultureInfo.GetCultureInfoByIetfLanguageTag(keyLang.IetfLanguageTag);
                CultureInfo userCulture = CultureInfo.GetCultureInfoByIetfLanguageTag(userLang.IetfLanguageTag);
                // A specific user culture is widened to its parent, so user en-US is compared as
                // en and a key of en scores 2.
                if (!userCulture.IsNeutralCulture)
                {
                    userCulture = userCulture.Parent;
                }
                // Key "en" with user "en-US" matches by prefix and scores 2.
                if ((IsPrefixOf(keyLang.IetfLanguageTag, userLang.IetfLanguageTag))
                    || userCulture.Equals(keyCulture))
                {
                    return 2;
                }
                else if (IsPrefixOf(TrimSuffix(userLang.IetfLanguageTag), keyLang.IetfLanguageTag)
                    || userCulture.Equals(keyCulture.Parent))
                {
                    // User "en-US" trims to "en", which prefixes key "en-GB", so it scores 1.
                    return 1;
                }
            }
            catch (ArgumentException) { }
            // Unknown tags make the culture lookup throw an ArgumentException subtype; such keys
            // count as unrelated.
            return 0;
        }

        // en-US => en
        private static string TrimSuffix(string tag)
        {
            int lastDashIndex = tag.LastIndexOf('-');
            // Requiring index > 0 keeps a tag with no dash, or one starting with a dash, whole;
            // "zh-Hant-TW" becomes "zh-Hant".
            if (lastDashIndex > 0)
            {
                return tag.Substring(0, lastDashIndex);
            }
            return tag;
        }

        // Verifies that prefix matches tag and that the next character in tag is a '-'
        private static bool IsPrefixOf(string prefix, string tag)
        {
            // The length check guards the index; equal tags return false, and "en" is not a prefix
            // of "eng".
            return prefix.Length < tag.Length && tag[prefix.Length] == '-'
                && string.CompareOrdinal(prefix, 0, tag, 0, prefix.Length) == 0;
        }
    }
}
