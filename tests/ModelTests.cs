/*
 * Xunit tests for the sudoku model. Each test makes its own board with SudokuGenerator and either
 * checks the board directly or wraps the same array in a SudokuSolver, whose guesses then appear
 * in that board's cells. Value holds a cell's solution digit and Guess the digit filled in. No
 * state is shared between tests.
 */
using SudokuWin8.Classes;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace SudokuWin8.Tests
{
    public class ModelTests
    {
        /// <summary>
        /// Frozen cells are the puzzle's givens, so the rest are the cells a player or the solver
        /// must fill.
        /// </summary>
        private static SudokuCell[] OpenCells(SudokuCell[,] board)
        {
            return board.Cast<SudokuCell>().Where(c => !c.IsFrozen).ToArray();
        }

        [Theory]
        [InlineData(SudokuSeed.EnumDifficulty.Easy)]
        [InlineData(SudokuSeed.EnumDifficulty.Medium)]
        [InlineData(SudokuSeed.EnumDifficulty.Hard)]
        [InlineData(SudokuSeed.EnumDifficulty.ExtraHard)]
        public void GeneratedBoardIsAValidSolutionWithTheSeedsGivensAndNewEachTime(SudokuSeed.EnumDifficulty difficulty)
        {
            var generator = new SudokuGenerator();
            SudokuCell[,] board = generator.GenerateSudoku(true, difficulty);

            for (int n = 0; n < 9; n++)
            {
                Assert.Equal(Enumerable.Range(1, 9), Enumerable.Range(0, 9).Select(k => board[n, k].Value.Value).OrderBy(v => v));
                Assert.Equal(Enumerable.Range(1, 9), Enumerable.Range(0, 9).Select(k => board[k, n].Value.Value).OrderBy(v => v));
                // Box n spans rows n/3*3 and columns n%3*3 onward, with k walking it row by row;
                // for example, n=4 and k=5 give cell [4,5] of the centre box.
                Assert.Equal(Enumerable.Range(1, 9), Enumerable.Range(0, 9).Select(k => board[n / 3 * 3 + k / 3, n % 3 * 3 + k % 3].Value.Value).OrderBy(v => v));
            }
            // A '0' in the seed's puzzle string marks a blank, so every other character is a given
            // that must come out frozen.
            int givens = new SudokuSeed(difficulty).Puzzle.Count(c => c != '0');
            Assert.Equal(givens, board.Cast<SudokuCell>().Count(c => c.IsFrozen));
            Assert.All(board.Cast<SudokuCell>(), c => Assert.Null(c.Guess));

            SudokuCell[,] next = generator.GenerateSudoku(true, difficulty);
            // Two boards generated in a row must differ in at least one value.
            Assert.NotEqual(board.Cast<SudokuCell>().Select(c => c.Value), next.Cast<SudokuCell>().Select(c => c.Value));
        }

        [Fact]
        public void SolvePuzzleEndsSolvedOrStopsOnceAWrongGuessLeavesNoCellToFill()
        {
            SudokuCell[,] board = new SudokuGenerator().GenerateSudoku(true, SudokuSeed.EnumDifficulty.ExtraHard);
            var solver = new SudokuSolver(board);

            Assert.False(solver.IsSolved());
            solver.SolvePuzzle();

            Assert.True(solver.IsSolved());
            Assert.All(OpenCells(board), c => Assert.Equal(c.Value, c.Guess));

            SudokuCell[,] guessed = new SudokuGenerator().GenerateSudoku(true, SudokuSeed.EnumDifficulty.Easy);
            SudokuCell wrong = OpenCells(guessed)[0];
            // Value % 9 + 1 always yields a different digit in 1..9: 4 becomes 5, and 9 wraps to
            // 1.
            wrong.Guess = wrong.Value % 9 + 1;
            var wrongSolver = new SudokuSolver(guessed);

            // The ten-second limit makes a solver that never stops fail this test instead of
            // hanging the run.
            Assert.True(Task.Run(wrongSolver.SolvePuzzle).Wait(TimeSpan.FromSeconds(10)));
            // Even with the wrong guess in place, the solver fills every open cell, yet the board
            // does not count as solved.
            Assert.All(OpenCells(guessed), c => Assert.NotNull(c.Guess));
            Assert.False(wrongSolver.IsSolved());
        }

        [Fact]
        public void AHintPassFillsExactlyOneCellWithItsRightDigit()
        {
            SudokuCell[,] board = new SudokuGenerator().GenerateSudoku(true, SudokuSeed.EnumDifficulty.Medium);

            // Passing true runs a single hint pass, which should set exactly one guess.
            new SudokuSolver(board).MakePass(true);

            SudokuCell filled = Assert.Single(OpenCells(board), c => c.Guess != null);
            Assert.Equal(filled.Value, filled.Guess);
        }

        [Fact]
        public void AWrongGuessMakesTheBoardIncorrectSoFar()
        {
            SudokuCell[,] board = new SudokuGenerator().GenerateSudoku(true, SudokuSeed.EnumDifficulty.Easy);
            var solver = new SudokuSolver(board);
            SudokuCell cell = OpenCells(board)[0];

            cell.Guess = cell.Value;
            Assert.True(solver.IsCorrectSoFar());
            cell.Guess = cell.Value % 9 + 1;
            Assert.False(solver.IsCorrectSoFar());
        }

        [Fact]
        public void WhenDeductionFindsNothingTheHintFillsTheFirstOpenCellWithItsValue()
        {
            SudokuCell[,] board = new SudokuGenerator().GenerateSudoku(true, SudokuSeed.EnumDifficulty.Easy);
            // Cells with notes are never deduced, so nothing is left to deduction.
            SudokuCell[] open = OpenCells(board);
            foreach (SudokuCell cell in open)
            {
                cell.Notes = "1";
            }

            new SudokuSolver(board).MakePass(true);

            // Casting a 2D array enumerates it row by row, so open[0] is the first non-frozen cell
            // in row-major order.
            Assert.Equal(open[0].Value, open[0].Guess);
            Assert.Single(open, c => c.Guess != null);
        }
    }
}
