/// <summary>
/// Moments a snapshot is taken for; declared outside the InGame namespace.
/// </summary>
public enum SnapshotType
{
    FloorEventOccured = 0,
    FloorMoved = 1,
}
