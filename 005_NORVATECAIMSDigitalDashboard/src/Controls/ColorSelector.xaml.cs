/*
 * Lists every color exposed as a property of ColorConstants as a pickable item and keeps the
 * string SelectedColor dependency property in step with the list's selection. The constructor
 * reads each property by reflection and builds a ColorItem holding a spaced display name, the
 * color's string form, the Color itself and its HSB value. Setting SelectedColor finds the item
 * with the same string and selects it. Picking an item writes its string back to SelectedColor and
 * re-raises SelectionChanged from this control.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Reflection;

namespace NORVATEC.AIMS.DigitalDashboard.Controls
{
    public partial class ColorSelector : UserControl
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
          "SelectedColor",
          typeof(string),
          typeof(ColorSelector),
          new PropertyMetadata(null, new PropertyChangedCallback(OnSelectedColorChanged)));

        public ObservableCollection<ColorItem> Items = new ObservableCollection<ColorItem>();

        public ColorSelector()
        {
            InitializeComponent();

            // Puts a space before a capital that follows a lowercase letter, or before a capital
            // that starts a new word after other characters, so "AliceBlue" becomes "Alice Blue"
            // and "ABCDef" becomes "ABC Def".
            Regex r = new Regex("(?<=[a-z])(?<x>[A-Z])|(?<=.)(?<x>[A-Z])(?=[a-z])");

            // create a list of all the Colors in our collection
            ColorConstants o = new ColorConstants();

            // Every public property is unboxed to Color below, so a property of any other type
            // would throw InvalidCastException here.
            PropertyInfo[] pi = o.GetType().GetProperties();
            foreach (PropertyInfo p in pi)
            {
                ColorItem item = new ColorItem();
                item.Name = r.Replace(p.Name, " ${x}");
                item.Color = ((Color)p.GetValue(o, null)).ToString();
                item.RGB = (Color)p.GetValue(o, null);
                item.HSB = HSBColor.FromColor((Color)p.GetValue(o, null));
                Items.Add(item);
            }

            // Two orderby clauses chain as two stable sorts, so saturation is the primary key and
            // hue only orders colors with equal saturation.
            Selector.ItemsSource = (from row in Items
                        orderby row.HSB.H
                        orderby row.HSB.S
                        select row) ;
        }

        public string SelectedColor
        {
            get { return (string)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        private static void OnSelectedColorChanged(DependencyObject oObject, DependencyPropertyChangedEventArgs e)
        {
            ColorSelector selector = oObject as ColorSelector;

            string sColor = e.NewValue as string;
            // Matching is by the exact string form, so a value with no matching item leaves the
            // current selection alone, and two constants with the same color would make
            // SingleOrDefault throw.
            ColorItem select = selector.Items.SingleOrDefault(row => row.Color.ToString() == sColor);

            if (select != null)
            {
                selector.Selector.SelectedItem = select;
            }
        }

        public event SelectionChangedEventHandler SelectionChanged;
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var v = Selector.SelectedItem as ColorItem;
            if (v != null)
            {
                // This write goes through OnSelectedColorChanged, which selects the same item
                // again, so the selection does not move.
                SelectedColor = v.Color.ToString();

                // bubble up the selection change event
                if (this.SelectionChanged != null)
                {
                    // Re-raised with this control as sender, so handlers can read the selector's
                    // Name and SelectedColor.
                    this.SelectionChanged(this, new SelectionChangedEventArgs(e.RoutedEvent, e.RemovedItems, e.AddedItems));
                }
            }
        }

    }
}
