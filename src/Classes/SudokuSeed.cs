namespace SudokuWin8.Classes
{
    /// <summary>
    /// The seed puzzle of a difficulty and its solution, row by row, with 0 for an open cell. Each
    /// seed has exactly one solution, and the harder it is, the fewer givens it has.
    /// </summary>
    public class SudokuSeed
    {
        /// <summary>
        /// The names are the resource keys of the difficulty names.
        /// </summary>
        public enum EnumDifficulty
        {
            Easy,
            Medium,
            Hard,
            ExtraHard
        }

        public string Puzzle { get; private set; }

        public string Solution { get; private set; }

        public SudokuSeed(EnumDifficulty difficulty)
        {
            switch (difficulty)
            {
                case EnumDifficulty.Easy:
                    // 36 givens
                    Puzzle = "206004809980201600001600030104809573000040100095020400000700300700010000402006785";
                    Solution = "276354819983271654541698237124869573867543192395127468659782341738415926412936785";
                    break;
                case EnumDifficulty.Medium:
                    // 30 givens
                    Puzzle = "840000071000067000100000526014600200300000000060059018008900000001730065007200040";
                    Solution = "846592371523167984179843526914678253385421697762359418458916732291734865637285149";
                    break;
                case EnumDifficulty.Hard:
                    // 27 givens
                    Puzzle = "090020007070058021000000050800000000060000100004009300019560080030004005085001060";
                    Solution = "591426837376958421248713659823147596967235148154689372419562783632874915785391264";
                    break;
                default:
                    // 24 givens
                    Puzzle = "580000003000000000100004900900000040000000002000860509810050000002630018036080000";
                    Solution = "587196423294378651163524987925713846678945132341862579819257364452639718736481295";
                    break;
            }
        }
    }
}
