/*
 * Exposes the installed system font families as a bindable list, filled once at construction.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace White_Monitor_1._0
{
    public class FontWindowViewModel
    {
        public IEnumerable<FontFamily> FontList { get; set; }

        public FontWindowViewModel()
        {
            this.FontList = Fonts.SystemFontFamilies;
        }
    }
}
