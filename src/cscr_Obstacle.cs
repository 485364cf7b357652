/*
 * Keeps a grid object on this obstacle and lists the obstacle in the object cache from Start until
 * OnDestroy, skipping that when no cache exists. A context menu can size the grid footprint from
 * child renderers.
 */
using UnityEngine;

[RequireComponent(typeof(cscr_GridObject))]
public class cscr_Obstacle : MonoBehaviour {

    [SerializeField] private cscr_GridObject gridObject;
    public cscr_GridObject GridObject {
        get { return gridObject; }
        private set { gridObject = value; }
    }
    
    void Awake() {
        AssignGridObject();
    }

	void Start() {
	    if (cscr_ObjectCache.Instance)
	        cscr_ObjectCache.Instance.RegisterObstacle(this);
	}

    void OnDestroy() {
        if (cscr_ObjectCache.Instance)
            cscr_ObjectCache.Instance.UnregisterObstacle(this);
    }

    [ContextMenu("Find and Assign Grid Object")]
    void AssignGridObject() {
        GridObject = GetComponent<cscr_GridObject>();

        if (!GridObject)
            GridObject = gameObject.AddComponent<cscr_GridObject>();
    }

    [ContextMenu("(Re)Calculate Grid Size")]
    void CalculateGridSize() {
        if (!GridObject)
            AssignGridObject();

        float maxX = 0;
        float maxY = 0;
        
        Renderer[] ren = GetComponentsInChildren<Renderer>();
        foreach (var r in ren) {
            float minX = r.bounds.min.x;
            float minY = r.bounds.min.z;

            float maxXnew = r.bounds.max.x;
            float maxYnew = r.bounds.max.z;

            float diffX = maxXnew - minX;
            float diffY = maxYnew - minY;

            // Keeps the largest single renderer's extent on each axis, not the union of all
            // renderers.
            if (diffX > maxX)
                maxX = diffX;

            if (diffY > maxY)
                maxY = diffY;
        }

        // Converts to cells with a two-cell margin: a widest extent of 12 units gives 12/5 + 2 =
        // 4.4.
        maxX = maxX/cscr_PathManager.flt_cellSize + 2f;
        maxY = maxY/cscr_PathManager.flt_cellSize + 2f;

        GridObject.flt_gridX = (maxX);
        GridObject.flt_gridY = (maxY);
    }
}
