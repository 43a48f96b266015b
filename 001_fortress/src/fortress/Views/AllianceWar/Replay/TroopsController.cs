/*
 * Lays the troop widgets of one side into a two-row table, ordered from the centre outward, and
 * later compacts them in that order. DoInitUITable moves each EntityWidget child of the container
 * into a new cell and records the cells in placement order in sortList. TeleportTroops then runs
 * FillEmptyAlgorithm over that list, so surviving troops fill the earliest positions, and each
 * moved troop gets an OnTeleport event. DoInitUITable must run before TeleportTroops, which uses
 * the algorithm it creates.
 */
namespace fortress.Views.AllianceWar.Replay {
    using System.Collections.Generic;
    using UnityEngine;

    public class TroopsController : MonoBehaviour {

        [SerializeField]
        private GameObject parent;

        [SerializeField]
        private UITable uiTable;

        [SerializeField]
        private bool isAttacker;

        [SerializeField]
        private UIWidget cellWidget;

        private IList<GameObject> cells;

        // row & col is 0 based.
        private int columns = 0;
        private int rows = 0;

        public static readonly int TROOP_ROWS = 2;

        private FillEmptyAlgorithm<GameObject> centerTable;

        private IList<GameObject> sortList = new List<GameObject> ();

        public void InitUITable () {
            DoInitUITable (parent, uiTable);
        }

        private GameObject AddCellToTable (int row, int column, GameObject parent, GameObject child) {
            var cell = NGUITools.AddChild (parent, cellWidget.gameObject);
            // Cell names follow "row_column", for example "1_3".
            cell.name = string.Empty + row + "_" + column;
            cells [row * columns + column] = cell;
            sortList.Add (cell);

            if (child != null) {
                child.transform.parent = cell.transform;
                ResetLocalTransform (child.transform);
            }
            return cell;
        }

        public void DoInitUITable (GameObject widgetsContainer, UITable table) {
            // Pushing and then popping reverses the child order, so the container's last
            // EntityWidget is placed first.
            int childCount = widgetsContainer.transform.childCount;

            var containerStack = new Stack<EntityWidget> ();

            for (int i = 0; i < childCount; ++i) {
                var widget = widgetsContainer.transform.GetChild (i).GetComponent<EntityWidget> ();
                if (widget != null) {
                    containerStack.Push (widget);
                }
            }

            childCount = containerStack.Count;
            columns = table.columns;

            rows = TROOP_ROWS;
            cells = new GameObject[columns * rows];

            for (int row = 0; row < rows; ++row) {
                // Cells are created centre-out: with 5 columns the order in each row is 2, 1, 3,
                // 0, 4; with 4 columns it is 1, 2, 0, 3. The centre column of an odd count is
                // added only once.
                for (int col = (columns - 1) / 2; col >= 0; --col) {
                    // The attacker fills row 0 first; the defender fills the last row first.
                    var finalRow = isAttacker ? row : rows - row - 1;
                    var fCol = col;
                    AddCellToTable (finalRow, fCol, table.gameObject, containerStack.Count > 0 ? containerStack.Pop().gameObject : null);

                    var sCol = columns - 1 - col;
                    if (fCol != sCol) {
                        AddCellToTable (finalRow, sCol, table.gameObject, containerStack.Count > 0 ? containerStack.Pop().gameObject : null);
                    }
                }
            }

            table.repositionNow = true;

            centerTable = new FillEmptyAlgorithm<GameObject> (sortList);
            centerTable.isEmpty = IsCellEmpty;
            centerTable.move = MoveCell;
        }

        public void TeleportTroops () {
            centerTable.Apply ();
        }

        private bool IsCellEmpty (GameObject cell) {
            // A cell counts as empty when it has no child; MoveCell moves only the first child.
            return cell.transform.childCount == 0;
        }

        private void MoveCell (int from, int to) {
            var child = sortList[from].transform.GetChild (0);
            // Setting parent keeps the troop's world position, so the troop is not snapped into
            // the new cell here.
            child.parent = sortList[to].transform;

            var playmakerFsm = child.gameObject.GetComponent<PlayMakerFSM> ();
            if (playmakerFsm != null) {
                playmakerFsm.SendEvent ("OnTeleport");
            }
        }

        private GameObject GetCell (int row, int col) {
            return cells [row * columns + col];
        }

        private void ResetLocalTransform (Transform transform) {
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
        }
    }

}
