/// <summary>
/// Plain holder that pairs an arrival flag with a text content and an index.
/// </summary>
public class BoolAndString
{
    public bool isArrive;
    public string content;
    public int index;
}
