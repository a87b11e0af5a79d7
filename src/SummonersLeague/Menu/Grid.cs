using System.Collections.Generic;
using UnityEngine;

namespace SummonersLeague.Menu
{
    /// <summary>
    /// Creates its children from a prefab and lays them out, row by row, in equal cells that fill
    /// this RectTransform.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class Grid : MonoBehaviour
    {
        [System.Serializable]
        public struct GridSettings
        {
            /// <summary>
            /// 0 means as many as the children need; with both 0 the grid is about square.
            /// </summary>
            public int numberOfColumns;
            public int numberOfRows;
            /// <summary>
            /// Rows fill from the right instead of the left.
            /// </summary>
            public bool rightOriented;
            /// <summary>
            /// The first row is the top one instead of the bottom one.
            /// </summary>
            public bool topOriented;
        }

        [SerializeField]
        private GridSettings settings;
        public GridSettings Settings
        {
            get { return settings; }
            set { settings = value; }
        }

        private List<RectTransform> children = new List<RectTransform>();

        public void Clear()
        {
            for (int i = 0; i < children.Count; i++)
            {
                Destroy(children[i].gameObject);
            }
            children.Clear();
        }

        /// <summary>
        /// Adds one child per item; onCreated sets up the child's TComp from its item.
        /// </summary>
        public void CreateChildren<TComp, TData>(RectTransform prefab, List<TData> items, System.Action<TComp, TData> onCreated) where TComp : Component
        {
            foreach (TData item in items)
            {
                RectTransform child = Instantiate(prefab, transform);
                child.gameObject.SetActive(true);
                children.Add(child);
                onCreated(child.GetComponent<TComp>(), item);
            }
        }

        public void UpdateGrid()
        {
            int columns = settings.numberOfColumns;
            int rows = settings.numberOfRows;
            if (columns <= 0 && rows <= 0)
                columns = Mathf.CeilToInt(Mathf.Sqrt(children.Count));
            if (columns <= 0)
                columns = Mathf.CeilToInt(children.Count / (float)rows);
            columns = Mathf.Max(columns, 1);
            if (rows <= 0)
                rows = Mathf.CeilToInt(children.Count / (float)columns);
            rows = Mathf.Max(rows, 1);

            for (int i = 0; i < children.Count; i++)
            {
                int x = i % columns;
                int y = i / columns;
                if (settings.rightOriented)
                    x = columns - 1 - x;
                // Anchors count from the bottom.
                if (settings.topOriented)
                    y = rows - 1 - y;

                children[i].anchorMin = new Vector2(x / (float)columns, y / (float)rows);
                children[i].anchorMax = new Vector2((x + 1) / (float)columns, (y + 1) / (float)rows);
                children[i].offsetMin = Vector2.zero;
                children[i].offsetMax = Vector2.zero;
            }
        }
    }
}
