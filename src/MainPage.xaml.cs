/*
 * Hosts the game board and connects the window's surrounding controls to it. The constructor
 * registers two handlers on the Settings pane, and each adds one command when the pane asks for
 * them. One command opens the privacy policy page, and the other shows an instructions popup
 * against the right edge. The constructor also passes the page's app bar to GameBoard, whose
 * buttons start a new game at a chosen difficulty, reset the game or reset best times. Key presses
 * on the page are forwarded to GameBoard unchanged.
 */
using SudokuWin8.Classes;
using System;
using Windows.ApplicationModel.Core;
using Windows.ApplicationModel.DataTransfer;
using Windows.Foundation;
using Windows.Storage;
using Windows.UI;
using Windows.UI.ApplicationSettings;
using Windows.UI.Core;
using Windows.UI.Popups;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using Windows.UI.Xaml.Shapes;

// The Blank Page item template is documented at http://go.microsoft.com/fwlink/?LinkId=234238

namespace SudokuWin8
{
    public sealed partial class MainPage : Page
    {
        public MainPage()
        {
            this.InitializeComponent();

            // CommandsRequested is raised each time the Settings pane opens, so each handler adds
            // its command again on every opening.
            SettingsPane.GetForCurrentView().CommandsRequested += ShowPrivacyPolicy;
            SettingsPane.GetForCurrentView().CommandsRequested += ShowInstructions;

            // Must come after InitializeComponent, which creates both GameBoard and appBar from
            // the page's XAML.
            GameBoard.appBar = appBar;
        }

        private void ShowPrivacyPolicy(SettingsPane sender, SettingsPaneCommandsRequestedEventArgs args)
        {
            // The first argument is the command id and the second the label shown in the pane. The
            // lambda runs when the user picks the entry.
            SettingsCommand cmd = new SettingsCommand(
                "privacyPolicy",
                "Privacy Policy",
                (uiCommand) =>
                {
                    LaunchPrivacyPolicyUrl();
                });

            args.Request.ApplicationCommands.Add(cmd);
        }

        private void ShowInstructions(SettingsPane sender, SettingsPaneCommandsRequestedEventArgs args)
        {
            SettingsCommand cmd = new SettingsCommand(
                "instructions",
                "Instructions",
                (uiCommand) =>
                {
                    LaunchInstructions();
                });

            args.Request.ApplicationCommands.Add(cmd);
        }

        /// <summary>
        /// Opens the page with the default handler for the URI. Because the method is async void,
        /// the Settings command callback returns before the launch finishes.
        /// </summary>
        private async void LaunchPrivacyPolicyUrl()
        {
            Uri privacyPolicyUri = new Uri("http://www.sample-apps.example/privacy.html");
            await Windows.System.Launcher.LaunchUriAsync(privacyPolicyUri);
        }

        private void LaunchInstructions()
        {
            // The IsOpen check keeps a repeated request from resizing a popup that is already
            // showing.
            if (!InstructionsPopup.IsOpen)
            {
                // The popup is 646 units wide and as tall as the window, offset from the left by
                // the remaining width so that its right edge meets the window's. A 1366-wide
                // window gives an offset of 720.
                RootPopupBorder.Width = 646;
                RootPopupBorder.Height = Window.Current.Bounds.Height;
                InstructionsPopup.HorizontalOffset = Window.Current.Bounds.Width-646;
                InstructionsPopup.IsOpen = true;
            }
        }

        private void ResetGame_Tapped(object sender, TappedRoutedEventArgs e)
        {
            GameBoard.ResetGame();
            // Closes the app bar once a choice is made; ResetTimes below leaves it open.
            appBar.IsOpen = false;
        }

        private void ResetTimes_Tapped(object sender, TappedRoutedEventArgs e)
        {
            GameBoard.ResetBestTimes();
        }

        private void EasyGame_Tapped(object sender, TappedRoutedEventArgs e)
        {
            // Each difficulty button starts a new game through InitGame and then closes the app
            // bar.
            GameBoard.InitGame(SudokuSeed.EnumDifficulty.Easy);
            appBar.IsOpen = false;
        }

        private void MediumGame_Tapped(object sender, TappedRoutedEventArgs e)
        {
            GameBoard.InitGame(SudokuSeed.EnumDifficulty.Medium);
            appBar.IsOpen = false;
        }

        private void HardGame_Tapped(object sender, TappedRoutedEventArgs e)
        {
            GameBoard.InitGame(SudokuSeed.EnumDifficulty.Hard);
            appBar.IsOpen = false;
        }

        private void ExtraHardGame_Tapped(object sender, TappedRoutedEventArgs e)
        {
            GameBoard.InitGame(SudokuSeed.EnumDifficulty.ExtraHard);
            appBar.IsOpen = false;
        }

        /// <summary>
        /// Invoked when this page is about to be displayed in a Frame.
        /// </summary>
        /// <param name="e">Event data that describes how this page was reached.  The Parameter
        /// property is typically used to configure the page.</param>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            Window.Current.CoreWindow.PointerCursor = new CoreCursor(CoreCursorType.Arrow, 2); //reset cursor after game finished
            base.OnNavigatedFrom(e);
        }

        private void Page_KeyUp(object sender, KeyRoutedEventArgs e)
        {
            // Key events go to GameBoard as received; the page does no filtering of its own.
            GameBoard.ProcessKeyUp(e);
        }

        private void Page_KeyDown(object sender, KeyRoutedEventArgs e)
        {
            GameBoard.ProcessKeyDown(e);
        }
    }







}
