/// <summary>
/// Holds a hash code and a Next index, both as int fields.
/// </summary>
internal struct Link
{
    public int HashCode;
    public int Next;
}
