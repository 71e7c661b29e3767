/*
 * Resolves a theme name for a control and replaces its merged resources with a XAML dictionary
 * from a Themes folder. UpdateTheme fills in a missing theme or variant from the nearest themable
 * ancestor, then calls ApplyTheme. ApplyTheme themes descendants first through
 * UpdateThemeChildren, then loads the control's own dictionary. File lookups fall back from accent
 * to standard to default names, and paths that failed are cached so later calls skip them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace ComponentArt.Silverlight.DataVisualization
{
    public class Theming
    {
        /// <summary>
        /// Keys are hashes of namespace plus file name; the shown code only adds entries and never
        /// removes them.
        /// </summary>
        private static Dictionary<int, bool> ResourcesNotFound = new Dictionary<int, bool>();
        public static void ApplyTheme(FrameworkElement control, string theme, ThemeVariant variant)
        {
            // Null, empty and "BlackIce" all resolve to the "Default" file names.
            if (theme == null || theme == "" || theme == "BlackIce")
            {
                theme = "Default";
            }

            ResourceDictionary ApplyResources = null;
            // A value with a slash is treated as a dictionary URI. If setting Source throws,
            // LoadDictionary is not reached and the existing resources stay. Children are not
            // re-themed on this path.
            if (theme.Contains("/"))
            {
                try
                {
                    ApplyResources = new ResourceDictionary();
                    ApplyResources.Source = new Uri(theme);
                    LoadDictionary(control, ApplyResources);
                }
                catch
                { }
                return;
            }
            // Descendants are themed before this control's dictionary loads. Each themable child
            // resolves its own theme and variant.
            UpdateThemeChildren(control);
            Type ControlType = control.GetType();
            string ControlName = ControlType.Name;

            if (variant == ThemeVariant.Accent)
            {
                // For example, a control of type Chart with theme "Glass" and Accent tries
                // "Chart_Glass_Accent.xaml", then "Chart_Glass.xaml", then "Chart_Default.xaml".
                string AccentResourceName = ControlName + "_" + theme + "_Accent.xaml";
                ApplyResources = GetStandardThemeResourceDictionary(control, AccentResourceName);
            }

            if (ApplyResources == null)
            {
                string ResourceName = ControlName + "_" + theme + ".xaml";
                ApplyResources = GetStandardThemeResourceDictionary(control, ResourceName);
            }

            if (ApplyResources == null)
            {
                string ResourceName = ControlName + "_" + "Default.xaml";
                ApplyResources = GetStandardThemeResourceDictionary(control, ResourceName);
            }

            if (ApplyResources == null)
            {
                // When no file resolves, the control is left with no merged dictionaries.
                control.Resources.MergedDictionaries.Clear();
                return;
            }

            LoadDictionary(control, ApplyResources);
        }

        public static string[] GetThemeNames()
        {
            return new[] { "BlackIce", "ArcticWhite", "Glass", "SharePoint", "Metro" };
        }

        public static void UpdateTheme(IThemable control)
        {
            string parentTheme = control.Theme;
            ThemeVariant? parentThemeVariant = control.ThemeVariant;

            var themeNames = GetThemeNames();
            // Only ancestors whose Theme is in the list are inherited from, so an ancestor with a
            // URI theme is passed over.
            if (themeNames != null && string.IsNullOrEmpty(parentTheme))
            {
                for (DependencyObject parent = VisualTreeHelper.GetParent((control as DependencyObject)); parent != null; parent = VisualTreeHelper.GetParent(parent))
                {
                    if (parent is IThemable && themeNames.Contains((parent as IThemable).Theme))
                    {
                        parentTheme = (parent as IThemable).Theme;
                        break;
                    }
                }
            }
            if (!parentThemeVariant.HasValue)
            {
                // The first ancestor with a variant wins; without one, ApplyTheme gets Standard.
                for (DependencyObject parent = VisualTreeHelper.GetParent((control as DependencyObject)); parent != null; parent = VisualTreeHelper.GetParent(parent))
                {
                    if ((parent as IThemable) != null)
                    {
                        if ((parent as IThemable).ThemeVariant.HasValue)
                        {
                            parentThemeVariant = (parent as IThemable).ThemeVariant;
                            break;
                        }
                    }
                }
            }

            ApplyTheme((control as FrameworkElement), parentTheme, parentThemeVariant.HasValue ? parentThemeVariant.Value : ThemeVariant.Standard);
        }

        private static ResourceDictionary GetStandardThemeResourceDictionary(object control, string resourceName)
        {
            ResourceDictionary rd = new ResourceDictionary();
            string Namespace = control.GetType().Namespace;
            if (ResourcesNotFound.ContainsKey((Namespace + resourceName).GetHashCode()))
            {
                return null;
            }
            try
            {
                // The namespace doubles as the assembly name, giving for example
                // "/Ns;component/Themes/Chart_Glass.xaml". Only an exception from setting Source
                // marks the name as missing.
                rd.Source = new Uri(@"/" + Namespace + @";component/Themes/" + resourceName, UriKind.Relative);
            }
            catch (Exception)
            {
                ResourcesNotFound.Add((Namespace + resourceName).GetHashCode(), true);
                return null;
            }

            return rd;
        }

        private static void LoadDictionary(FrameworkElement control, ResourceDictionary dict)
        {
            // Clearing first keeps exactly one merged dictionary, so resources from a previous
            // theme do not linger.
            control.Resources.MergedDictionaries.Clear();
            control.Resources.MergedDictionaries.Add(dict);
        }

        private static void UpdateThemeChildren(DependencyObject control)
        {
            for (int ChildIndex = 0, ChildCount = VisualTreeHelper.GetChildrenCount(control); ChildIndex < ChildCount; ChildIndex++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(control, ChildIndex);
                // Recursion stops at a themable child, because its UpdateTheme call walks that
                // child's subtree itself.
                if (child is IThemable)
                {
                    UpdateTheme(child as IThemable);
                }
                else
                {
                    UpdateThemeChildren(child);
                }
            }
        }
    }
}
