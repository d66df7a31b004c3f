using System;
using System.Linq;

namespace SudokuWin8.Classes
{
    /// <summary>
    /// Makes the board of a new game from the seed of its difficulty.
    /// </summary>
    public class SudokuGenerator
    {
        private Random random = new Random();

        /// <summary>
        /// With shuffle, each game is a different puzzle of the same difficulty: the seed's digits
        /// are relabelled, its rows swapped within their band and the bands swapped, and its
        /// columns within their stack and the stacks likewise, all of which keep a sudoku valid.
        /// Without it, the seed comes back as it is.
        /// </summary>
        public SudokuCell[,] GenerateSudoku(bool shuffle, SudokuSeed.EnumDifficulty difficulty)
        {
            SudokuSeed seed = new SudokuSeed(difficulty);
            int[] rows = ShuffleLines(shuffle);
            int[] columns = ShuffleLines(shuffle);
            int[] digits = Order(9, shuffle);

            SudokuCell[,] sudoku = new SudokuCell[9, 9];
            for (int i = 0; i < 9; i++)
            {
                for (int j = 0; j < 9; j++)
                {
                    int index = rows[i] * 9 + columns[j];
                    sudoku[i, j] = new SudokuCell
                    {
                        Value = digits[seed.Solution[index] - '1'] + 1,
                        IsFrozen = seed.Puzzle[index] != '0'
                    };
                }
            }

            return sudoku;
        }

        /// <summary>
        /// The nine rows (or columns) in a new order that keeps each band of three together.
        /// </summary>
        private int[] ShuffleLines(bool shuffle)
        {
            return Order(3, shuffle).SelectMany(band => Order(3, shuffle).Select(line => band * 3 + line)).ToArray();
        }

        private int[] Order(int count, bool shuffle)
        {
            return shuffle
                ? Enumerable.Range(0, count).OrderBy(n => random.Next()).ToArray()
                : Enumerable.Range(0, count).ToArray();
        }
    }
}
