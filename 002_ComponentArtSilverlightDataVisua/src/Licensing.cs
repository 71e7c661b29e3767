/*
 * Decides whether a control should carry an unlicensed-use watermark and, if so, lays one over it
 * in a popup. VerifyLicense skips the check in design mode, for an application whose type name
 * matches the demo pattern, and when the application manifest lists a specific dashboard assembly.
 * Otherwise it maps the control's namespace to a product key and asks LicenseProvider. ShowWarning
 * waits, through SizeChanged, until the control has a size. Every popup it opens goes into the
 * shared static list with the control in Tag, so the Unloaded handler can find, close and dispose
 * it.
 */
using System.Collections.Generic;
using System.Windows;
using System.IO;
using System.ComponentModel;
using ComponentArt.Silverlight.DataVisualization.Common;
using ComponentArt.Silverlight.DataVisualization.Utils;
using System.Windows.Media;
using System.Windows.Controls;
using System;

namespace ComponentArt.Silverlight.DataVisualization
{
    public class Licensing
    {
        /// <summary>
        /// Maps the last segment of a control's namespace to the identifier string that is passed,
        /// as a Guid, to the license check.
        /// </summary>
        static Dictionary<string, string> _productGuids;
        /// <summary>
        /// Open watermark popups; each carries its owning control in Tag, which control_Unloaded
        /// matches by reference.
        /// </summary>
        static List<CommonPopup> _popups;

        static Licensing()
        {
            _productGuids = new Dictionary<string, string>()
		    {
			    { "Charting", "20fb6c72-5c8c-4f0b-a1b0-b1811e19e590" },
			    { "Gauges", "8d55c6ff-b19f-4bdf-9e61-76031c925c8e" },
			    { "DataGrids", "6a619678-ce62-42d9-8923-efde5c4e11f7" },
			    { "Mapping", "fe0b4035-f200-4423-a6a5-20af28ba1064" },	
			    { "TimeNavigator", "73b16f32-27d0-443c-8bff-0a75bd102300" },
			    { "CalcEngine", "d74c058d-7300-4824-8ad9-2827b4d87e16" }	
		    };

            _popups = new List<CommonPopup>();
        }

        static System.Guid GetGuidForControl(object control)
        {
            string ns = control.GetType().Namespace;
            // Takes the text after the final dot, so a namespace ending in ".Gauges" yields
            // "Gauges". A segment missing from the table makes the dictionary lookup below throw
            // KeyNotFoundException.
            string productName = ns.Substring(ns.LastIndexOf('.') + 1);

            return new System.Guid(_productGuids[productName]);
        }

        static UIElement ShowWarning(FrameworkElement control)
        {
            // A control that is not yet laid out has no size to place the overlay against. The
            // method subscribes to SizeChanged and returns null, and control_SizeChanged
            // unsubscribes and retries. Only both sizes being zero defers.
            if (control.ActualHeight == 0 && control.ActualWidth == 0)
            {
                control.SizeChanged += control_SizeChanged;
                return null;
            }

            CommonPopup popup = new CommonPopup();
            popup.IsHitTestVisible = false;
            // Controls at least 318 wide get the large image; narrower ones get the small one.
            string imgName = control.ActualWidth >= 318d ? "watermark-large" : "watermark-small";
            ImageSourceConverter converter = new ImageSourceConverter();
            Image img = new Image() { Stretch = Stretch.None, VerticalAlignment = System.Windows.VerticalAlignment.Center, HorizontalAlignment = System.Windows.HorizontalAlignment.Center };
            // A failed image load is swallowed, leaving an empty Image instead of stopping the
            // control.
            try
            {
                img.Source = converter.ConvertFromString("/ComponentArt.Silverlight.DataVisualization.Common;component/Assets/images/" + imgName + ".png") as ImageSource;
            }
            catch { }

            Grid g = new Grid() { IsHitTestVisible = false };
            // The overlay is never smaller than 44 by 74, even over a smaller control.
            g.Width = Math.Max(44, control.ActualWidth);
            g.Height = Math.Max(74, control.ActualHeight);            
            g.Children.Add(img);

            UIElement root = Visual.RootVisual(control);
            // Places the popup at the control's top-left corner in root coordinates, falling back
            // to 0,0 when no root visual is found.
            Point offset = root == null ? new Point(0, 0) : control.TransformToVisual(root).Transform(new Point(0, 0));
            popup.HorizontalOffset = offset.X;
            popup.VerticalOffset = offset.Y;
            popup.Child = g;
            popup.IsOpen = true;
            popup.Tag = control;
            // Unloading the control later closes and disposes this popup through control_Unloaded.
            control.Unloaded += control_Unloaded;
            _popups.Add(popup);

            return popup;
        }

        static void control_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var control = sender as FrameworkElement;
            // Unsubscribing first makes this a one-shot retry; if both sizes are still zero,
            // ShowWarning subscribes again.
            control.SizeChanged -= control_SizeChanged;            
            ShowWarning(control);
        }

        static void control_Unloaded(object sender, RoutedEventArgs e)
        {
            System.Windows.FrameworkElement control = sender as System.Windows.FrameworkElement;
            control.Unloaded -= control_Unloaded;
            // Stops at the first popup whose Tag is this control, closing it before Dispose.
            for (int i = 0; i < _popups.Count; i++)
            {
                if (_popups[i].Tag == sender)
                {
                    CommonPopup popup = _popups[i];
                    _popups.RemoveAt(i);
                    popup.IsOpen = false;
                    popup.Dispose();
                    break;
                }
            }
        }

        /// <summary>
        /// Verifies that a control has a valid license and shows a warning watermark if not
        /// </summary>
        public static void VerifyLicense(FrameworkElement control)
        {
            // The one-argument form checks at the InTrial level.
            VerifyLicense(control, LicenseLevel.InTrial);
        }

        public static void VerifyLicense(FrameworkElement control, LicenseLevel level)
        {
            if (DesignerProperties.GetIsInDesignMode(control))
            {
                // Don't clutter the designer with warnings
                return;
            }
            // Matches an application class whose full name starts with the library's root prefix
            // and contains ".Demos".
            if (Application.Current != null && Application.Current.GetType().FullName.StartsWith("ComponentArt.") && Application.Current.GetType().FullName.Contains(".Demos"))
            {
                return;
            }

            string dashComponent = @"<AssemblyPart x:Name=""ComponentArt.DashboardServer.Silverlight.Common"" Source=""ComponentArt.DashboardServer.Silverlight.Common.dll"" />";
            try
            {
                // Reads AppManifest.xaml from the application package. A missing resource or a
                // read failure is swallowed by the catch below, and the license check goes on.
                var resourceStream = Application.GetResourceStream(new Uri("AppManifest.xaml", UriKind.Relative));
                using (var sr = new StreamReader(resourceStream.Stream))
                {
                    string manifest = sr.ReadToEnd();
                    // The test is an exact substring match on the whole AssemblyPart element, so a
                    // different attribute order or spacing does not match.
                    if (manifest != null && manifest.Contains(dashComponent))
                    {
                        return;
                    }
                }
            }
            catch { }

            // Only an unlicensed result shows the overlay, and the popup returned by ShowWarning
            // is not kept here.
            bool isLicensed = LicenseProvider.IsLicensed(GetGuidForControl(control), level);
            if (!isLicensed)
            {
                ShowWarning(control);
            }
        }
    }
}
