/*
 * Time units as bit flags so several can be combined, one bit each from Decade at 0x01 up to
 * Millennium at 0x800.
 */
using System;
using System.Windows;

namespace ComponentArt.Silverlight.DataVisualization.Common
{
    [Flags]
    public enum TimeUnit
    {
        /// <summary>
        /// Root, Unspecified and None all equal 0, meaning no unit bit is set, so HasFlag with any
        /// of them is always true.
        /// </summary>
        Root         = 0x00,
        Unspecified  = 0x00,
        None         = 0x00,
        Decade       = 0x01,
        Year         = 0x02,
        Quarter      = 0x04,
        Month        = 0x08,
        Week         = 0x10,
        Day          = 0x20,
        Hour         = 0x40,
        Minute       = 0x80,
        Second       = 0x100,
        Millisecond = 0x200,
        Microsecond = 0x400,
        Millennium  = 0x800,
    }
}
