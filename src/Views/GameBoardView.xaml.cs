using SudokuWin8.Classes;
using SudokuWin8.ViewModels;
using System;
using Windows.ApplicationModel.Resources;
using Windows.Storage;
using Windows.System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;

namespace SudokuWin8.Views
{
    /// <summary>
    /// The board of one game: the 81 cell buttons, the clock, the best time and the theme, shown
    /// through a GameBoardViewModel set as the DataContext.
    /// </summary>
    public sealed partial class GameBoardView : UserControl
    {
        /// <summary>
        /// The page's app bar, set by MainPage. A won game opens it, so a new game is one tap away.
        /// </summary>
        public AppBar appBar;

        #region Private Members

        private GameBoardViewModel viewModel;
        private ResourceLoader loader = new ResourceLoader();
        private DispatcherTimer timer = new DispatcherTimer();

        #endregion

        public GameBoardView()
        {
            this.InitializeComponent();

            for (int i = 0; i < 9; i++)
            {
                BoardGrid.RowDefinitions.Add(new RowDefinition());
                BoardGrid.ColumnDefinitions.Add(new ColumnDefinition());
            }

            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Tick += Timer_Tick;
            InitGame(SudokuSeed.EnumDifficulty.Easy);
        }

        /// <summary>
        /// Starts a new game of the difficulty in the player's current theme, with the clock at 0.
        /// </summary>
        public void InitGame(SudokuSeed.EnumDifficulty difficulty)
        {
            GameBoardViewModel previous = viewModel;
            viewModel = new GameBoardViewModel(difficulty, loader);
            if (previous != null)
            {
                viewModel.ThemeIndex = previous.ThemeIndex;
            }

            BoardGrid.Children.Clear();
            for (int i = 0; i < 9; i++)
            {
                for (int j = 0; j < 9; j++)
                {
                    SudokuCell cell = viewModel.Solution[i, j];
                    cell.Button = new Button();
                    cell.Button.Name = "Cell" + i + j;
                    // A wider gap before every third row and column shows the 3x3 boxes.
                    cell.Button.Margin = new Thickness(j % 3 == 0 ? 4 : 1, i % 3 == 0 ? 4 : 1, 0, 0);
                    cell.Button.Background = cell.IsFrozen ? viewModel.FrozenCellColor : viewModel.DefaultCellColor;
                    if (cell.IsFrozen)
                    {
                        cell.Button.Content = cell.Value;
                    }
                    cell.Button.Tapped += (sender, e) => viewModel.CellSelected(cell);
                    Grid.SetRow(cell.Button, i);
                    Grid.SetColumn(cell.Button, j);
                    BoardGrid.Children.Add(cell.Button);
                }
            }

            this.DataContext = viewModel;
            UpdateBestTimeText();
            StartClock();
        }

        /// <summary>
        /// Clears the guesses, keeps the clues, and starts the clock again from 0.
        /// </summary>
        public void ResetGame()
        {
            viewModel.ResetGameBoard();
            StartClock();
        }

        public void ResetBestTimes()
        {
            foreach (SudokuSeed.EnumDifficulty difficulty in Enum.GetValues(typeof(SudokuSeed.EnumDifficulty)))
            {
                ApplicationData.Current.LocalSettings.Values.Remove(BestTimeKey(difficulty));
            }

            UpdateBestTimeText();
        }

        /// <summary>
        /// A digit, on the top row or the number pad, goes into the selected cell; Delete and Back
        /// clear it.
        /// </summary>
        public void ProcessKeyDown(KeyRoutedEventArgs e)
        {
            if (viewModel.SelectedCell == null || viewModel.GamePaused)
            {
                return;
            }

            if (e.Key >= VirtualKey.Number1 && e.Key <= VirtualKey.Number9)
            {
                viewModel.SetCellGuess(e.Key - VirtualKey.Number1 + 1);
            }
            else if (e.Key >= VirtualKey.NumberPad1 && e.Key <= VirtualKey.NumberPad9)
            {
                viewModel.SetCellGuess(e.Key - VirtualKey.NumberPad1 + 1);
            }
            else if (e.Key == VirtualKey.Delete || e.Key == VirtualKey.Back)
            {
                viewModel.SetCellGuess(null);
            }
            else
            {
                return;
            }

            CheckIfSolved(true);
        }

        /// <summary>
        /// N switches notes mode.
        /// </summary>
        public void ProcessKeyUp(KeyRoutedEventArgs e)
        {
            if (e.Key == VirtualKey.N && viewModel.SelectedCell != null && !viewModel.GamePaused)
            {
                viewModel.NotesOn = !viewModel.NotesOn;
            }
        }

        #region Buttons

        private void Notes_Tapped(object sender, TappedRoutedEventArgs e)
        {
            viewModel.NotesOn = !viewModel.NotesOn;
        }

        private void Check_Tapped(object sender, TappedRoutedEventArgs e)
        {
            viewModel.CheckForConflicts();
        }

        private void Hint_Tapped(object sender, TappedRoutedEventArgs e)
        {
            viewModel.GiveHint();
            CheckIfSolved(true);
        }

        private void Solve_Tapped(object sender, TappedRoutedEventArgs e)
        {
            SudokuSolver solver = new SudokuSolver(viewModel.Solution);

            // The solver only ever adds right digits, so it can finish the board only when every
            // guess on it is right; otherwise the wrong ones are painted.
            if (solver.IsCorrectSoFar())
            {
                solver.SolvePuzzle();
                foreach (SudokuCell cell in viewModel.Solution)
                {
                    if (!cell.IsFrozen)
                    {
                        cell.Button.Content = cell.Guess;
                    }
                }
                CheckIfSolved(false);
            }
            else
            {
                viewModel.MarkIncorrect();
            }
        }

        private void Pause_Tapped(object sender, TappedRoutedEventArgs e)
        {
            viewModel.GamePaused = true;
        }

        private void Resume_Tapped(object sender, TappedRoutedEventArgs e)
        {
            viewModel.GamePaused = false;
        }

        private void PreviousTheme_Tapped(object sender, TappedRoutedEventArgs e)
        {
            viewModel.ThemeIndex = viewModel.ThemeIndex - 1;
        }

        private void NextTheme_Tapped(object sender, TappedRoutedEventArgs e)
        {
            viewModel.ThemeIndex = viewModel.ThemeIndex + 1;
        }

        #endregion

        #region Clock and best times

        private void StartClock()
        {
            viewModel.Elapsed = TimeSpan.Zero;
            viewModel.GamePaused = false;
            viewModel.GameStarted = true;
            UpdateElapsedText();
            timer.Start();
        }

        private void Timer_Tick(object sender, object e)
        {
            if (viewModel.GameStarted && !viewModel.GamePaused)
            {
                viewModel.Elapsed += timer.Interval;
                UpdateElapsedText();
            }
        }

        private void UpdateElapsedText()
        {
            viewModel.ElapsedTop = ((int)viewModel.Elapsed.TotalMinutes).ToString();
            viewModel.ElapsedSide = viewModel.Elapsed.Seconds.ToString("00");
        }

        /// <summary>
        /// Ends the game once the board is solved: the clock stops, a board the player filled
        /// keeps its time when it beats the best one stored, and the app bar opens.
        /// </summary>
        private void CheckIfSolved(bool filledByPlayer)
        {
            SudokuSolver solver = new SudokuSolver(viewModel.Solution);
            if (!viewModel.GameStarted || !solver.IsSolved())
            {
                return;
            }

            timer.Stop();
            viewModel.GameStarted = false;
            if (filledByPlayer)
            {
                string key = BestTimeKey(viewModel.Difficulty);
                object bestTime = ApplicationData.Current.LocalSettings.Values[key];
                if (bestTime == null || viewModel.Elapsed.TotalSeconds < (double)bestTime)
                {
                    ApplicationData.Current.LocalSettings.Values[key] = viewModel.Elapsed.TotalSeconds;
                }
            }

            UpdateBestTimeText();
            appBar.IsOpen = true;
        }

        private void UpdateBestTimeText()
        {
            object bestTime = ApplicationData.Current.LocalSettings.Values[BestTimeKey(viewModel.Difficulty)];
            if (bestTime == null)
            {
                viewModel.BestTimeText = loader.GetString("NoBestTime");
            }
            else
            {
                TimeSpan time = TimeSpan.FromSeconds((double)bestTime);
                viewModel.BestTimeText = String.Format(loader.GetString("BestTime"), (int)time.TotalMinutes, time.Seconds);
            }
        }

        private static string BestTimeKey(SudokuSeed.EnumDifficulty difficulty)
        {
            return "BestTime" + difficulty;
        }

        #endregion
    }
}
