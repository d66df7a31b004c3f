/*
 * Fills a 9×9 grid of SudokuCell objects by writing Guess values, using simple candidate
 * elimination. MakePass walks the grid row by row. For each open cell, trySolveCell narrows the
 * digits 1 to 9 by the CellValue of the cell's row, column and box peers. When more than one digit
 * remains, trySolveQuadrant checks whether the cell is the only open place in its box for one of
 * them. SolvePuzzle repeats passes until IsSolved holds, while IsCorrectSoFar compares the Guess
 * values made so far against Value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SudokuWin8.Classes
{
    public class SudokuSolver
    {
        #region Private methods & variables

        /// <summary>
        /// The grid being solved, indexed [row, column] from 0 to 8, so it must be at least 9×9.
        /// The caller's array itself is kept, so every Guess written here lands in the caller's
        /// grid.
        /// </summary>
        private SudokuCell[,] sudoku;

        #endregion

        public SudokuSolver(SudokuCell[,] _sudoku)
        {
            sudoku = _sudoku;
        }

        /// <summary>
        /// Loops until IsSolved reports every CellValue equal to Value, or until no empty,
        /// unfrozen cell remains, as when a wrong guess leaves a full grid unsolved. Each MakePass
        /// fills at least one such cell, either by deduction or by copying Value in the fallback.
        /// </summary>
        public void SolvePuzzle()
        {
            // Cast enumerates the two-dimensional array in row-major order, giving Any one flat
            // sequence of all 81 cells.
            while (!IsSolved() && sudoku.Cast<SudokuCell>().Any(c => c.Guess == null && !c.IsFrozen))
            {
                MakePass(false);
            }
        }

        /// <summary>
        /// Returns true only if every cell's CellValue equals its Value. The paired breaks stop at
        /// the first mismatch: if row 0, column 3 differs, the scan ends after four cells.
        /// </summary>
        public bool IsSolved()
        {
            bool res = true;

            for (int i = 0; i < 9; i++)
            {
                for (int j = 0; j < 9; j++)
                {
                    if (sudoku[i, j].CellValue != sudoku[i, j].Value)
                    {
                        res = false;
                        break;
                    }
                }
                if (!res)
                {
                    break;
                }
            }

            return res;
        }

        /// <summary>
        /// Reports whether every cell that has a Guess matches its Value. Cells without a Guess are
        /// skipped, so a grid with no guesses yields true.
        /// </summary>
        public bool IsCorrectSoFar()
        {
            bool res = true;

            for (int i = 0; i < 9; i++)
            {
                for (int j = 0; j < 9; j++)
                {
                    if (sudoku[i, j].Guess != null)
                    {
                        // A guessed cell whose Value is null also fails here, since a non-null
                        // Guess compared with null is unequal.
                        if ((sudoku[i, j].Guess != sudoku[i, j].Value) || (sudoku[i, j].Guess == null) || (sudoku[i, j].Value == null))
                        {
                            res = false;
                            break;
                        }
                    }
                }
                if (!res)
                {
                    break;
                }
            }

            return res;
        }

        /// <summary>
        /// Fills empty, unfrozen cells that have no Notes with a deduced Guess. With hintOnly it
        /// returns after the first cell it fills; otherwise it carries on across the whole grid in
        /// the same pass.
        /// </summary>
        public void MakePass(bool hintOnly)
        {
            int Count = 0;

            for (int i = 0; i < 9; i++)
            {
                for (int j = 0; j < 9; j++)
                {
                    if (!sudoku[i, j].IsFrozen)
                    {
                        // Cells with Notes are skipped by the deductions here, though the fallback
                        // below can still fill them.
                        if (sudoku[i, j].Guess == null && String.IsNullOrEmpty(sudoku[i, j].Notes))
                        {
                            List<int> Ret = trySolveCell(i, j);

                            // A single remaining candidate is forced: if the row, column and box
                            // peers already show 1 to 8, only 9 is left.
                            if (Ret.Count() == 1)
                            {
                                sudoku[i, j].Guess = Ret[0];
                                Count++;
                                if (hintOnly)
                                {
                                    return; 
                                }
                            }
                            else
                            {
                                // With several candidates, or none (the loop then does nothing),
                                // the first digit for which trySolveQuadrant finds no other open
                                // cell in the box is taken.
                                foreach (var item in Ret)
                                {
                                    if (trySolveQuadrant(i, j, item) == 0)
                                    {
                                        sudoku[i, j].Guess = item;
                                        Count++;
                                        // Outside hint mode the break moves on to the next cell;
                                        // in hint mode the method returns after this one
                                        // placement.
                                        if (!hintOnly)
                                        {
                                            break;
                                        }
                                        return;
                                    }
                                }

                            }
                        }
                    }
                }
            }

            // Count stays 0 only when no deduction succeeded. The first empty unfrozen cell in
            // row-major order then gets its Value, so a hint request still fills one cell.
            if (Count == 0)
            {
                // no changes happened, enter unguessable mode
                for (int i = 0; i < 9; i++)
                {
                    for (int j = 0; j < 9; j++)
                    {
                        if ((sudoku[i, j].Guess == null) && (!sudoku[i, j].IsFrozen))
                        {
                            sudoku[i, j].Guess = sudoku[i, j].Value;
                            return;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Returns the digits 1 to 9 that no other cell in the same row, column or 3×3 box shows as
        /// CellValue. The cell itself is skipped in each scan. Removing a digit that is already
        /// gone does nothing, so a digit seen in both the row and the box is harmless.
        /// </summary>
        private List<int> trySolveCell(int selectedRow, int selectedCol)
        {
            List<int> Ret = new List<int>();
            Ret.Add(1);
            Ret.Add(2);
            Ret.Add(3);
            Ret.Add(4);
            Ret.Add(5);
            Ret.Add(6);
            Ret.Add(7);
            Ret.Add(8);
            Ret.Add(9);

            for (int i = 0; i < 9; i++)
            {
                if (selectedCol != i)
                {
                    if (sudoku[selectedRow, i].CellValue != null)
                    {
                        Ret.Remove((int)sudoku[selectedRow, i].CellValue);
                    }
                }
            }
            for (int i = 0; i < 9; i++)
            {
                if (selectedRow != i)
                {
                    if (sudoku[i, selectedCol].CellValue != null)
                    {
                        Ret.Remove((int)sudoku[i, selectedCol].CellValue);
                    }
                }
            }

            //Find out which quad we're in for rows
            int row = selectedRow / 3;
            // Integer division then multiplication gives the box's top-left row: selectedRow 7
            // gives 7 / 3 = 2, then 6, so the box covers rows 6 to 8; columns work the same way.
            row *= 3;

            //Find out which quad we're in for columns
            int col = selectedCol / 3;
            col *= 3;

            //Now figure out which ones are valid within the box.
            for (int x = row; x < row + 3; x++)
            {
                for (int y = col; y < col + 3; y++)
                {
                    // Skips only the selected cell itself. The other eight box cells are checked,
                    // including those already seen in the row and column scans.
                    if (selectedCol != y || selectedRow != x)
                    {
                        if (sudoku[x, y].CellValue != null)
                        {
                            Ret.Remove((int)sudoku[x, y].CellValue);

                        }
                    }
                }
            }

            return Ret;
        }

        /// <summary>
        /// Counts the other cells in the selected cell's box that are unfrozen, have no Guess, and
        /// whose row and column hold no CellValue equal to choice. A result of 0 means choice fits
        /// nowhere else in the box, which MakePass takes as grounds to place it in the selected
        /// cell.
        /// </summary>
        private int trySolveQuadrant(int selectedRow, int selectedCol, int choice)
        {
            // this method looks around and sees if this guess is
            // the only correct choice

            int Ret = 0;

            int row = selectedRow / 3;
            row *= 3;

            int col = selectedCol / 3;
            col *= 3;

            for (int i = row; i < row + 3; i++)
            {
                for (int j = col; j < col + 3; j++)
                {
                    if (selectedCol != j || selectedRow != i)
                    {
                        // Frozen and already guessed cells are not counted as possible places for
                        // choice.
                        if (!sudoku[i, j].IsFrozen)
                        {
                            if (sudoku[i, j].Guess == null)
                            {
                                // search horizontally
                                bool foundInRow = false;
                                for (int k = 0; k < 9; k++)
                                {
                                    // A match anywhere in row i rules cell (i, j) out: if choice 5
                                    // already appears in row i, (i, j) cannot take 5.
                                    if (sudoku[i, k].CellValue == choice && sudoku[i, k].CellValue != null)
                                    {
                                        foundInRow = true;
                                        break;
                                    }
                                }

                                // so far this one works, so search vertically
                                if (foundInRow == false)
                                {
                                    bool foundInColumn = false;
                                    for (int k = 0; k < 9; k++)
                                    {
                                        // Unlike the row scan, this loop does not break on a
                                        // match; the result is the same, but all nine rows are
                                        // visited.
                                        if (sudoku[k, j].CellValue == choice && sudoku[k, j].CellValue != null)
                                        {
                                            foundInColumn = true;
                                        }
                                    }

                                    if (foundInColumn == false)
                                    {
                                        Ret++;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return Ret;
        }
    }
}
