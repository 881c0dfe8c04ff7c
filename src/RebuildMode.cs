public enum RebuildMode
{
    RebuildAll,
    PointAdded,
    MoveLastVertices
}
