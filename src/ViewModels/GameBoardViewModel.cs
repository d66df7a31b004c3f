/*
 * Holds the state behind a 9x9 Sudoku board: it builds a puzzle with SudokuGenerator when
 * constructed, keeps the cell grid in Solution, and exposes theme, timer text, difficulty and
 * pause flags as properties that raise PropertyChanged for data binding. Player input goes through
 * CellSelected, which records SelectedCell and chooses notes mode, then through SetCellGuess,
 * which writes a guess or edits notes on that cell. CheckForConflicts, MarkIncorrect,
 * ResetGameBoard and GiveHint scan the grid and show their results by painting each cell's Button
 * background. Themes come from a list filled by initThemes. ThemeIndex wraps out-of-range values
 * and hands off to SetTheme, which copies the chosen theme into bound properties. The constructor
 * must set the resource loader before it loads themes or difficulty text, because both read
 * localized strings through it.
 */
using SudokuWin8.Classes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Windows.ApplicationModel.Resources;
using Windows.UI;
using Windows.UI.Xaml.Media;

namespace SudokuWin8.ViewModels
{
    public class GameBoardViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Grid of cells indexed [row, column]. Every loop below assumes it is 9x9 and that each
        /// entry is non-null and has a Button.
        /// </summary>
        public SudokuCell[,] Solution { get; set; }

        /// <summary>
        /// Null until the first successful CellSelected call. SetCellGuess, and the single-cell
        /// CheckForConflicts when given a null cell, dereference it, so a cell must be selected
        /// first.
        /// </summary>
        public SudokuCell SelectedCell { get; set; }

        /// <summary>
        /// CellSelected sets this from whether the newly selected cell already has notes.
        /// SetCellGuess reads it to choose between toggling a note and setting the guess.
        /// </summary>
        public bool NotesOn { get; set; }

        /// <summary>
        /// This is a plain field with no change notification. SetTheme fills it from the current
        /// theme, and CellSelected and SetCellGuess read it when they paint the selected cell.
        /// </summary>
        public Brush SelectedCellColor;

        public TimeSpan Elapsed { get; set; }

        /// <summary>
        /// One shared brush for each cell state, reused by every cell. Notes are yellow, conflicts
        /// pink, wrong guesses red, and cleared cells white.
        /// </summary>
        public Brush NotesCellColor = new SolidColorBrush(Colors.Yellow);
        public Brush FrozenCellColor = new SolidColorBrush(Colors.LightGray);
        public Brush ConflictCellColor = new SolidColorBrush(Colors.LightPink);
        public Brush ErrorCellColor = new SolidColorBrush(Colors.Red);        
        public Brush DefaultCellColor = new SolidColorBrush(Colors.White);

        /// <summary>
        /// Backing value for DifficultyText. Only the Difficulty setter writes it.
        /// </summary>
        private string difficultyText;

        public string BackgroundImage 
        {
            get { return backgroundImage; }
            set 
            {
                backgroundImage = value;
                NotifyPropertyChanged("BackgroundImage");
            }
        }

        public Brush Foreground1
        {
            get { return foreground1; }
            set
            {
                foreground1 = value; 
                NotifyPropertyChanged("Foreground1");
            }
        }

        public Brush Foreground2
        {
            get { return foreground2; }
            set
            {
                foreground2 = value; 
                NotifyPropertyChanged("Foreground2");
            }
        }

        public Brush Foreground3
        {
            get { return foreground3; }
            set
            {
                foreground3 = value; 
                NotifyPropertyChanged("Foreground3");
            }
        }

        public string ThemeName 
        {
            set 
            {
                themeName = value;
                NotifyPropertyChanged("ThemeName");
            }
            get
            {
                return themeName;
            }
        }

        /// <summary>
        /// Out-of-range values wrap around instead of failing. With seven themes, setting 7 gives 0
        /// and setting -1 gives 6, so stepping by one cycles through the list. The setter raises no
        /// notification for ThemeIndex itself, but SetTheme raises one for each themed property.
        /// </summary>
        public int ThemeIndex
        {
            get
            {
                return themeIndex;
            }

            set
            {
                if (value >= themes.Count)
                {
                    themeIndex = 0;
                }
                else if (value < 0)
                {
                    themeIndex = themes.Count - 1;
                }
                else
                {
                    themeIndex = value;
                }
                
                SetTheme(themeIndex);
            }
        }

        public string BestTimeText
        {
            get { return bestTimeText; }
            set 
            {
                bestTimeText = value;
                NotifyPropertyChanged("BestTimeText");
            }
        }
        public string ElapsedTop 
        {
            get { return elapsedTop; }
            set
            {
                elapsedTop = value;
                NotifyPropertyChanged("ElapsedTop");
            }
        }
        public string ElapsedSide 
        {
            get { return elapsedSide; }
            set
            {
                elapsedSide = value;
                NotifyPropertyChanged("ElapsedSide");
            }
        }
                

        private Classes.SudokuSeed.EnumDifficulty difficulty;

        /// <summary>
        /// The setter looks up localized text using the enum member's name as the resource key, so
        /// the loader must already be assigned. It raises DifficultyText as well, because that
        /// property has no setter of its own.
        /// </summary>
        public Classes.SudokuSeed.EnumDifficulty Difficulty
        {
            get { return difficulty; }
            set
            {
                difficulty = value;
                difficultyText = loader.GetString(Enum.GetName(typeof(Classes.SudokuSeed.EnumDifficulty), difficulty));
                NotifyPropertyChanged("Difficulty");
                NotifyPropertyChanged("DifficultyText");
            }
        }

        public string DifficultyText
        {
            get { return difficultyText; }
        }

        /// <summary>
        /// CanPause is derived from this flag and GameStarted, so both setters also raise CanPause.
        /// </summary>
        public bool GamePaused
        {
            get { return gamePaused; }
            set 
            {
                gamePaused = value;
                NotifyPropertyChanged("GamePaused");
                NotifyPropertyChanged("CanPause");
            }
        }

        public bool GameStarted
        {
            get { return gameStarted; }
            set
            {
                gameStarted = value;
                NotifyPropertyChanged("GameStarted");
                NotifyPropertyChanged("CanPause");
            }
        }

        /// <summary>
        /// True only while a game has started and is not paused.
        /// </summary>
        public bool CanPause
        {
            get { return !gamePaused && gameStarted; }
        }

        #region Private Members

        private string backgroundImage;
        private Brush foreground1;
        private Brush foreground2;
        private Brush foreground3;
        private string themeName;
        private int themeIndex;
        private ResourceLoader loader;
        private bool gamePaused;
        private bool canPause;
        private bool gameStarted;
        /// <summary>
        /// Both elapsed strings show "0" until they are first assigned.
        /// </summary>
        private string elapsedTop = "0";
        private string elapsedSide = "0";
        private string bestTimeText;

        /// <summary>
        /// Each theme's position here is its ThemeIndex value, so the order of the Add calls in
        /// initThemes matters.
        /// </summary>
        List<Theme> themes = new List<Theme>();

        #endregion

        /// <summary>
        /// The order of steps is required: the loader is needed by initThemes and by the Difficulty
        /// setter, and the themes must exist before ThemeIndex is set or SetTheme would index an
        /// empty list.
        /// </summary>
        public GameBoardViewModel(Classes.SudokuSeed.EnumDifficulty difficulty, ResourceLoader resourceLoader)
        {
            loader = resourceLoader;
            initThemes();
            // Index 2 is the third theme added, the one whose name comes from the "BlueJazzTheme"
            // key.
            ThemeIndex = 2;
            Difficulty = difficulty;
            GenerateSudoku(difficulty);            
        }

        /// <summary>
        /// Creates a new generator on every call and replaces Solution with its result.
        /// </summary>
        private void GenerateSudoku(Classes.SudokuSeed.EnumDifficulty difficulty)
        {
            SudokuGenerator generator = new SudokuGenerator();
            Solution = generator.GenerateSudoku(true, difficulty);
        }

        /// <summary>
        /// Repeats the wrap-around of ThemeIndex, so out-of-range indexes are handled here as well.
        /// Each value is assigned through its property so bindings are notified. SelectedCellColor
        /// only affects cells painted after this call.
        /// </summary>
        private void SetTheme(int index)
        {
            if (index >= themes.Count)
            {
                themeIndex = 0;
            }
            else if (index < 0)
            {
                themeIndex = themes.Count - 1;
            }
            else
            {
                themeIndex = index;
            }
            
            ThemeName = themes[themeIndex].Name;
            BackgroundImage = themes[themeIndex].BackgroundImage;            
            Foreground1 = themes[themeIndex].Foreground1;
            Foreground2 = themes[themeIndex].Foreground2;
            Foreground3 = themes[themeIndex].Foreground3;
            SelectedCellColor = themes[themeIndex].SelectedCellColor;
        }

        /// <summary>
        /// Each theme has a localized name, a packaged background image (an ms-appx URI), three
        /// foreground brushes and a selection brush. Several selection brushes have alpha below
        /// 255, so the highlight is partly see-through over the background.
        /// </summary>
        private void initThemes()
        {
            themes.Add(new Theme
            {
                Name = loader.GetString("DefaultTheme"),
                BackgroundImage = "ms-appx:///Assets/Default.jpg",
                Foreground1 = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 183, 72, 19)),        // Orange
                Foreground2 = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 141, 59, 20)),        // Dark Orange
                Foreground3 = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 128, 128, 128)),      // Gray
                SelectedCellColor = new SolidColorBrush(ColorHelper.FromArgb(255, 150, 255, 150))      // Light green                
            });
            themes.Add(new Theme
            {
                Name = loader.GetString("HighSpeedTheme"),
                BackgroundImage = "ms-appx:///Assets/high-speed.jpg",
                Foreground1 = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 183, 72, 19)),        // Orange
                Foreground2 = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 141, 59, 20)),        // Dark Orange
                Foreground3 = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 128, 128, 128)),      // Gray
                SelectedCellColor = new SolidColorBrush(ColorHelper.FromArgb(255, 150, 255, 150))      // Light green                
            });
            themes.Add(new Theme
            {
                Name = loader.GetString("BlueJazzTheme"),
                BackgroundImage = "ms-appx:///Assets/blue.jpg",
                Foreground1 = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 106, 154, 215)),      // Light Blue
                Foreground2 = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 26, 70, 145)),        // Dark Blue
                Foreground3 = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 255, 255, 255)),      // White
                SelectedCellColor = new SolidColorBrush(ColorHelper.FromArgb(200, 106, 154, 215))
            });
            themes.Add(new Theme
            {
                Name = loader.GetString("GreenFieldsTheme"),
                BackgroundImage = "ms-appx:///Assets/field-39.jpg",
                Foreground1 = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 148, 176, 40)),      // Light Green
                Foreground2 = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 88, 104, 24)),        // Dark Green
                Foreground3 = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 88, 104, 24)),        // Dark Green
                SelectedCellColor = new SolidColorBrush(ColorHelper.FromArgb(200, 148, 176, 40))
            });
            themes.Add(new Theme
            {
                Name = loader.GetString("OrionTheme"),
                BackgroundImage = "ms-appx:///Assets/orion-nebula.jpg",
                Foreground1 = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 107, 82, 111)),             // Steel Purple
                Foreground2 = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 97, 31, 109)),      // Dark Violet-Purple
                Foreground3 = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 97, 31, 109)),      // Dark Violet-Purple
                SelectedCellColor = new SolidColorBrush(ColorHelper.FromArgb(150, 107, 82, 111))
            });
            themes.Add(new Theme
            {
                Name = loader.GetString("DeerParkTheme"),
                BackgroundImage = "ms-appx:///Assets/deerpark-2.jpg",
                Foreground1 = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 72, 145, 95)),      // Light Green
                Foreground2 = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 25, 86, 44)),      // Dark Green
                Foreground3 = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 108, 216, 140)),      // Light Green
                SelectedCellColor = new SolidColorBrush(ColorHelper.FromArgb(250, 108, 216, 140))
            });
            themes.Add(new Theme
            {
                Name = loader.GetString("PinkTheme"),
                BackgroundImage = "ms-appx:///Assets/pink-flower.jpg",
                Foreground1 = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 235, 131, 247)),        // Pink
                Foreground2 = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 153, 39, 165)),      // Dark Pink
                Foreground3 = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 153, 39, 165)),      // Dark Pink
                SelectedCellColor = new SolidColorBrush(ColorHelper.FromArgb(200, 235, 131, 247))
            });
        }

        /// <summary>
        /// Checks all 81 cells. Each conflicting cell is painted pink, and its current guess is
        /// stored in ConflictGuess. CellSelected and SetCellGuess compare against ConflictGuess to
        /// keep the pink while that guess stays unchanged. Cells found without a conflict are not
        /// repainted here. Returns true if at least one cell conflicts.
        /// </summary>
        public bool CheckForConflicts()
        {
            bool foundConflicts = false;
            for(int i = 0; i < 9; i++)
            {
                for(int j = 0; j < 9; j++)
                {
                    // Each guessed cell is tested against the givens and guesses of its row, column and
                    // box. Cells without a guess never count as conflicting.
                    bool cellHasConflict = CheckForConflicts(i, j, Solution[i, j]);
                    if (cellHasConflict)
                    {
                        foundConflicts = true;
                        Solution[i, j].Button.Background = ConflictCellColor;
                        Solution[i, j].ConflictGuess = Solution[i, j].Guess;
                    }
                }
            }

            return foundConflicts;
        }

        /// <summary>
        /// The row and column arguments set the position that is checked and skipped, independent
        /// of cellToCheck. When cellToCheck is null and SelectedCell is used instead, the caller
        /// must pass SelectedCell's coordinates. The flag only ever changes to true, so the scan
        /// reports whether any peer matches and does not stop at the first match.
        /// </summary>
        public bool CheckForConflicts(int selectedRow, int selectedCol, SudokuCell cellToCheck)
        {
            // Reset
            bool foundConflicts = false;

            // if no conflictCell passed in, use the selectedCell
            if(cellToCheck == null)
            {
                // Falls back to the current selection, so a null argument with no selection
                // throws.
                cellToCheck = this.SelectedCell;
            }
            
            // Check for conflicts by this logic:
            // 1. Begin by selecting a single cell in the sudoku game          
            if (!cellToCheck.Guess.HasValue)
            {
                // An empty cell has nothing to clash with, so it is reported as conflict-free
                // without a scan.
                return false;
            } 
            {      

                // 2. For that cell, Traverse horizontally, checking the value for each square to make sure you're not counting the same cell as a conflict       
                for (int i = 0; i < 9; i++)
                {
                    // Skips the cell's own column so its own value does not count against it.
                    if (selectedCol != i)
                    {
                        // CellValue is a given's value or another cell's guess, so a guess is
                        // reported when it clashes with either.
                        if (Solution[selectedRow, i].CellValue == cellToCheck.Guess)
                        {
                            foundConflicts = true;
                        }
                    }
                }

                // 3. For that cell, Traverse Vertically, checking the value for each square to make sure you're not counting the same cell as a conflict
                for (int i = 0; i < 9; i++)
                {
                    if (selectedRow != i)
                    {
                        if (Solution[i, selectedCol].CellValue == cellToCheck.Guess)
                        {
                            foundConflicts = true;
                        }
                    }
                }
                // 4. For that cell, Traverse its 3x3 box, checking the value for each square to make sure you're not counting the same cell as a conflict            
                int startRow = (selectedRow / 3) * 3;
                int startColumn = (selectedCol / 3) * 3;

                for (int i = startRow; i < startRow + 3; i++)
                {
                    for (int j = startColumn; j < startColumn + 3; j++)
                    {
                        // Skips only the cell itself. Box cells that share its row or column are
                        // checked again, which cannot change the result.
                        if (selectedCol != j || selectedRow != i)
                        {
                            if (Solution[i, j].CellValue == cellToCheck.Guess)
                            {
                                foundConflicts = true;
                            }
                        }
                    }
                }
            }

            return foundConflicts;
        }

        /// <summary>
        /// Compares each entered guess with the cell's Value and paints mismatches red. Empty cells
        /// and correct guesses keep their background, and ConflictGuess is left untouched.
        /// </summary>
        public void MarkIncorrect()
        {
            for (int i = 0; i < 9; i++)
            {
                for (int j = 0; j < 9; j++)
                {                   
                    if (Solution[i, j].Guess != null)
                    {
                        if (Solution[i, j].Guess != Solution[i, j].Value)
                        {
                            Solution[i, j].Button.Background = this.ErrorCellColor;
                        }
                    }
                    
                }                
            }
        }

        /// <summary>
        /// Frozen cells cannot be selected, and clicking one leaves the current selection as it is.
        /// </summary>
        public void CellSelected(SudokuCell c)
        {
            if (c.IsFrozen) return;

            // reset the cell                        
            if (this.SelectedCell != null)
            {
                // Before the selection moves, the previous cell stays pink only if it still holds
                // the exact guess that was flagged. Any other cell goes back to white and loses
                // its conflict mark, so changing a flagged guess clears the mark the next time the
                // selection moves.
                if (SelectedCell.ConflictGuess != null &&
                        SelectedCell.Guess == SelectedCell.ConflictGuess)
                {

                    this.SelectedCell.Button.Background = this.ConflictCellColor;
                } 
                else
                {
                    this.SelectedCell.Button.Background = this.DefaultCellColor;
                    this.SelectedCell.ConflictGuess = null;
                }
            }

            // Select the cell        
            this.SelectedCell = c;            

            // A cell that already has notes reopens in notes mode with the yellow background.
            // Otherwise it gets the theme's selection color and plain guess mode.
            if (String.IsNullOrEmpty(SelectedCell.Notes))
            {
                c.Button.Background = this.SelectedCellColor;
                NotesOn = false;
            }
            else
            {
                c.Button.Background = this.NotesCellColor;
                NotesOn = true;
            }
        }

        /// <summary>
        /// In notes mode a digit toggles in the cell's notes and Guess is left alone. In guess mode
        /// the value becomes the Guess, and a null value clears it. Either way the button's content
        /// is updated to show the result.
        /// </summary>
        public void SetCellGuess(int? value)
        {   
            // The notes output should be a string delimited list of guesses. 
            // Example: 1 3 5 7 9                        
            // Notes can be deleted by clicking on the same number again.
            if (NotesOn)
            {
                if (value != null)
                {
                    // Treats missing notes as empty so the Contains check and the concatenation
                    // below work.
                    SelectedCell.Notes = SelectedCell.Notes ?? "";

                    string delimiter = "    ";

                    if (!SelectedCell.Notes.Contains(value.ToString()))
                    {
                        // Trim removes the leading delimiter when the notes were empty, so adding
                        // 3 to empty notes gives "3". Adding 3 to "1    5" gives "1    5    3",
                        // which the sort below turns into "1    3    5". Single digits sort
                        // correctly as strings.
                        SelectedCell.Notes = (SelectedCell.Notes + delimiter + value).Trim();
                        string[] notes = SelectedCell.Notes.Split(new string[] { delimiter }, StringSplitOptions.None);
                        notes = notes.OrderBy(n => n).ToArray<string>();
                        SelectedCell.Notes = String.Join(delimiter, notes);
                    }
                    else
                    {
                        string[] notes = SelectedCell.Notes.Split(new string[] { delimiter }, StringSplitOptions.None);
                        // Toggling off removes every piece equal to the digit. Removing 5 from "1
                        // 3    5" leaves "1    3".
                        notes = notes.Where(n => n != value.ToString()).ToArray<string>();
                        SelectedCell.Notes = String.Join(delimiter, notes);
                    }
                }
                else
                {
                    // A null value in notes mode wipes all notes for the cell.
                    SelectedCell.Notes = string.Empty;
                }
                
                SelectedCell.Button.Content = SelectedCell.Notes;
            } 
            // Otherwise, we're wanting to set the value of the cell.
            else
            {
                SelectedCell.Guess = value;
                SelectedCell.Button.Content = value;
            }

            // Conflict resolution only for the newly placed guess
            if (((SelectedCell.Guess != SelectedCell.ConflictGuess) || SelectedCell.ConflictGuess == null))
            {
                if (NotesOn)
                {
                    SelectedCell.Button.Background = this.NotesCellColor;
                }
                else
                {
                    SelectedCell.Button.Background = this.SelectedCellColor;
                }
            }
            else
            {
                SelectedCell.Button.Background = this.ConflictCellColor;
            }
        }

        //// Clears the game board of all guesses, and keeps the board clean, as it
        //// was originally handed to us.
        public void ResetGameBoard()
        {
            for (var i = 0; i < 9; i++)
            {
                for (var j = 0; j < 9; j++)
                {
                    if (Solution[i, j].IsFrozen)
                    {
                        continue;
                    }
                                
                    Solution[i, j].Guess = null;    
                    Solution[i, j].ConflictGuess = null;                
                    Solution[i, j].Notes = null;
                    Solution[i, j].Button.Content = null;
                    Solution[i, j].Button.Background = this.DefaultCellColor;
                }
            }
        }

        // Gives the player a hint, filling in the input field
        // with the result of the current elimination pass
        public void GiveHint()
        {
            // The solver is built over the live grid, so cells share state between the solver and
            // this board.
            SudokuSolver solver = new SudokuSolver(Solution);

            // Only when the current entries pass the solver's check is one elimination pass run.
            // Otherwise the wrong guesses are painted red by MarkIncorrect.
            if (solver.IsCorrectSoFar())
            {
                solver.MakePass(true);
                for (int i = 0; i < 9; i++)
                {
                    for (int j = 0; j < 9; j++)
                    {
                        if (!Solution[i, j].IsFrozen)
                        {
                            if (Solution[i, j].Guess != null && !Solution[i, j].IsFrozen)
                            {
                                // Refreshes the displayed content from each non-frozen cell's
                                // Guess, so guesses set on the cells during the pass appear on the
                                // buttons.
                                Solution[i, j].Button.Content = Solution[i, j].Guess;
                            }
                        }
                    }
                }
            }
            else
            {
                MarkIncorrect();
            }                
        }

        #region Utility Methods

        /// <summary>
        /// Does nothing when no handler is attached. Property names are passed as literal strings,
        /// so renaming a property means updating the string passed here too.
        /// </summary>
        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #endregion
    }
}
