using UnityEngine;

/// <summary>
/// Moves and zooms the camera that shows the floor. Focus targets are kept inside the bounds of
/// the rooms seen so far. While locked, focus and zoom requests are ignored; an auto move still
/// runs.
/// </summary>
public class LevelCamera : MonoBehaviour
{
    [SerializeField] private float sizeAtZoomOne = 450f;
    [SerializeField] private float focusSpeed = 1500f;
    [SerializeField] private float autoMoveSpeed = 60f;

    private Camera levelCamera;
    private bool isLocked;

    private bool hasBounds;
    private Cell minBound;
    private Cell maxBound;

    private Vector3 targetPosition;
    private float moveSpeed;
    private bool isAutoMoving;
    private bool isAutoMoveLooped;
    private Vector3 autoMoveReturnPosition;

    private float targetSize;
    private float zoomSpeed;

    public bool IsBlurred { get; private set; }

    void Awake()
    {
        levelCamera = GetComponent<Camera>();
        targetPosition = transform.position;
        targetSize = levelCamera.orthographicSize;
    }

    void Update()
    {
        transform.position = Vector3.MoveTowards(transform.position, targetPosition, moveSpeed * Time.deltaTime);
        float size = levelCamera.orthographicSize;
        levelCamera.orthographicSize = size < targetSize ? Mathf.Min(size + zoomSpeed * Time.deltaTime, targetSize) : Mathf.Max(size - zoomSpeed * Time.deltaTime, targetSize);

        // A looped auto move turns back at each end.
        if (isAutoMoving && isAutoMoveLooped && transform.position == targetPosition)
        {
            Vector3 nextPosition = autoMoveReturnPosition;
            autoMoveReturnPosition = targetPosition;
            targetPosition = nextPosition;
        }
    }

    Vector3 Position(Cell cell)
    {
        return Level.CellPosition(cell) + new Vector3(0, 0, transform.position.z);
    }

    public void ResetBounds()
    {
        hasBounds = false;
    }

    public void AddBound(Cell location)
    {
        minBound = hasBounds ? new Cell(Mathf.Min(minBound.x, location.x), Mathf.Min(minBound.y, location.y)) : location;
        maxBound = hasBounds ? new Cell(Mathf.Max(maxBound.x, location.x), Mathf.Max(maxBound.y, location.y)) : location;
        hasBounds = true;
    }

    public void FocusOn(Cell location, bool animate = true)
    {
        if (isLocked)
        {
            return;
        }
        if (hasBounds)
        {
            location = new Cell(Mathf.Clamp(location.x, minBound.x, maxBound.x), Mathf.Clamp(location.y, minBound.y, maxBound.y));
        }
        isAutoMoving = false;
        targetPosition = Position(location);
        moveSpeed = focusSpeed;
        if (!animate)
        {
            transform.position = targetPosition;
        }
    }

    /// <summary>
    /// Zoom 2 shows half the height of zoom 1; an animated zoom takes time seconds.
    /// </summary>
    public void SetZoom(float zoom, bool animate, float time)
    {
        if (isLocked)
        {
            return;
        }
        targetSize = sizeAtZoomOne / zoom;
        zoomSpeed = Mathf.Abs(targetSize - levelCamera.orthographicSize) / time;
        if (!animate)
        {
            levelCamera.orthographicSize = targetSize;
        }
    }

    public void Lock()
    {
        isLocked = true;
    }

    public void Unlock()
    {
        isLocked = false;
    }

    /// <summary>
    /// Drifts from one cell to the other over game time; a looped drift goes back and forth until
    /// StopAutoMove or a focus.
    /// </summary>
    public void AutoMove(Cell from, Cell to, bool loop)
    {
        transform.position = Position(from);
        autoMoveReturnPosition = transform.position;
        targetPosition = Position(to);
        moveSpeed = autoMoveSpeed;
        isAutoMoving = true;
        isAutoMoveLooped = loop;
    }

    /// <summary>
    /// A running drift stops where it is.
    /// </summary>
    public void StopAutoMove()
    {
        if (isAutoMoving)
        {
            isAutoMoving = false;
            targetPosition = transform.position;
        }
    }

    public void ToggleBlur(bool isOn)
    {
        IsBlurred = isOn;
    }
}
