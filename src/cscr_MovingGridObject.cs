/*
 * Drives a grid unit along a cell path toward a queue of world destinations. SetPathTo stores the
 * destinations under pathLock and calls UpdatePath. UpdatePath drops leading destinations that
 * share the unit's cell, then runs the pathfinder leg by leg from the unit through each
 * destination and joins the nodes into path. Each frame, Update reads that path under the same
 * lock, steers toward a node a few steps ahead, moves the transform, and calls Stop when the final
 * destination is reached or the path runs out. UpdatePath only sets flags, and Update raises the
 * Moved and Updated events from them.
 */
using Algorithms;

using System;
using System.Collections.Generic;

using UnityEngine;

#pragma warning disable 108
[RequireComponent(typeof(cscr_GridObject))]
public class cscr_MovingGridObject : MonoBehaviour {
    public delegate void OnArrived();
    public delegate void OnMoved();
    public delegate void AfterUpdate();

    private PathFinderFast PathFinder { get; set; }

    public  event OnArrived Arrived;
    public	event OnMoved Moved;
    public	event AfterUpdate Updated;
    
    public cscr_GridObject GridObject { get; private set; }

    private Transform _transform { get; set; }
    /// <summary>
    /// Set by Stop and cleared only by SetPathTo; while it is true, Update zeroes Velocity and goes
    /// no further.
    /// </summary>
    public bool hasArrived { get; private set; }

    public ParticleSystem[] ps_engineSmoke;

    /// <summary>
    /// When true, Update zeroes Velocity if a probe cell ahead holds 255 while the unit is still
    /// turning, or if a probe falls off the grid.
    /// </summary>
    public bool stopWhenBlocked;

    /// <summary>
    /// Awake replaces the assigned object with its own instance, so Enable and Disable act on a
    /// per-unit copy.
    /// </summary>
    public cscr_Waypoint wp_waypoint;

    /// <summary>
    /// Reset to zero each unpaused frame and used as the turn step in degrees; at the end of a
    /// moving frame it holds the signed yaw actually turned.
    /// </summary>
    public float RotationDelta { get; private set; }
    
    public bool slowDownAtEnd = true;

    /// <summary>
    /// How many path nodes ahead Update aims at; a negative value counts as zero.
    /// </summary>
    public	int				RotateStart			= 1;

    public	bool			canMove				= true;

    public float maxMoveSpeed = 5;
    public float maxTurnSpeed = 40;
    private float maxSpeedModifier = 1;
    private float maxTurnModifier = 1;

    /// <summary>
    /// The maximum traveling speed of this AI Unit.
    /// </summary>
    public float MaxMoveSpeed {
        // Example: maxMoveSpeed 5 with modifier 1.5 gives 7.5, and with modifier -1 it gives 0.
        get { return maxMoveSpeed * Mathf.Max(0, MaxSpeedModifier); }
    }
    /// <summary>
    /// The maximum turning speed of this AI Unit.
    /// </summary>
    public float MaxTurnSpeed {
        // A negative modifier counts as zero.
        get { return maxTurnSpeed * Mathf.Max(0, MaxTurnModifier); }
    }
    
    /// <summary>
    /// The speed modifier of this AI Unit's <see cref="MaxMoveSpeed"/>
    /// </summary>
    public float MaxSpeedModifier {
        get { return maxSpeedModifier; }
        set {
            maxSpeedModifier = value;
        }
    }
    /// <summary>
    /// The turn modifier of this AI Unit's <see cref="MaxTurnSpeed"/>
    /// </summary>
    public float MaxTurnModifier {
        get { return maxTurnModifier; }
        set {
            maxTurnModifier = value;
        }
    }
    
    public	bool CanMove {
		get { return canMove; }
		set {
		    // Runs before the field changes, so ChangedCanMove can compare the old value with the
		    // new one and toggle smoke only on a real change.
		    ChangedCanMove(value);
		    canMove = value;
		}
	}

    private void ChangedCanMove(bool newValue) {
        if (canMove == newValue)
            return;

        foreach (var ps in ps_engineSmoke)
            ps.enableEmission = newValue;
    }

    /// <summary>
    /// Starts at (-1,-1), so the first cell check in UpdatePath normally sets hasMoved.
    /// </summary>
    private	TwoDimensionalIndex	previousGridIndex	= new TwoDimensionalIndex(-1, -1);

    /// <summary>
    /// Nodes from every leg in walking order, without each leg's start cell; UpdatePath rebuilds
    /// it.
    /// </summary>
    private List<PathFinderNode> path;
    /// <summary>
    /// Index of the node the unit is heading into; Update advances it when the unit's cell equals
    /// that node.
    /// </summary>
    private int currentPathPosition;

    private Vector3[] destinations;

    public Vector3 Velocity { get; private set; }

    public IMover Mover;

    private int CurrentPathIndex {
        get { return currentPathPosition; }
        set {
            if (path == null)
                return;

            currentPathPosition = value;
        }
    }

    public bool useExactMovement;
    /// <summary>
    /// Handed to PathFinderFast in Start; the stopWhenBlocked probe in Update reads 255 as blocked.
    /// </summary>
    public byte[,] grid;

    bool hasMoved, hasUpdated;

    /// <summary>
    /// Guards path, destinations and CurrentPathIndex across UpdatePath, Update, Stop and
    /// SetPathTo.
    /// </summary>
    object pathLock = new object();

    // Use this for initialization
    void Awake() {
        _transform = transform;
        GridObject = GetComponent<cscr_GridObject>();

        // Mover becomes the first IMover among this object's components and stays null if there is
        // none.
        foreach (var mb in GetComponents<MonoBehaviour>()) {
            IMover mover = mb as IMover;
            if (mover == null)
                continue;

            Mover = mover;
            break;
        }

        if (wp_waypoint) {
            wp_waypoint = Instantiate(wp_waypoint);
            wp_waypoint.Mover = this.Mover;
        }
    }

    /// <summary>
    /// The pathfinder is built only after the path manager exists and the owner's Start has set the
    /// grid; until then UpdatePath returns early.
    /// </summary>
    private System.Collections.IEnumerator Start() {
        while (cscr_PathManager.Instance == null || grid == null)
            yield return null;

        PathFinder = new PathFinderFast(grid);
    }

    // Update is called once per frame
    void Update() {
        // While paused, nothing runs here, including the event raising below.
        if (cscr_Flags.Paused) {
            return;
        }

        RotationDelta = 0;

        // Flags are set by UpdatePath from the path passes and raised here so events fire in
        // Update.
        if (hasMoved) {
            if (Moved != null)
                Moved();

            cscr_IngameInterface.Instance.boatMoved = true;
            hasMoved = false;
        }
        if (hasUpdated) {
            if (Updated != null)
                Updated();

            hasUpdated = false;
        }

        // path is null until UpdatePath has run with a pathfinder and destinations.
        if (path == null || !CanMove || destinations == null || destinations.Length == 0 || hasArrived) {
            Velocity = Vector3.zero;
            return;
        }

        Vector3 direction;
        float speedModifier;

        // lock{} aka. gogo speed turbo
        lock (pathLock) {

            // Example: with RotateStart 3, path.Count 5 and index 3, exact movement lowers the
            // look-ahead to 1 and aims at node 4. Without exact movement, 3+3 >= 5 and the unit
            // stops.
            int checkAheadAmount = Mathf.Max(0, RotateStart);
            if (useExactMovement)
                for (; checkAheadAmount > 0 && CurrentPathIndex + checkAheadAmount >= path.Count; checkAheadAmount--) ;

            if (CurrentPathIndex + checkAheadAmount >= path.Count) {
                Stop(true);
                return;
            }
            // A straight step (dx or dy zero) shortens the look-ahead to about 0.586 of itself;
            // for example 3 becomes round(3 - 1.242) = 2, and 1 becomes 1.
            if (path[CurrentPathIndex + checkAheadAmount].X - path[CurrentPathIndex + checkAheadAmount].PX == 0
            || path[CurrentPathIndex + checkAheadAmount].Y - path[CurrentPathIndex + checkAheadAmount].PY == 0)
                checkAheadAmount = Mathf.Max(0, Mathf.RoundToInt(checkAheadAmount - (checkAheadAmount * 1.414f - checkAheadAmount)));

            // The heading is the step from the node's parent to the node, with grid x as world x
            // and grid y as world z.
            direction = new Vector3(path[CurrentPathIndex + checkAheadAmount].X - path[CurrentPathIndex + checkAheadAmount].PX, 0, path[CurrentPathIndex + checkAheadAmount].Y - path[CurrentPathIndex + checkAheadAmount].PY);
            // Uses the total path length, not the nodes left: 2 nodes give 0.5, 1 node is clamped
            // to 0.25, and 4 or more give 1.
            speedModifier = Mathf.Clamp(path.Count/4f, 0.25f, 1f);

            // The index advances at most one node per frame.
            if (cscr_PathManager.Instance.WorldToGrid(_transform.position) == new TwoDimensionalIndex(path[CurrentPathIndex].X, path[CurrentPathIndex].Y)) {
                CurrentPathIndex++;
            }
        }
        
        if (direction == Vector3.zero) {
            Debug.Log("OH NOES!", this);
            // A node equal to its parent gives no heading; the destinations are kept, but
            // hasArrived stays set until the next SetPathTo.
            Stop(false);
            return;
        }

        Quaternion lookRotation = Quaternion.LookRotation(direction);

        Vector3 currentRotation = _transform.rotation.eulerAngles;
        Vector3 lookRotationEulerAngles = lookRotation.eulerAngles;

        // The turn rate rises as speedModifier falls: at 0.25 it is 1.75 times MaxTurnSpeed.
        RotationDelta = Time.deltaTime * MaxTurnSpeed * (2 - speedModifier);

        Quaternion currentOrientation = Quaternion.Euler(0, Mathf.MoveTowardsAngle(currentRotation.y, lookRotationEulerAngles.y, RotationDelta), 0);
        Vector3 orientationEulerAngles = currentOrientation.eulerAngles;

        // 1 when facing the target, 0.5 at 90 degrees off, 0 at 180, so the unit slows while it
        // turns.
        float moveModifier =  (180 - Mathf.Abs(Quaternion.Angle(currentOrientation, lookRotation))) / 180;

        Velocity = currentOrientation * Vector3.forward;
        if (slowDownAtEnd)
            Velocity *= speedModifier;
        Velocity *= MaxMoveSpeed;

        Velocity *= moveModifier;

        // Only yaw is replaced; the x and z tilt are kept.
        _transform.rotation = Quaternion.Euler(currentRotation.x, orientationEulerAngles.y, currentRotation.z);
        
        if (stopWhenBlocked) {
            Vector3 vel = Velocity.normalized;
            // The bow probe sits half the unit's flt_gridY in cells ahead (flt_gridY 4 gives 10
            // units); the second probe is a fixed 7.5 units ahead.
            Vector3 detectBow = _transform.position + vel * GridObject.flt_gridY / 2f * cscr_PathManager.flt_cellSize;
            Vector3 detectNavigator = _transform.position + vel * 7.5f;

            TwoDimensionalIndex bowCell = cscr_PathManager.Instance.WorldToGrid(detectBow);
            TwoDimensionalIndex navigatorCell = cscr_PathManager.Instance.WorldToGrid(detectNavigator);

            // An off-grid probe index throws, and the catch treats that as blocked.
            try {
                if (grid[bowCell[0], bowCell[1]] == 255 || grid[navigatorCell[0], navigatorCell[1]] == 255)
                    if (!Mathf.Approximately(currentRotation.y, lookRotationEulerAngles.y))
                        Velocity = Vector3.zero;
            } catch (Exception) {
                // we're trying to go out of bounds. Stop!
                Velocity = Vector3.zero;
            }
        }

        // Uses Manhattan distance on x and z; if this frame's step would reach or pass the final
        // destination, the unit snaps there and stops. Example: remaining (1,0,1) sums to 2 and a
        // step of (1.5,0,1) sums to 2.5, so it snaps.
        Vector3 targetDestinationDiff = destinations[destinations.Length - 1] - _transform.position;
        Vector3 absoluteDifference = new Vector3(Mathf.Abs(targetDestinationDiff.x), 0, Mathf.Abs(targetDestinationDiff.z));
        Vector3 movementDelta = Velocity * Time.deltaTime;
        Vector3 absMovementDelta = new Vector3(Mathf.Abs(movementDelta.x), 0, Mathf.Abs(movementDelta.z));
        if (absMovementDelta.x + absMovementDelta.y + absMovementDelta.z > absoluteDifference.x + absoluteDifference.y + absoluteDifference.z || targetDestinationDiff == Vector3.zero) {
            _transform.position = destinations[destinations.Length - 1].SetY(_transform.position.y);
            Stop(true);
        }
        else
            _transform.position += movementDelta;

        RotationDelta = Mathf.DeltaAngle(currentRotation.y, orientationEulerAngles.y);
    }

    /// <summary>
    /// Stops the AI Unit dead in its tracks.
    /// </summary>
    /// <param name="clearPath">Should this unit clear its destinations? That will make it unable to move again.</param>
    public void Stop(bool clearPath = true) {
        // Arrived fires on every Stop, including running off the path or a zero heading.
        hasArrived = true;

        if (Arrived != null)
            Arrived();

        if (wp_waypoint != null)
            wp_waypoint.Disable();

        if (clearPath)
            lock (pathLock)
                destinations = new Vector3[0];
    }

    /// <summary>
    /// Sets auto-generated path to destinations
    /// </summary>
    /// <param name="destinations">Destination to move to in order. The destinations sent here will overwrite all other destinations, including 'Points'.</param>
    /// <exception cref="ArgumentNullException">The destinations are null.</exception>
    /// <exception cref="ArgumentException">The length of the destinations is zero.</exception>
    public void SetPathTo(params Vector3[] destinations) {
        if (destinations == null)
            throw new ArgumentNullException("destinations is null");
        if (destinations.Length == 0)
            throw new ArgumentException("What are you doing?! Use Stop() instead!");

        // This is the only place that clears hasArrived, so it is the only way to resume after
        // Stop.
        hasArrived = false;

        lock (pathLock)
            this.destinations = destinations;

        if (wp_waypoint != null) {
            wp_waypoint.Enable(destinations[destinations.Length - 1]);
        }

        UpdatePath();
    }

    public void SetPathTo(Quaternion rotation, params Vector3[] destinations) {
        SetPathTo(destinations);
    }

    /// <summary>
    /// Called from the path manager's passes; pathLock keeps it from rebuilding the path
    /// while Update reads it.
    /// </summary>
    public void UpdatePath() {
        lock (pathLock) {
            // Set before the early returns, so Updated fires after every call.
            hasUpdated = true;

            if (PathFinder == null)
                return;

            if (destinations == null)
                return;

            if (path == null)
                path = new List<PathFinderNode>(200);

            if (!CanMove) {
                return;
            }

            Vector3 oldPos = GridObject.WorldPosition;
            TwoDimensionalIndex currentCell = cscr_PathManager.Instance.WorldToGrid(oldPos);

            if (currentCell != previousGridIndex) {
                hasMoved = true;

                previousGridIndex = currentCell;
            }

            // Counts leading destinations in the unit's cell, never the last one, and stops at the
            // first mismatch. Example: with A, B, C and the unit in both A's and B's cell, only C
            // remains.
            int toDelete = 0;
            for (int j = destinations.Length - 1, k = 0; k < j; k++) {
                if (currentCell == cscr_PathManager.Instance.WorldToGrid(destinations[k]))
                    toDelete++;
                else break;
            }
            if (toDelete > 0) {
                Vector3[] newDestinations = new Vector3[destinations.Length - toDelete];
                Array.Copy(destinations, toDelete, newDestinations, 0, newDestinations.Length);
                destinations = newDestinations;
            }

            path.Clear();
            foreach (Vector3 dest in destinations) {
                // The clamped start cell of each leg, taken from the unit or from the previous
                // destination.
                TwoDimensionalIndex startGridPosition = cscr_PathManager.Instance.GetClosestGridPosition(
                    cscr_PathManager.Instance.WorldToGrid(oldPos));

                TwoDimensionalIndex endGridPosition = cscr_PathManager.Instance.GetClosestGridPosition(
                    cscr_PathManager.Instance.WorldToGrid(dest));

                List<PathFinderNode> legPath = PathFinder.FindPath(startGridPosition, endGridPosition);
                // An unreachable leg ends the rebuild, leaving only earlier legs in path.
                if (legPath == null)
                    return;

                // Appends legPath from its last entry to its first and skips any node on the leg's
                // start cell, so joined legs do not repeat that cell.
                for (int i = legPath.Count - 1; i >= 0; i--) {
                    PathFinderNode node = legPath[i];
                    
                    if (node.X == startGridPosition[0] &&
                        node.Y == startGridPosition[1])
                        continue;

                    path.Add(node);
                }

                // The next leg starts from this destination.
                oldPos = dest;
            }

            CurrentPathIndex = 0;
        }
    }
}
