/*
 * Lets the user pick a chart palette and keeps the choice, by name, in the SelectedPalette
 * dependency property. LoadPalettes fills m_oPalettes from App.GetPalettes and binds it to the
 * Selector control. A new SelectedPalette value reloads that list and selects the palette with
 * that name. A pick in the Selector writes the name back and re-raises SelectionChanged.
 * ChangeColor edits one color of a named palette and rebinds the list so the change appears.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;

using ComponentArt.Silverlight.DataVisualization;

namespace NORVATEC.AIMS.DigitalDashboard.Controls
{
    public partial class PaletteSelector : UserControl
    {
        #region Private Member Variables

        /// <summary>
        /// LoadPalettes refills this same instance, so Palettes and the Selector binding keep
        /// pointing at current data.
        /// </summary>
        private ObservableCollection<Palette> m_oPalettes = new ObservableCollection<Palette>();
        #endregion

        #region Constructor
        public PaletteSelector()
        {
            InitializeComponent();            
        }
        #endregion

        #region "Dependency Properties"
        /// <summary>
        /// The callback runs only when the stored name really changes, so assigning the current
        /// name again does not reload the list.
        /// </summary>
        public static readonly DependencyProperty SelectedPaletteProperty =
            DependencyProperty.Register("SelectedPalette", typeof(string), typeof(PaletteSelector),
            new PropertyMetadata(null, new PropertyChangedCallback(OnSelectedPaletteChanged)));
        #endregion

        #region Events

        public event SelectionChangedEventHandler SelectionChanged;

        #endregion

        #region Event Handlers

        /// <summary>
        /// A null SelectedItem, or one that is not a Palette, is ignored and leaves SelectedPalette
        /// unchanged. Otherwise the name is stored before the event is re-raised, so handlers
        /// already see the new value.
        /// </summary>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Palette oPalette = Selector.SelectedItem as Palette;

            if (oPalette != null)
            {
                SelectedPalette = oPalette.PaletteName;

                if (SelectionChanged != null)
                {
                    SelectionChanged(this, new SelectionChangedEventArgs(e.RoutedEvent, e.RemovedItems, e.AddedItems));
                }
            }
        }

        private static void OnSelectedPaletteChanged(DependencyObject oObject, DependencyPropertyChangedEventArgs e)
        {
            PaletteSelector oControl = oObject as PaletteSelector;
            oControl.LoadPalettes();

            string sPaletteName = e.NewValue as string;

            // If no palette has this name, SingleOrDefault returns null and the current selection
            // stays. If two palettes share the name, it throws.
            Palette oPalette = oControl.m_oPalettes.SingleOrDefault<Palette>(row => row.PaletteName == sPaletteName);

            if (oPalette != null)
            {
                oControl.Selector.SelectedItem = oPalette;
            }
        }
        #endregion

        #region Public Properties

        public void LoadPalettes()
        {
            m_oPalettes.Clear();

            foreach (Palette oPalette in App.GetPalettes())
            {
                m_oPalettes.Add(oPalette);
            }

            Selector.ItemsSource = m_oPalettes;

        }

        public void ChangeColor(string sPaletteName, int iIndex, Color oColor)
        {
            // First update the color
            Palette oPalette = Palettes.SingleOrDefault<Palette>(row => row.PaletteName == sPaletteName);

            if (oPalette != null)
            {
                oPalette.ChartingDataPoints12[iIndex] = oColor;
            }

            // Setting ItemsSource to null drops the selection, so the index is saved here and
            // restored after the rebind. The restore relies on the list order being unchanged.
            int iSelectedIndex = Selector.SelectedIndex;

            // This is a ugly way to get the data binding working, but I could not find a better way
            Selector.ItemsSource = null;
            Selector.ItemsSource = m_oPalettes;
            Selector.SelectedIndex = iSelectedIndex;
        }

        public string SelectedPalette
        {
            get { return (string)GetValue(SelectedPaletteProperty); }
            set { SetValue(SelectedPaletteProperty, value); }
        }

        public ObservableCollection<Palette> Palettes
        {
            get { return m_oPalettes; }
        }
        #endregion
    }
}
