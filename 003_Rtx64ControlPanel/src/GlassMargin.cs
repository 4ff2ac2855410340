/*
 * Wraps a native MARGINS value holding left, top, right and bottom widths so it can be set from
 * markup. The attached TypeConverter turns strings into instances, and ToString writes the same
 * comma-separated form back.
 */
using System.ComponentModel;

namespace Rtx64ControlPanel    
{
    using System.Windows.Controls;
    using System.Windows;
    using System.Windows.Interop;
    using System.ComponentModel;

    using IntervalZero.RTX64.Applications.Controls;

    [TypeConverter(typeof(GlassMarginConverter))]
    public class GlassMargin
    {
        public GlassMargin()
        {
            Margin = new MARGINS();
        }

        public GlassMargin(int left, int top, int right, int bottom)
        {
            Margin = new MARGINS()
            {
                CxLeftWidth = left,
                CyTopHeight = top,
                CxRightWidth = right,
                CyBottomHeight = bottom,
            };
        }

        public override string ToString()
        {
            // Output order is left, top, right, bottom; margins of 0, 30, 0, 0 give "0,30,0,0",
            // which the converter parses back to the same values.
            return string.Format("{0},{1},{2},{3}", Margin.CxLeftWidth, Margin.CyTopHeight, Margin.CxRightWidth, Margin.CyBottomHeight);
        }

        internal MARGINS Margin
        {
            get;
            set;
        }
    }
}
