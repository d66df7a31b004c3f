using Windows.ApplicationModel.Activation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace SudokuWin8
{
    /// <summary>
    /// The application: it starts on MainPage.
    /// </summary>
    sealed partial class App : Application
    {
        public App()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Invoked when the player launches the app: shows MainPage in a new frame and activates
        /// the window.
        /// </summary>
        protected override void OnLaunched(LaunchActivatedEventArgs args)
        {
            Frame rootFrame = new Frame();
            rootFrame.Navigate(typeof(MainPage));
            Window.Current.Content = rootFrame;
            Window.Current.Activate();
        }
    }
}
