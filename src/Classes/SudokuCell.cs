using Windows.UI.Xaml.Controls;

namespace SudokuWin8.Classes
{
    /// <summary>
    /// One square of the board: its solution digit, the player's guess and notes, and the button
    /// that shows it.
    /// </summary>
    public class SudokuCell
    {
        public int? Value { get; set; }

        public int? Guess { get; set; }

        /// <summary>
        /// The guess that CheckForConflicts found clashing, kept until the guess changes.
        /// </summary>
        public int? ConflictGuess { get; set; }

        /// <summary>
        /// A given clue, shown from the start and never guessed.
        /// </summary>
        public bool IsFrozen { get; set; }

        public string Notes { get; set; }

        public Button Button { get; set; }

        /// <summary>
        /// The digit the cell shows: its Value when frozen, else its Guess.
        /// </summary>
        public int? CellValue
        {
            get { return IsFrozen ? Value : Guess; }
        }
    }
}
