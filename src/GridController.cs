/*
 * Builds a grid of letter, rock and blank tiles inside a UI container and lets the player drag a
 * movable tile to swap it with a neighbouring one. Start resets state, lays out background cells
 * one per frame, then creates tiles from the character matrix, which must be set before CreateGame
 * runs, and only then sets status to Playing. PointerDown picks the pressed tile, Update drags it
 * and the chosen neighbour toward each other, and release or 90% travel either commits the swap
 * through FinishMove or queues a slide back. While slides are queued in lsMoving, input is
 * ignored. The subclass decides movability, target choice and when the game ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public abstract class GridController : MonoBehaviour
{
    public RectTransform container;
    public GameObject gridBg;
    public GameObject wordItem;
    public GameObject rockItem;
    public int ROWS;
    public int COLS;
    /// <summary>
    /// Letter tiles and swapped tiles sit this many units below their cell centre; rocks and blank
    /// tiles are placed exactly on the centre.
    /// </summary>
    public float wordOffset = 8;

    private List<GameObject> listBg = new List<GameObject>(); 
    private float cellSize;

    /// <summary>
    /// Indexed [row, col] and sized ROWS by COLS. 0 makes a blank tile, 'x' makes a rock, any other
    /// char makes a letter tile, and GetTargetCell treats ' ' as free space.
    /// </summary>
    protected char[,] matrix;
    protected RectTransform[,] items;
    protected GameStatus gameStatus;
    /// <summary>
    /// Each entry is { RectTransform, destination Vector2 }. While the list is non-empty, Update
    /// only animates and both pointer handlers return early.
    /// </summary>
    private List<object[]> lsMoving = new List<object[]>();
    /// <summary>
    /// Filled by CheckFinishedGame and handed to FinishGame once every queued slide has arrived.
    /// </summary>
    private List<GridCell> lsFinishedCells;

    private RectTransform currentItem;
    private RectTransform targetItem;
    private GridCell currentCell;
    private GridCell targetCell;
    private bool isMouseDown;
    /// <summary>
    /// Holds the pressed cell's centre, not the raw pointer position.
    /// </summary>
    private Vector2 mouseDownPos;

    protected abstract bool CheckFinishedGame(List<GridCell> lsFinishedCells);
    protected abstract void FinishGame(List<GridCell> lsFinishedCells);
    protected abstract bool CanMove(int row, int col);
    protected abstract GridCell FindNearestCell(GridCell currentCell, Vector2 pos, Vector2 mouseDownPos);

    protected virtual void Start()
    {
        gameStatus = GameStatus.Init;
        StartCoroutine(StartGame());
    }

    /// <summary>
    /// Clearing the pointer state first means a restart discards any half-finished drag.
    /// </summary>
    protected virtual IEnumerator StartGame()
    {
        lsMoving.Clear();
        isMouseDown = false;
        currentCell = null;
        currentItem = null;
        targetCell = null;
        targetItem = null;

        // The background must come first, because it calls InitParameters, which sets the cellSize
        // that CreateGridItems relies on through GetCellPos.
        yield return CreateBackGround();
        yield return CreateGame();
    }

    protected virtual IEnumerator CreateGame()
    {
        yield return CreateGridItems();
        gameStatus = GameStatus.Playing;
    }

    private IEnumerator CreateBackGround()
    {
        foreach(GameObject obj in listBg)
        {
            Destroy(obj);
        }
        listBg.Clear();

        InitParameters();

        for (int i = 0; i < ROWS; i++)
        {
            for (int j = 0; j < COLS; j++)
            {
                RectTransform bg = Instantiate(gridBg, container).transform as RectTransform;
                bg.gameObject.SetActive(true);
                bg.anchoredPosition = GetCellPos(i, j);
                listBg.Add(bg.gameObject);
                // One cell per frame, so a 5x5 grid takes 25 frames. Status stays Init meanwhile,
                // so Update does nothing.
                yield return new WaitForEndOfFrame();
            }
        }
    }

    protected Vector2 GetCellPos(int row, int col)
    {
        // The origin is the container's centre and row 0 is at the top. With COLS=4 and
        // cellSize=100, col 0 gives x=-150 and col 3 gives x=150. With ROWS=3, row 0 gives y=100
        // and row 2 gives y=-100.
        return new Vector2((col - COLS / 2f + 0.5f) * cellSize, (-row + ROWS / 2f - 0.5f) * cellSize);
    }
    protected Vector2 GetCellPos(GridCell cell)
    {
        return GetCellPos(cell.row, cell.col);
    }

    protected GridCell GetCellIndex(Vector2 pos)
    {
        // This inverts GetCellPos with rounding, so the boundaries fall midway between centres.
        // With ROWS=3 and cellSize=100, y=60 gives round(0.4)=0, while y=40 gives round(0.6)=1.
        int row = Mathf.RoundToInt((-pos.y - cellSize / 2) / cellSize + ROWS / 2f);
        int col = Mathf.RoundToInt((pos.x - cellSize / 2) / cellSize + COLS / 2f);
        if (row < 0 || col < 0 || row >= ROWS || col >= COLS)
        {
            return null;
        }
        return new GridCell(row, col);
    }

    protected virtual void InitParameters()
    {
        float size = (gridBg.transform as RectTransform).rect.width;
        // The cell is capped at twice the template width and at 95% of the container width shared
        // among COLS. For a width of 80, a container of 600 and COLS=6, this is min(160, 95)=95,
        // so the scale is 1.1875.
        cellSize = Mathf.Min(2 * size, 0.95f * container.rect.width / COLS);
        wordItem.transform.localScale = new Vector3(cellSize / size, cellSize / size, 1);
        // The templates are scaled before cloning so every instance inherits the cell-sized scale.
        gridBg.transform.localScale = wordItem.transform.localScale;
        rockItem.transform.localScale = wordItem.transform.localScale;
    }

    private IEnumerator CreateGridItems()
    {
        // Uses the old array's own dimensions, since ROWS or COLS may differ from the previous
        // game.
        if (items != null)
        {
            int rows = items.GetLength(0);
            int cols = items.GetLength(1);
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    if (items[i, j] != null)
                    {
                        Destroy(items[i, j].gameObject);
                    }
                }
            }
        }
        items = new RectTransform[ROWS, COLS];

        for (int i = 0; i < ROWS; i++)
        {
            for (int j = 0; j < COLS; j++)
            {
                // Only non-empty cells wait a frame. A 0 cell becomes an empty letter tile at the
                // centre, with no text and no wordOffset.
                if (matrix[i, j] != 0)
                {
                    if (matrix[i, j] != 'x')
                    {
                        RectTransform textTran = Instantiate(wordItem, container).transform as RectTransform;
                        textTran.gameObject.SetActive(true);
                        Vector2 pos = GetCellPos(i, j);
                        pos.y -= wordOffset;
                        textTran.anchoredPosition = pos;
                        textTran.GetComponentInChildren<TextMeshProUGUI>().text = "" + matrix[i, j];
                        items[i, j] = textTran;
                    }
                    else
                    {
                        RectTransform itemTran = Instantiate(rockItem, container).transform as RectTransform;
                        itemTran.gameObject.SetActive(true);
                        Vector2 pos = GetCellPos(i, j);
                        itemTran.anchoredPosition = pos;
                        items[i, j] = itemTran;
                    }
                    yield return new WaitForEndOfFrame();
                }
                else
                {
                    RectTransform itemTran = Instantiate(wordItem, container).transform as RectTransform;
                    itemTran.gameObject.SetActive(true);
                    Vector2 pos = GetCellPos(i, j);
                    itemTran.anchoredPosition = pos;
                    items[i, j] = itemTran;
                }
            }
        }
    }

    protected Vector2 GetMousePos()
    {
        Vector2 pos;
        // Converts the screen pointer into the container's local space, the same space GetCellPos
        // and GetCellIndex work in.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(container, Input.mousePosition, Camera.main, out pos);
        return pos;
    }

    /// <summary>
    /// Commits a swap by exchanging both cells in matrix and items, then queues each tile to slide
    /// to the other's cell. It does nothing if no drag is active.
    /// </summary>
    private void FinishMove()
    {
        if (currentItem == null)
        {
            return;
        }
        char temp = matrix[currentCell.row, currentCell.col];
        matrix[currentCell.row, currentCell.col] = matrix[targetCell.row, targetCell.col];
        matrix[targetCell.row, targetCell.col] = temp;

        RectTransform tempItem = items[currentCell.row, currentCell.col];
        items[currentCell.row, currentCell.col] = items[targetCell.row, targetCell.col];
        items[targetCell.row, targetCell.col] = tempItem;
        Vector2 pos = GetCellPos(targetCell);
        pos.y -= wordOffset;
        Vector2 pos1 = GetCellPos(currentCell);
        pos1.y -= wordOffset;
        // The dragged tile heads for the target cell and the target tile heads back to the dragged
        // tile's old cell.
        lsMoving.Add(new object[] { currentItem, pos});
        lsMoving.Add(new object[] { targetItem, pos1 });
        // Clearing these ends the drag, so Update stops moving the tiles by hand.
        currentCell = null;
        targetCell = null;
        currentItem = null;
        targetItem = null;

        lsFinishedCells = new List<GridCell>();
        // A fresh list is passed on each move. Finishing only sets the status; FinishGame waits in
        // MovingItem until the slides end.
        if (CheckFinishedGame(lsFinishedCells))
        {
            gameStatus = GameStatus.Finished;
        }
    }

    /// <summary>
    /// Moves each queued tile up to 10 units per frame. A tile that was 35 units away arrives in 4
    /// frames, and one within 1 unit is snapped and dropped.
    /// </summary>
    private void MovingItem()
    {
        for (int i = 0; i < lsMoving.Count; i++)
        {
            object[] item = lsMoving[i];
            if (item[0] != null)
            {
                RectTransform rt = (RectTransform)item[0];
                Vector2 pos = (Vector2)item[1];
                if (rt != null)
                {
                    rt.anchoredPosition = Vector2.MoveTowards(rt.anchoredPosition, pos, 10);
                }
                // A destroyed tile compares equal to null in Unity, so its entry is removed
                // instead of being animated.
                if (rt == null || Vector2.Distance(pos, rt.anchoredPosition) <= 1)
                {
                    if (rt != null)
                    {
                        rt.anchoredPosition = pos;
                    }
                    lsMoving.RemoveAt(i);
                    // Stepping back after RemoveAt keeps the entry that shifted into slot i from
                    // being skipped.
                    i--;
                }
            }
        }
        // Update calls this method only while slides are queued, so FinishGame fires in the frame
        // the last slide ends.
        if (gameStatus == GameStatus.Finished && lsMoving.Count == 0)
        {
            FinishGame(lsFinishedCells);
        }
    }

    /// <summary>
    /// For a letter cell, returns the first neighbour holding ' ', checking up, down, left, right
    /// in that order. Returns null for blank, rock or zero cells, or when no neighbour is free.
    /// </summary>
    private GridCell GetTargetCell(int row, int col)
    {
        if (matrix[row, col] == ' ' || matrix[row, col] == 'x' || matrix[row, col] == 0)
        {
            return null;
        }
        if (row > 0 && matrix[row - 1, col] == ' ')
        {
            return new GridCell(row - 1, col);
        }
        if (row < ROWS - 1 && matrix[row + 1, col] == ' ')
        {
            return new GridCell(row + 1, col);
        }
        if (col > 0 && matrix[row, col - 1] == ' ')
        {
            return new GridCell(row, col - 1);
        }
        if (col < COLS - 1 && matrix[row, col + 1] == ' ')
        {
            return new GridCell(row, col + 1);
        }
        return null;
    }
    
    public void PointerDown()
    {
        if(gameStatus != GameStatus.Playing)
        {
            return;
        }
        if (lsMoving.Count > 0)
        {
            return;
        }
        Vector2 pos = GetMousePos();
        currentCell = GetCellIndex(pos);
        isMouseDown = false;
        // Dragging starts only on a cell inside the grid that the subclass approves. Otherwise all
        // drag state is cleared.
        if (currentCell != null && CanMove(currentCell.row, currentCell.col))
        {
            mouseDownPos = GetCellPos(currentCell);
            currentItem = items[currentCell.row, currentCell.col];
            isMouseDown = true;
        }
        else
        {
            currentCell = null;
            currentItem = null;
            targetItem = null;
            targetCell = null;
        }
    }

    public void PointerUp()
    {
        isMouseDown = false;
        // While slides are pending, the release is ignored but the drag state is kept.
        if (lsMoving.Count > 0)
        {
            return;
        }
        if(currentItem != null)
        {
            Vector2 mousePos = GetMousePos();
            Vector2 currentPos = GetCellPos(currentCell);
            // With no target the pressed tile slides back; with the pointer released within 5 units
            // of the start cell's centre both tiles do. The matrix is left unchanged.
            if (targetCell == null || Vector2.Distance(currentPos, mousePos) <= 5)
            {
                Vector2 nextPos = currentPos;
                if (targetCell != null)
                {
                    nextPos = GetCellPos(targetCell);
                    // Re-read from items, because Update may have changed the target without
                    // refreshing targetItem.
                    targetItem = items[targetCell.row, targetCell.col];
                }
                currentPos.y -= wordOffset;
                nextPos.y -= wordOffset;
                lsMoving.Add(new object[] { currentItem, currentPos });
                if (targetCell != null)
                    lsMoving.Add(new object[] { targetItem, nextPos });
                currentCell = null;
                currentItem = null;
                targetCell = null;
                targetItem = null;
            }
            else
            {
                FinishMove();
            }
        }
    }

    protected virtual void Update()
    {
        if (gameStatus == GameStatus.Init)
        {
            return;
        }
        // Pending slides take priority over dragging.
        if (lsMoving.Count > 0)
        {
            MovingItem();
            return;
        }
        if (currentItem != null && isMouseDown)
        {
            Vector2 pos = GetMousePos();
            GridCell nearestCell = FindNearestCell(currentCell, pos, mouseDownPos);
            if (targetCell != null)
            {
                // When the nearest cell changes, the previous target tile is put back on its own
                // cell so it is not left half-moved.
                if (nearestCell == null || targetCell.row != nearestCell.row || targetCell.col != nearestCell.col)
                {
                    if (targetItem != null)
                    {
                        targetItem.anchoredPosition = GetCellPos(targetCell) - new Vector2(0, wordOffset);
                    }
                }
            }

            targetCell = nearestCell;
            if (targetCell != null)
            {
                targetItem = items[targetCell.row, targetCell.col];
                Vector2 currentPos = GetCellPos(currentCell);
                currentPos.y -= wordOffset;
                Vector2 nextPos = GetCellPos(targetCell);
                nextPos.y -= wordOffset;
                Vector2 p1, p2;
                if (currentCell.row == targetCell.row)
                {
                    // Gives the fraction of the way the pointer has travelled along the row. With
                    // the current centre at x=0, the target at 100 and the pointer at 45, the rate
                    // is 0.45, which puts the pressed tile at 45 and the target tile at 55.
                    float rate = (pos.x - currentPos.x) / (nextPos.x - currentPos.x);
                    if (rate < 0) rate = 0;
                    // Passing 90% commits the swap without waiting for release. FinishMove clears
                    // currentItem, which ends the drag.
                    if(rate >= 0.9f)
                    {
                        FinishMove();
                        return;
                    }
                    p1 = Vector2.Lerp(currentPos, nextPos, rate);
                    p2 = Vector2.Lerp(nextPos, currentPos, rate);
                }
                else
                {
                    // The vertical case measures the raw pointer y against centres lowered by
                    // wordOffset.
                    float rate = (pos.y - currentPos.y) / (nextPos.y - currentPos.y);
                    if (rate < 0) rate = 0;
                    if(rate >= 0.9f)
                    {
                        FinishMove();
                        return;
                    }
                    p1 = Vector2.Lerp(currentPos, nextPos, rate);
                    p2 = Vector2.Lerp(nextPos, currentPos, rate);
                }
                if (currentItem != null)
                {
                    currentItem.anchoredPosition = p1;
                }
                if (targetItem != null)
                {
                    targetItem.anchoredPosition = p2;
                }
            }
        }
    }
}

/// <summary>
/// A plain row/column pair. Update compares cells by their fields, not by reference.
/// </summary>
public class GridCell
{
    public int row;
    public int col;
    public GridCell(int r, int c)
    {
        row = r;
        col = c;
    }
}
