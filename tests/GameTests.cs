/*
 * Drives the app end to end: the constructor launches App through Host, takes the MainPage that
 * the frame shows and its board view, and each test then acts through Host.Do strings such as "tap
 * Name", "key Number5", "wait 1.2", "appbar" and "settings". Assertions read the view model, the
 * cell buttons and the text of Host.Screen. Cells come from the view model's Solution, where Value
 * is the answer and IsFrozen marks a given, and OpenCells are the cells that are not givens.
 * Parallel runs are turned off because the app state sits in shared statics such as
 * Window.Current.
 */
using SudokuWin8.Classes;
using SudokuWin8.ViewModels;
using SudokuWin8.Views;
using System;
using System.IO;
using System.Linq;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SudokuWin8.Tests
{
    /// <summary>
    /// Each test launches the app and plays it through the host's actions, as a player would.
    /// </summary>
    public class GameTests
    {
        private readonly MainPage page;
        private readonly GameBoardView view;

        public GameTests()
        {
            // xUnit builds a new GameTests for each test, so each test gets a freshly launched app
            // whose window content is a Frame showing the first page.
            Host.Launch(p => new App());
            page = (MainPage)((Frame)Window.Current.Content).Content;
            view = page.GameBoard;
        }

        private GameBoardViewModel ViewModel
        {
            // Read on each use, so the test sees whatever DataContext the view has at that moment.
            get { return (GameBoardViewModel)view.DataContext; }
        }

        private SudokuCell[] OpenCells
        {
            get { return ViewModel.Solution.Cast<SudokuCell>().Where(c => !c.IsFrozen).ToArray(); }
        }

        private static void Act(params string[] actions)
        {
            foreach (string action in actions)
            {
                // Host.Do returns an empty string when the action worked and a message otherwise,
                // as the paused tap shows, so a failed action stops the test at once.
                Assert.Equal("", Host.Do(action));
            }
        }

        private static void Enter(SudokuCell cell, int? digit)
        {
            // The cell is selected by tapping its button by name, then the digit goes in with a
            // number-row key, and null clears it with Delete.
            Act("tap " + cell.Button.Name, digit == null ? "key Delete" : "key Number" + digit);
        }

        private void FillBoardWithElapsed(int seconds)
        {
            // Setting Elapsed before the entry that completes the board makes the winning time a
            // known number: 100 seconds shows as "Best time: 1:40".
            ViewModel.Elapsed = TimeSpan.FromSeconds(seconds);
            // Entering each open cell's own Value completes the board, which wins the game.
            foreach (SudokuCell cell in OpenCells)
            {
                Enter(cell, cell.Value);
            }
        }

        private static string ColorOf(Button button)
        {
            // The color's text form is #AARRGGBB, so white reads #FFFFFFFF.
            return ((SolidColorBrush)button.Background).Color.ToString();
        }

        [Fact]
        public void StartShowsAnEasyBoardWithTheGivensShown()
        {
            Assert.Contains("Easy", Host.Screen());
            Assert.Equal(81, view.BoardGrid.Children.Count);
            foreach (SudokuCell cell in ViewModel.Solution)
            {
                Assert.Equal(cell.IsFrozen ? cell.Value : null, cell.Button.Content);
                // Givens are light grey (#FFD3D3D3) and show their digit, while open cells are
                // white and empty.
                Assert.Equal(cell.IsFrozen ? "#FFD3D3D3" : "#FFFFFFFF", ColorOf(cell.Button));
            }
            Assert.True(ViewModel.GameStarted);
        }

        [Fact]
        public void NewGameOfEachDifficultyShowsItsNameWithFewerGivensAndKeepsTheTheme()
        {
            // The theme is changed first so that the last check proves that starting new games
            // keeps it.
            Act("tap Next Theme");
            int givens = 81;
            foreach (string difficulty in new[] { "Easy", "Medium", "Hard", "Extra Hard" })
            {
                Act("appbar", "tap " + difficulty);

                Assert.False(page.BottomAppBar.IsOpen);
                Assert.Equal(difficulty, ViewModel.DifficultyText);
                Assert.Contains(difficulty, Host.Screen());
                // Each harder difficulty must give strictly fewer givens than the one before,
                // starting from the bound of 81.
                Assert.True(81 - OpenCells.Length < givens);
                givens = 81 - OpenCells.Length;
                Assert.Equal("Green Fields", ViewModel.ThemeName);
            }
        }

        [Fact]
        public void KeysFromThePageEnterAndClearADigitInTheSelectedCell()
        {
            SudokuCell cell = OpenCells[0];

            Enter(cell, 5);
            Assert.Equal(5, cell.Guess);
            Assert.Equal(5, cell.Button.Content);

            // With the cell still selected, a number-pad key replaces the guess.
            Act("key NumberPad7");
            Assert.Equal(7, cell.Guess);

            // Back clears the guess as Delete does.
            Act("key Back");
            Assert.Null(cell.Guess);
            Assert.Null(cell.Button.Content);
        }

        [Fact]
        public void KeysChangeNothingWithNoCellSelectedOnAGivenOrWhilePaused()
        {
            SudokuCell given = ViewModel.Solution.Cast<SudokuCell>().First(c => c.IsFrozen);

            // A digit with nothing selected, then a tap on a given, must leave SelectedCell null
            // and every open cell empty.
            Act("key Number5", "tap " + given.Button.Name, "key Number5");
            Assert.Null(ViewModel.SelectedCell);
            Assert.All(OpenCells, c => Assert.Null(c.Guess));

            // While the game is paused, digits and the N toggle for notes are both ignored.
            Act("tap " + OpenCells[0].Button.Name, "tap Pause", "key Number5", "key N");
            Assert.Null(OpenCells[0].Guess);
            Assert.False(ViewModel.NotesOn);
        }

        [Fact]
        public void NotesAreAddedSortedRemovedAndCleared()
        {
            SudokuCell cell = OpenCells[0];

            Act("tap " + cell.Button.Name, "key N", "key Number7", "key Number3");
            // Notes are kept sorted, 3 before 7 although typed after it, and joined by four
            // spaces.
            Assert.Equal("3    7", cell.Notes);
            Assert.Equal("3    7", cell.Button.Content);

            // Typing a note that is already there removes it.
            Act("key Number3");
            Assert.Equal("7", cell.Notes);

            Act("key Delete");
            Assert.Equal("", cell.Notes);

            // Tapping Notes turns notes off again, so the next digit becomes a guess.
            Act("tap Notes", "key Number4");
            Assert.Equal(4, cell.Guess);
        }

        [Fact]
        public void CheckPaintsTwoGuessesThatClash()
        {
            // Picks the first row with at least two open cells, so putting the same digit in both
            // makes a clash whatever the answers are.
            SudokuCell[] row = Enumerable.Range(0, 9)
                .Select(i => Enumerable.Range(0, 9).Select(j => ViewModel.Solution[i, j]).Where(c => !c.IsFrozen).ToArray())
                .First(cells => cells.Length >= 2);

            Enter(row[0], row[0].Value);
            Enter(row[1], row[0].Value);
            Act("tap Check");

            Assert.Equal("#FFFFB6C1", ColorOf(row[0].Button));
            Assert.Equal("#FFFFB6C1", ColorOf(row[1].Button));
        }

        [Fact]
        public void HintFillsOneCellOrPaintsWrongGuessesRed()
        {
            Act("tap Hint");
            // Hint on an untouched board fills exactly one open cell with its answer.
            SudokuCell hinted = Assert.Single(OpenCells, c => c.Guess != null);
            Assert.Equal(hinted.Value, hinted.Guess);
            Assert.Equal(hinted.Value, hinted.Button.Content);

            SudokuCell wrong = OpenCells.First(c => c.Guess == null);
            // Value % 9 + 1 is always a wrong digit from 1 to 9: 9 becomes 1 and 4 becomes 5.
            Enter(wrong, wrong.Value % 9 + 1);
            // With a wrong guess on the board, Hint paints it red instead of filling another cell,
            // so only the hinted and the wrong cell hold guesses.
            Act("tap Hint");
            Assert.Equal("#FFFF0000", ColorOf(wrong.Button));
            Assert.Equal(2, OpenCells.Count(c => c.Guess != null));
        }

        [Fact]
        public void SolveFillsTheBoardOnlyWhenTheGuessesAreRightAndKeepsNoBestTime()
        {
            // Clearing the stored best times first keeps a time saved earlier from showing in the
            // last check.
            Act("appbar", "tap Reset Best Times", "appbar");
            SudokuCell cell = OpenCells[0];

            Enter(cell, cell.Value % 9 + 1);
            // Solve with a wrong guess only marks that cell red and leaves the game running.
            Act("tap Solve");
            Assert.Equal("#FFFF0000", ColorOf(cell.Button));
            Assert.True(ViewModel.GameStarted);

            Enter(cell, cell.Value);
            // Once the guesses are right, Solve fills the board and ends the game, but a solved
            // board stores no best time.
            Act("tap Solve");
            Assert.All(OpenCells, c => Assert.Equal(c.Value, c.Button.Content));
            Assert.False(ViewModel.GameStarted);
            Assert.True(page.BottomAppBar.IsOpen);
            Assert.Equal("No best time yet", ViewModel.BestTimeText);
        }

        [Fact]
        public void ResetGameClearsGuessesAndNotesAndKeepsTheClues()
        {
            SudokuCell guessed = OpenCells[0];
            SudokuCell noted = OpenCells[1];
            Enter(guessed, 5);
            // Waiting 1.1 seconds lets the clock tick once, so the reset has a nonzero Elapsed to
            // clear.
            Act("tap " + noted.Button.Name, "key N", "key Number2", "wait 1.1");

            Act("appbar", "tap Reset Game");

            Assert.All(OpenCells, c => Assert.Null(c.Button.Content));
            Assert.Null(guessed.Guess);
            Assert.Null(noted.Notes);
            Assert.All(ViewModel.Solution.Cast<SudokuCell>().Where(c => c.IsFrozen), c => Assert.Equal(c.Value, c.Button.Content));
            Assert.Equal(TimeSpan.Zero, ViewModel.Elapsed);
            Assert.False(page.BottomAppBar.IsOpen);
        }

        [Fact]
        public void TheClockRunsAndStandsStillWhilePaused()
        {
            // 1.2 seconds allow one tick, which adds one second and shows on the screen as 0 : 01.
            Act("wait 1.2");
            Assert.Equal(TimeSpan.FromSeconds(1), ViewModel.Elapsed);
            Assert.Contains("0 : 01", Host.Screen());

            Act("tap Pause", "wait 1.2");
            Assert.Equal(TimeSpan.FromSeconds(1), ViewModel.Elapsed);
            Assert.Equal(Visibility.Collapsed, view.BoardGrid.Visibility);
            // Pause cannot be tapped while the game is paused, so Host.Do returns a message
            // instead of an empty string.
            Assert.Equal("nothing to tap: Pause\n", Host.Do("tap Pause"));

            Act("tap Resume");
            Assert.Equal(Visibility.Visible, view.BoardGrid.Visibility);
        }

        [Fact]
        public void WinningStopsTheClockAndKeepsOnlyABetterBestTime()
        {
            // Reset Best Times is tapped in the open app bar, then Easy starts a fresh game.
            Act("appbar", "tap Reset Best Times", "tap Easy");

            FillBoardWithElapsed(100);
            Assert.False(ViewModel.GameStarted);
            Assert.True(page.BottomAppBar.IsOpen);
            Assert.Equal("Best time: 1:40", ViewModel.BestTimeText);

            Act("tap Easy");
            // A slower time of 200 seconds keeps the stored best of 100, and a faster 50 then
            // replaces it.
            FillBoardWithElapsed(200);
            Assert.Equal("Best time: 1:40", ViewModel.BestTimeText);

            Act("tap Easy");
            FillBoardWithElapsed(50);
            Assert.Equal("Best time: 0:50", ViewModel.BestTimeText);
        }

        [Fact]
        public void ResetBestTimesForgetsTheStoredTimes()
        {
            FillBoardWithElapsed(30);
            Assert.Equal("Best time: 0:30", ViewModel.BestTimeText);

            Act("tap Reset Best Times");

            Assert.Equal("No best time yet", ViewModel.BestTimeText);
            // The Easy best time is kept in local settings under BestTimeEasy, and after the reset
            // nothing is found there.
            Assert.Null(Windows.Storage.ApplicationData.Current.LocalSettings.Values["BestTimeEasy"]);
        }

        [Fact]
        public void ThemesStepThroughAllSevenAndWrapAtBothEnds()
        {
            // Pink lies three steps back from the current theme, and the next theme after Pink is
            // Default, so the list wraps. A tapped cell then takes Pink's translucent color
            // #C8EB83F7.
            Act("tap Previous Theme", "tap Previous Theme", "tap Previous Theme");
            Assert.Equal("Pink", ViewModel.ThemeName);
            Assert.Contains("(image ms-appx:///Assets/pink-flower.jpg)", Host.Screen());
            Act("tap " + OpenCells[0].Button.Name);
            Assert.Equal("#C8EB83F7", ColorOf(OpenCells[0].Button));

            Act("tap Next Theme");
            Assert.Equal("Default", ViewModel.ThemeName);
            // Seven Next steps from Default come back to Default, so there are seven themes. Each
            // has a name and a background image whose ms-appx path names a file next to the test
            // assembly.
            for (int i = 0; i < 7; i++)
            {
                Assert.True(File.Exists(Path.Combine(AppContext.BaseDirectory, new Uri(ViewModel.BackgroundImage).AbsolutePath.TrimStart('/'))));
                Assert.NotEqual("", ViewModel.ThemeName);
                Act("tap Next Theme");
            }
            Assert.Equal("Default", ViewModel.ThemeName);
        }

        [Fact]
        public void SettingsCharmOpensTheInstructionsAndThePrivacyPolicy()
        {
            Act("settings");
            Assert.Contains("settings: [Privacy Policy] [Instructions]", Host.Screen());

            Act("tap Instructions");
            Assert.True(page.InstructionsPopup.IsOpen);
            // These numbers follow the 1366 by 768 window bounds: the offset 720 plus the 646-wide
            // border comes to 1366, so the popup sits at the right edge at the full height of 768.
            Assert.Equal(720, page.InstructionsPopup.HorizontalOffset);
            Assert.Equal(646, page.RootPopupBorder.Width);
            Assert.Equal(768, page.RootPopupBorder.Height);
            Assert.Contains("How to play", Host.Screen());

            // A tap outside closes the popup without reaching Hint, so no cell gets a guess.
            Act("tap Hint");
            Assert.False(page.InstructionsPopup.IsOpen);
            Assert.All(OpenCells, c => Assert.Null(c.Guess));

            Act("settings");
            // The privacy policy opens through the launcher, and Host.Do returns that as its
            // output.
            Assert.Equal("launcher opens http://www.sample-apps.example/privacy.html\n", Host.Do("tap Privacy Policy"));
        }

        [Fact]
        public void LeavingThePagePutsTheArrowCursorBack()
        {
            // Clearing the cursor first means that the arrow seen afterwards must come from
            // MainPage's OnNavigatedFrom, which runs when the frame moves on to a plain Page.
            Window.Current.CoreWindow.PointerCursor = null;

            ((Frame)Window.Current.Content).Navigate(typeof(Page));

            Assert.Equal(CoreCursorType.Arrow, Window.Current.CoreWindow.PointerCursor.Type);
        }
    }
}
