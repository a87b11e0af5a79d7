/*
 * Arranges the RectTransform children of this object into a grid of equal cells that fills its own
 * rect. Start caches the children and runs UpdateLayout. Unless forceGrid is set, UpdateLayout
 * first picks the grid whose column and row counts multiply exactly to the child count and whose
 * cell size lies closest to preferredSizeOfChildren. It then sizes and places every child row by
 * row. GetChildSize and CalculateChildSizeFixedAspectRatio only score candidate grids, and final
 * placement divides the rect by grid.
 */
using System.Collections.Generic;
using UnityEngine;

public class MyGridLayout : MonoBehaviour {
    public enum Layout { Closest, Width, Height }
    public Layout layout = Layout.Height;

    /// <summary>
    /// Filled in Start and null until then, which lets UpdateLayout skip any call made before Start
    /// has run.
    /// </summary>
    List<RectTransform> children;
    RectTransform bounds;

    public Vector2 preferredSizeOfChildren;
    public bool preserveAspectRatio;
    public bool forceGrid;
    public bool usePadding;
    public float padding;
    
    /// <summary>
    /// Columns in x and rows in y; CalculateGrid writes it, or it is set by hand and kept when
    /// forceGrid is true.
    /// </summary>
    public Vector2 grid;

    void Start () {
        children = new List<RectTransform>();
        bounds = GetComponent<RectTransform>();
        if (bounds == null) return;

        UpdateChildHandles();
        UpdateLayout();
    }

    void UpdateChildHandles() {
        children.Clear();
        RectTransform child = null;

        for (int i = 0; i < transform.childCount; i++) {
            child = transform.GetChild(i).GetComponent<RectTransform>();
            if (child != null) children.Add(child);
        }
    }

    public void UpdateLayout() {
        if (children == null) return;
        // A second scan picks up children added after Start found none; if there are still none,
        // the grid search is never reached.
        if (children.Count == 0) UpdateChildHandles();
        if (children.Count == 0) return;

        if (!forceGrid)
            CalculateGrid();

        SetChildSizeAndPosition();
    }

    void CalculateGrid() {
        int children_count = children.Count;

        Vector2 bestGrid = Vector2.one;
        float leastDifference = float.MaxValue;
        Vector2 evaluatedSize = Vector2.zero;

        List<int> factors = GetFactors(children_count);
        factors.Sort();
        
        // Pairs the i-th smallest factor with the i-th largest, so each pair multiplies to the
        // child count. For 6 children the sorted factors 1, 2, 3, 6 give 6x1, 3x2, 2x3 and 1x6 in
        // that order, and the strict less-than keeps the earlier pair on a tie. A prime count can
        // only give a single row or column.
        for (int i = 0; i < factors.Count; i++) {
            int f1 = factors[factors.Count - 1 - i],
                f2 = factors[i];
            evaluatedSize = GetChildSize(f1, f2);
            float evaluatedValue = CalculateFitValue(evaluatedSize);
            if (evaluatedValue < leastDifference) {
                leastDifference = evaluatedValue;
                bestGrid.x = f1;
                bestGrid.y = f2;
            }
        }
        grid = bestGrid;
    }

    public List<int> GetFactors(int number) {
        List<int> factors = new List<int>();

        // Only divisors up to the square root are tested, each adding its partner too, so the list
        // comes out unsorted: 12 gives 1, 12, 2, 6, 3, 4. A perfect square adds its root once, so
        // 9 gives 1, 9, 3.
        int FactorBoundaryValue = (int) Mathf.Sqrt(number);

        for (int i = 1; i <= FactorBoundaryValue; i++) {
            if (number % i == 0) {
                factors.Add(i);
                if (number / i != i)
                    factors.Add(number / i);
            }
        }

        return factors;
    }

    Vector2 GetChildSize(int grid_x, int grid_y) {

        Vector2 size = bounds.rect.size;
        
        // Without aspect ratio the candidate cell is the rect divided evenly, so 600x400 over a
        // 3x2 grid gives 200x200.
        if (!preserveAspectRatio) {
            size.x /= grid_x;
            size.y /= grid_y;
        } else {
            switch (layout) {
                case Layout.Height:
                    size = CalculateChildSizeFixedAspectRatio(grid_x, grid_y, true);
                    break;
                case Layout.Width:
                    size = CalculateChildSizeFixedAspectRatio(grid_x, grid_y, false);
                    break;
                case Layout.Closest:
                    var size1 = CalculateChildSizeFixedAspectRatio(grid_x, grid_y, true);
                    var size2 = CalculateChildSizeFixedAspectRatio(grid_x, grid_y, false);
                    

                    // These are the unconstrained cell height and width, used to compare how far
                    // each fixed-ratio size overshoots: size1's width against the cell width and
                    // size2's height against the cell height.
                    float diff1 = size.y / grid_y;
                    float diff2 = size.x / grid_x;
                    
                    // Picks whichever fixed-ratio size overshoots its free cell dimension by less.
                    if (size1.x - diff2 < size2.y - diff1) {
                        size = size1;
                    } else {
                        size = size2;
                    }

                    break;
                default:
                    break;
            }
            
        }

        return size;
    }

    Vector2 CalculateChildSizeFixedAspectRatio(int grid_x, int grid_y, bool fixedHeight) {
        Vector2 size = bounds.rect.size;
        // Worked example: a 600x400 rect, a 3x2 grid and a preferred size of 100x50 give ratio 2.
        // Fixed height takes the row height 200 and makes the width 400, while fixed width takes
        // the column width 200 and makes the height 100.
        float aspectRatio = preferredSizeOfChildren.x / preferredSizeOfChildren.y;
        if (fixedHeight) {
            size.y /= grid_y;
            size.x = aspectRatio * size.y;
        } else {
            size.x /= grid_x;
            size.y = size.x / aspectRatio;
        }

        return size;
    }

    float CalculateFitValue(Vector2 size) {
        // Lower is better: this is the straight-line distance between the preferred size and the
        // candidate size.
        return (preferredSizeOfChildren - size).magnitude;
    }

    void SetChildSizeAndPosition() {
        
        Vector2 childPos = Vector2.zero;
        Vector2 totalSize = bounds.rect.size;
        // The cell size here ignores preserveAspectRatio and is always the rect split by grid.
        Vector2 childSize = new Vector2(totalSize.x / grid.x, totalSize.y / grid.y);
        if (usePadding) {
            // Padding only goes between columns. With a 300-wide rect, 3 columns and padding 10,
            // each cell is (300 - 20) / 3, about 93.3, and the columns start at 0, 103.3 and
            // 206.7.
            float width = totalSize.x - padding*(grid.x - 1);
            childSize.x = width / grid.x;
        }
        foreach (RectTransform child in children) {
            Vector2 childSizePosition;
            childSizePosition = new Vector2();
            if (usePadding && childPos.x != 0) {
                childSizePosition.x = (childSize.x + padding) * childPos.x;
                childSizePosition.y = childSize.y * childPos.y;
            } else {
                childSizePosition.x = childSize.x * childPos.x;
                childSizePosition.y = childSize.y * childPos.y;
            }

            child.sizeDelta = childSize;
            child.anchoredPosition = childSizePosition;

            // Fills a row left to right, then wraps to the next row once the column index reaches
            // grid.x.
            childPos.x += 1;
            if (childPos.x >= grid.x) {
                childPos.x = 0;
                childPos.y += 1;
            }
        }
    }
}
