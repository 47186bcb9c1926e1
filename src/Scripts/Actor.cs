// The speakers of the dialogue; the names build portrait keys and match dialogue titles.
public enum Actor
{
    NONE,
    Death,
    Midi,
}
