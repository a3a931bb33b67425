 /*
  * Gives bindings a readable font name: the family name in the converter culture's language, or
  * the family's Source when there is none. Converting back is not supported.
  */
 using System;
 using System.Windows.Data;
 using System.Windows.Markup;
 using System.Windows.Media;
 using System.Linq;
 using System.Globalization;

namespace White_Monitor_1._0
{
    public class FontFamilyToNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var f = value as FontFamily;
            var currentLang = XmlLanguage.GetLanguage(culture.IetfLanguageTag);
            // With no matching language key, FirstOrDefault yields a default pair whose Value is
            // null, so the ?? falls back to Source.
            var currentName = f.FamilyNames.FirstOrDefault(o => o.Key == currentLang).Value;
            return currentName ?? f.Source;
        }
 
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
