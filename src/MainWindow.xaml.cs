using GeoUK;
using GeoUK.Coordinates;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Globalization;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;


namespace CoordinateConverter_WPF
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        //As advised by the GeoUK Library for best accuracy always convert between OsGB36 cartesian and WGS-84 cartesian 
        //Before converting to lat and long.

        //Instantiate the objects for the conversion
        GeoUK.Ellipsoids.Airy1830 airy1830 = new GeoUK.Ellipsoids.Airy1830();
        GeoUK.Projections.BritishNationalGrid bng = new GeoUK.Projections.BritishNationalGrid();
        GeoUK.Ellipsoids.Wgs84 wgs = new GeoUK.Ellipsoids.Wgs84();


        string clipboardText;
        List<string> eastingsAndNorthingsList = new List<string>();



        //https://docs.microsoft.com/en-us/dotnet/framework/wpf/app-development/walkthrough-clipboard-functionality
        public MainWindow()
        {
            

            //Load the xaml file
            InitializeComponent();

            //convert lat-long to grey colour
            EastingsAndNorthings.Foreground = new SolidColorBrush(Color.FromArgb(255, 180, 180, 180));
            LatsandLongs.Foreground = new SolidColorBrush(Color.FromArgb(255, 180, 180, 180));

            //Add the event to handle the paste
            DataObject.AddPastingHandler(EastingsAndNorthings, OnPaste);
        }

        //https://stackoverflow.com/questions/5710454/wpf-textbox-get-text-whenever-its-pasted-on-to
        private void OnPaste(object sender, DataObjectPastingEventArgs args)
        {
            //Get the text from the clipboard
            clipboardText = Clipboard.GetText();

            //Convert to a string list
            eastingsAndNorthingsList = clipboardText.Split('\n').ToList();

            //Display a warning that max number of lines is set to 1000
            //Or remove the warning text
            if (eastingsAndNorthingsList.Count > 1000)
            {
                EastingsAndNorthingWarning.Text = "All " + eastingsAndNorthingsList.Count + " lines will be converted. Only the first 1000 are shown.";
            }
            else
            {
                EastingsAndNorthingWarning.Text = "";
            }

            //Convert the first thousand to string and add to the textbox
            string tempstring = String.Join("\n", eastingsAndNorthingsList.GetRange(0, Math.Min(eastingsAndNorthingsList.Count, 1000)));
            EastingsAndNorthings.Text = tempstring;

            //Finally cancel the command
            args.CancelCommand();
        }

        //The converting takes seconds - so make it an async function
        //https://docs.microsoft.com/en-us/dotnet/csharp/programming-guide/concepts/async/
        async Task<LatitudeLongitude> EastingNorthingToLatLong(double easting, double northing)
        {

            // Grid coordinates are first placed on the Airy 1830 ellipsoid through the British
            // National Grid projection, then shifted to ETRS89 and read back on WGS84. Changing
            // the order or the ellipsoids moves every result.
            Cartesian controlPointCartesianOsgb36 = GeoUK.Convert.ToCartesian(airy1830, bng, new EastingNorthing(easting, northing));
            Cartesian controlPointCartesianEtrs89 = GeoUK.Transform.Osgb36ToEtrs89(controlPointCartesianOsgb36);
            LatitudeLongitude controlPointLatLong = GeoUK.Convert.ToLatitudeLongitude(wgs, controlPointCartesianEtrs89);

            return controlPointLatLong;


        }

        /// <summary>
        /// This reads eastingsAndNorthingsList, which only OnPaste fills. Text typed into the box
        /// is never converted. Clicking again while a run is active starts a second pass over the
        /// same list.
        /// </summary>
        async void doConversion()
        {

            //Create a lat long list for outputting to
            List<string> latLongList = new List<string>();

            //Create a progress count
            int progressCount = 0;
            // The maximum counts every line, including short, blank or unreadable ones that are
            // skipped. The bar therefore still reaches 100% even when fewer results are produced.
            progress.Maximum = eastingsAndNorthingsList.Count;
            progress.Minimum = 0;


            //Foreach string in the eastings and northings
            foreach (string eastingNorthing in eastingsAndNorthingsList)
            {
                //foreach string made up of (as an example 241535.000000,181462.000000)
                if (eastingNorthing.Length > 5)
                {
                    //Split into easting and northing
                    string[] eastingNorthingParts = eastingNorthing.Split(',');
                    // A line that is not two numbers is skipped like a short one. The numbers are
                    // read, and written below, with a point as the decimal separator whatever the
                    // machine's culture.
                    if (eastingNorthingParts.Length > 1
                        && double.TryParse(eastingNorthingParts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double easting)
                        && double.TryParse(eastingNorthingParts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double northing))
                    {
                        //Do the conversion
                        LatitudeLongitude latLong = await Task.Run(() =>
                        {
                            // Task.Run is given a lambda that returns a Task, so it unwraps to
                            // that inner task and await yields the LatitudeLongitude itself. The
                            // converter has no await inside, so all three GeoUK steps run on a pool
                            // thread and the UI stays responsive.
                            return EastingNorthingToLatLong(easting, northing);
                        });

                        //Add to a list - Output as 52.87455,-1.54782
                        latLongList.Add(latLong.Latitude.ToString(CultureInfo.InvariantCulture) + "," + latLong.Longitude.ToString(CultureInfo.InvariantCulture));
                    }
                }

                //Increment the progress
                progressCount++;

                //Only update the progressbar every 1000 iterations or just at the end.
                //This will speed up the conversion
                if (progressCount % 1000 == 0)
                {
                    progress.Value = progressCount;
                    progressCounter.Text = progressCount + "/" + eastingsAndNorthingsList.Count;
                }

            }

            //Set the progress bar to 100%
            progress.Value = progressCount;
            progressCounter.Text = progressCount + "/" + eastingsAndNorthingsList.Count;

            //Copy to clipboard for pasting to excel
            Clipboard.SetText(String.Join(Environment.NewLine, latLongList));

            MessageBox.Show("All " + latLongList.Count + " results have been copied to the clipboard");

            //Convert the first thousand to string and add to the textbox
            string tempstring = String.Join(Environment.NewLine, latLongList.GetRange(0, Math.Min(latLongList.Count, 1000)));
            LatsandLongs.Text = tempstring;
            LatsandLongs.Foreground = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));

            //Display a warning that max number of lines is set to 1000
            //Or remove the warning text
            if (latLongList.Count > 1000)
            {
                LatsAndLongsWarning.Text = "All " + latLongList.Count + " lines were converted and saved to the clipboard. The first 1000 are shown.";
            }
            else
            {
                LatsAndLongsWarning.Text = "";
            }
        }


        //Read the values into the function, and output a list of values
            
        //https://docs.microsoft.com/en-us/archive/msdn-magazine/2014/april/async-await-best-practices-in-asynchronous-programming#avoid-async-void
        private void ConvertButton_Click(object sender, RoutedEventArgs e)
        {

            doConversion();
        }

        //https://stackoverflow.com/questions/734061/open-products-site-in-browser-from-a-wpf-application
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Passing the URL as the file name opens it with the shell's default handler for the
            // link.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        //Handle the two extra info messages for eastings and northings and for latlongs
        private void EastingsAndNorthings_GotFocus(object sender, RoutedEventArgs e)
        {
            // Comparing against the placeholder string means any edit to it in the XAML must also
            // be made here and in LostFocus.
            if (EastingsAndNorthings.Text == "Paste comma-seperated Eastings and Northings here.")
            {
                EastingsAndNorthings.Text = "";
            }

            //Change the text colour to black
            EastingsAndNorthings.Foreground = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
        }

        private void LatsandLongs_GotFocus(object sender, RoutedEventArgs e)
        {
            if (LatsandLongs.Text == "Press convert and comma-seperated lats and longs will appear here.")
            {
                LatsandLongs.Text = "";
            }

            //Change the text colour to black
            LatsandLongs.Foreground = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
        }

        private void LatsandLongs_LostFocus(object sender, RoutedEventArgs e)
        {
            //Change the text back to grey
            if (LatsandLongs.Text.Length == 0)
            {
                LatsandLongs.Foreground = new SolidColorBrush(Color.FromArgb(255, 180, 180, 180));
                LatsandLongs.Text = "Press convert and comma-seperated lats and longs will appear here.";
            }
        }

        private void EastingsAndNorthings_LostFocus(object sender, RoutedEventArgs e)
        {
            //Change the text back to grey
            if (EastingsAndNorthings.Text.Length == 0)
            {
                EastingsAndNorthings.Foreground = new SolidColorBrush(Color.FromArgb(255, 180, 180, 180));
                EastingsAndNorthings.Text = "Paste comma-seperated Eastings and Northings here.";
            }

        }
    }
}
