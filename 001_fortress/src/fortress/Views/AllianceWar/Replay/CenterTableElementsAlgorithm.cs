/*
 * Packs the occupied cells of a rows-by-columns grid toward the middle of each row, then toward
 * one edge of each column. It works only through the two caller-supplied delegates, which must
 * both be set before Apply. The horizontal pass fills each empty cell from the nearest occupied
 * cell further out on its own side; the vertical pass then fills empty cells from further along
 * the column. Because moves go through moveCell, the result depends on isCellEmpty reporting a
 * source cell as empty after it has been moved.
 */
namespace fortress.Views.AllianceWar.Replay {
    public class CenterTableElementsAlgorithm {

        public delegate bool IsCellEmpty (int row, int col);
        public delegate void MoveCell (int fromRow, int fromCol, int toRow, int toCol);

        public IsCellEmpty isCellEmpty { get; set; }
        public MoveCell moveCell { get; set; }

        private enum SearchDirection {
            Leftward,
            Rightward,
            Upward,
            Downward,
        };
        private int columns;
        private int rows;
        private bool upwards;

        public CenterTableElementsAlgorithm (int _rows, int _columns, bool _upwards) {
            rows = _rows;
            columns = _columns;
            upwards = _upwards;
        }

        public void Apply () {
            if (columns <= 0 || rows <= 0) {
                return;
            }

            for (int i = 0; i < rows; ++i) {
                bool finishedRow = true;
                bool finishedCol = true;

                // j walks from the middle-left column out to column 0 while r mirrors it from the
                // middle-right column outward; with an odd column count both start at the centre.
                // Example with 5 columns and row [A,_,_,_,B]: the centre takes A, column 1 finds
                // nothing to its left and stops that side, column 3 takes B, and the row ends as
                // [_,_,A,B,_].
                for (int j = (columns - 1) / 2; j >= 0; --j) {
                    if (finishedRow && isCellEmpty (i, j)) {
                        finishedRow = MoveElement (i, j, SearchDirection.Leftward);
                    }
                    var r = columns - 1 - j;
                    if (finishedCol && isCellEmpty (i, r)) {
                        finishedCol = MoveElement (i, r, SearchDirection.Rightward);
                    }
                    if (!finishedRow && !finishedCol) {
                        break;
                    }
                }
            }

            for (int i = 0; i < columns; ++i) {
                for (int k = 0; k < rows; ++k) {
                    // With upwards true the scan starts at row 0 and pulls cells from higher rows,
                    // packing each column toward row 0; otherwise it packs each column toward the
                    // last row.
                    var j = upwards ? k : rows - 1 - k;
                    if (isCellEmpty (j, i)) {
                        MoveElement (j, i, upwards ? SearchDirection.Downward : SearchDirection.Upward);
                    }
                }
            }
        }

        /// <summary>
        /// Searches outward from the neighbour in dir and moves the first occupied cell it meets
        /// into (row, column); returns false if it reaches the edge first.
        /// </summary>
        private bool MoveElement (int row, int column, SearchDirection dir) {
            var currentRow = row;
            var currentCol = column;
            var foundValidCell = false;

            UpdateCoordinateByDirection (dir, ref currentRow, ref currentCol);

            while (CheckInBound (currentRow, currentCol)) {
                foundValidCell = !isCellEmpty (currentRow, currentCol);
                if (foundValidCell) {
                    moveCell (currentRow, currentCol, row, column);
                    break;
                }

                UpdateCoordinateByDirection (dir, ref currentRow, ref currentCol);
            }

            return foundValidCell;
        }

        private void UpdateCoordinateByDirection (SearchDirection dir, ref int row, ref int col) {
            switch (dir) {
            case SearchDirection.Leftward:
                col -= 1;
                break;
            case SearchDirection.Rightward:
                col += 1;
                break;
            case SearchDirection.Upward:
                row -= 1;
                break;
            case SearchDirection.Downward:
                row += 1;
                break;
            }
        }

        private bool CheckInBound (int row, int col) {
            return col >= 0 && col < columns
                && row >= 0 && row < rows;
        }
    }
}
