/*
 * Lets the user pick a palette, edit its twelve colors through twelve ColorSelector controls, and
 * add or delete palettes. OnLoaded loads the palettes and selects the first one. Selecting a
 * palette copies its twelve colors into the selectors, and each selector change writes its color
 * back to the selected palette by index. OK and Cancel only set DialogResult.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NORVATEC.AIMS.DigitalDashboard.Controls;

namespace NORVATEC.AIMS.DigitalDashboard
{
    public partial class PaletteEditor : ChildWindow
    {
        public PaletteEditor()
        {
            this.InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Palette.LoadPalettes();

            if (Palette.Palettes.Count > 0)
            {
                Palette.SelectedPalette = string.Empty; // this is necessary for the next line to cause the event
                // Clearing the name first means this assignment is a change even when the first
                // palette was already selected, so its colors are loaded.
                Palette.SelectedPalette = Palette.Palettes[0].PaletteName;
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void OnSelectionChangedPalette(object sender, SelectionChangedEventArgs e)
        {
            // A duplicate palette name makes SingleOrDefault throw; no match, such as the empty
            // name set in OnLoaded, leaves the selectors as they are.
            var row = Palette.Palettes.SingleOrDefault(p => p.PaletteName == Palette.SelectedPalette);
            if (row != null)
            {
                // update UI based upon selected palette
                Color1.SelectedColor = row.ChartingDataPoints12[0].ToString();
                // Slots 0 to 11 are read, so a palette with fewer than twelve points throws here.
                // A selector keeps its previous pick when no ColorConstants entry has the same
                // string.
                Color2.SelectedColor = row.ChartingDataPoints12[1].ToString();
                Color3.SelectedColor = row.ChartingDataPoints12[2].ToString();
                Color4.SelectedColor = row.ChartingDataPoints12[3].ToString();
                Color5.SelectedColor = row.ChartingDataPoints12[4].ToString();
                Color6.SelectedColor = row.ChartingDataPoints12[5].ToString();
                Color7.SelectedColor = row.ChartingDataPoints12[6].ToString();
                Color8.SelectedColor = row.ChartingDataPoints12[7].ToString();
                Color9.SelectedColor = row.ChartingDataPoints12[8].ToString();
                Color10.SelectedColor = row.ChartingDataPoints12[9].ToString();
                Color11.SelectedColor = row.ChartingDataPoints12[10].ToString();
                Color12.SelectedColor = row.ChartingDataPoints12[11].ToString();
            }
        }

        private void OnDelete(object sender, RoutedEventArgs e)
        {
            // Keeps at least one palette, so OnLoaded and the reselect below always find a first
            // entry.
            if (Palette.Palettes.Count > 1) // only delete a palette if it's not the last one
            {
                var v = MessageBox.Show("Are you sure you want to delete this palette? Any charts that use this palette will default to another palette.", "Confirm Deletion", MessageBoxButton.OKCancel);
                if (v == MessageBoxResult.OK)
                {
                    App.DeletePalette(Palette.SelectedPalette);

                    // reload
                    Palette.LoadPalettes();
                    if (Palette.Palettes.Count > 0)
                    {
                        // The deleted name is gone, so the first remaining palette's name differs
                        // from the current selection and its colors are loaded.
                        Palette.SelectedPalette = Palette.Palettes[0].PaletteName;
                    }
                }
            }
            else // it's the last palette
            {
                MessageBox.Show("The selected palette is the only one that exists so it cannot be deleted.", "Last Palette Warning", MessageBoxButton.OK);
            }
        }

        private void OnAdd(object sender, RoutedEventArgs e)
        {
            // CreatePalette returns the new palette's name; the reload must run first so that name
            // is in Palettes when it is selected.
            string sPalette = App.CreatePalette();

            // reload
            Palette.LoadPalettes();
            Palette.SelectedPalette = sPalette;
        }

        private void OnSelectionChangedColor(object sender, SelectionChangedEventArgs e)
        {
            var colorSelector = sender as ColorSelector;

            // get color index from the selector name
            int i = 0;
            // Maps "Color1" to "Color12" to slots 0 to 11, for example "Color7" to slot 6; any
            // other name leaves i at 0, so slot 0 is written.
            switch (colorSelector.Name)
            {
                case "Color1":
                    i = 0;
                    break;
                case "Color2":
                    i = 1;
                    break;
                case "Color3":
                    i = 2;
                    break;
                case "Color4":
                    i = 3;
                    break;
                case "Color5":
                    i = 4;
                    break;
                case "Color6":
                    i = 5;
                    break;
                case "Color7":
                    i = 6;
                    break;
                case "Color8":
                    i = 7;
                    break;
                case "Color9":
                    i = 8;
                    break;
                case "Color10":
                    i = 9;
                    break;
                case "Color11":
                    i = 10;
                    break;
                case "Color12":
                    i = 11;
                    break;

            }

            // update palette
            Palette.ChangeColor(Palette.SelectedPalette, i, ColorConstants.GetColor(colorSelector.SelectedColor));
        }
                
    }
}
