// Whether a position is meant in world space or in the parent's local space.
public enum Dimension
{
    WorldSpace,
    LocalSpace,
}
