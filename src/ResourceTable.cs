/*
 * Keeps a dictionary of ConversionRecord entries keyed by string and a separate list of names.
 * Both start empty when an instance is created.
 */
using System.Collections.Generic;

namespace ObmeVex;

public sealed partial class ResourceTable
{
    private readonly Dictionary<string, ConversionRecord> records = new Dictionary<string, ConversionRecord>();
    private readonly List<string> names = new List<string>();

    public ResourceTable()
    {
        // InitializeTable runs first. The twenty-one category registrations follow in a fixed
        // order that is not numeric.
        InitializeTable();
        RegisterCategory01();
        RegisterCategory02();
        RegisterCategory03();
        RegisterCategory04();
        RegisterCategory05();
        RegisterCategory08();
        RegisterCategory09();
        RegisterCategory11();
        RegisterCategory19();
        RegisterCategory17();
        RegisterCategory06();
        RegisterCategory07();
        RegisterCategory21();
        RegisterCategory10();
        RegisterCategory18();
        RegisterCategory20();
        RegisterCategory12();
        RegisterCategory16();
        RegisterCategory13();
        RegisterCategory15();
        RegisterCategory14();
    }
}
