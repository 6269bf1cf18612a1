/*
 * Pairs a name with an integer, and only the name is readable from outside.
 */
namespace ObmeVex;

public sealed class NamedValue
{
    private readonly string name;
    private readonly int value;

    public NamedValue(string name, int value)
    {
        this.name = name;
        this.value = value;
    }

    public string Name => name;
}
