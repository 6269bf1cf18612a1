/*
 * Holds the converter's unit data: twenty-one numbered categories, each unit with its factor to
 * the category's base unit. InitializeTable fills the number-to-name table first. Each
 * RegisterCategory method then passes its number and units to Register, which appends the category
 * name to names and one ConversionRecord per unit to records. Map, Categories and Convert only
 * read those two collections. Offsets stay zero except where RegisterCategory04 rewrites the
 * Celsius and Fahrenheit records.
 */
using System.Collections.Generic;
using System.Linq;

namespace ObmeVex;

/// <summary>
/// The categories and their units. A value converts through the category's base unit:
/// base = (value + Offset) x Factor; only temperatures have an offset.
/// </summary>
public sealed partial class ResourceTable
{
    /// <summary>
    /// Factor is how many base units one of this unit makes, and Offset is added before scaling.
    /// Records are immutable, so changing one means replacing it with a copy made by a with
    /// expression.
    /// </summary>
    public sealed record ConversionRecord(string Category, double Factor, double Offset);

    /// <summary>
    /// Starts empty; Register reads it by number, so InitializeTable must have run before any
    /// RegisterCategory method.
    /// </summary>
    private Dictionary<int, string> categoryNames = new Dictionary<int, string>();

    /// <summary>
    /// Category name to its unit names, both in registration order.
    /// </summary>
    public Dictionary<string, List<string>> Map()
        => names.ToDictionary(name => name, name => records.Where(r => r.Value.Category == name).Select(r => r.Key).ToList());

    /// <summary>
    /// The categories in registration order, each with its number.
    /// </summary>
    public IEnumerable<NamedValue> Categories()
        => names.Select(name => new NamedValue(name, categoryNames.First(pair => pair.Value == name).Key));

    /// <summary>
    /// Goes from the source unit to the base unit, then out to the target unit. For 1.5 Kilometre
    /// to Metre: (1.5 + 0) × 1000 / 1 − 0 = 1500. For 100 Celsius to Fahrenheit: (100 + 273.15) × 1
    /// / (5/9) − 459.67 = 671.67 − 459.67 = 212.
    /// </summary>
    public double Convert(double value, string fromUnit, string toUnit)
    {
        ConversionRecord from = records[fromUnit];
        ConversionRecord to = records[toUnit];
        return (value + from.Offset) * from.Factor / to.Factor - to.Offset;
    }

    /// <summary>
    /// The Wikipedia article of a category or unit, whose names are article titles; none for no
    /// name.
    /// </summary>
    public static string? InfoUrl(string? name)
        => name == null ? null : "https://en.wikipedia.org/wiki/" + name.Replace(' ', '_');

    /// <summary>
    /// Assigns a new dictionary rather than adding to the old one, so the number-to-name table
    /// holds exactly these twenty-one entries.
    /// </summary>
    private void InitializeTable()
    {
        categoryNames = new Dictionary<int, string>
        {
            [1] = "Length", [2] = "Mass", [3] = "Time", [4] = "Temperature", [5] = "Area",
            [6] = "Energy", [7] = "Power (physics)", [8] = "Volume", [9] = "Speed", [10] = "Angle",
            [11] = "Acceleration", [12] = "Electric current", [13] = "Electric charge",
            [14] = "Illuminance", [15] = "Electrical resistance", [16] = "Voltage", [17] = "Force",
            [18] = "Data storage", [19] = "Pressure", [20] = "Density", [21] = "Frequency"
        };
    }

    /// <summary>
    /// Adds the category name once and then one record per unit, each with a zero offset.
    /// </summary>
    private void Register(int category, params (string Unit, double Factor)[] units)
    {
        // The number must be a key in categoryNames; the name found here is the string that Map
        // and Categories later match on.
        string name = categoryNames[category];
        names.Add(name);
        foreach (var (unit, factor) in units)
        {
            // Every record takes the category name, which Map relies on to group units back under
            // their category.
            records.Add(unit, new ConversionRecord(name, factor, 0));
        }
    }

    /// <summary>
    /// Shared exact factors in SI units (kilograms, metres per second squared, metres, metres per
    /// second), so derived units below build on them rather than repeating literals.
    /// </summary>
    private const double Pound = 0.45359237;
    private const double StandardGravity = 9.80665;
    private const double Foot = 0.3048;
    private const double SpeedOfLight = 299792458;

    private void RegisterCategory01() => Register(1, ("Metre", 1), ("Kilometre", 1000), ("Centimetre", 0.01),
        ("Millimetre", 0.001), ("Inch", 0.0254), ("Foot (unit)", Foot), ("Yard", 0.9144), ("Mile", 1609.344));

    private void RegisterCategory02() => Register(2, ("Kilogram", 1), ("Gram", 0.001), ("Milligram", 1e-6),
        ("Tonne", 1000), ("Pound (mass)", Pound), ("Ounce", Pound / 16), ("Stone (unit)", Pound * 14),
        ("Short ton", Pound * 2000));

    private void RegisterCategory03() => Register(3, ("Second", 1), ("Millisecond", 1e-3), ("Microsecond", 1e-6),
        ("Minute", 60), ("Hour", 3600), ("Day", 86400), ("Week", 604800), ("Fortnight", 1209600));

    /// <summary>
    /// Kelvin is the base with factor 1 and offset 0. Celsius and Fahrenheit need their offsets
    /// added after registration, because Register always writes zero.
    /// </summary>
    private void RegisterCategory04()
    {
        Register(4, ("Celsius", 1), ("Fahrenheit", 5.0 / 9), ("Kelvin", 1), ("Rankine scale", 5.0 / 9));
        // Replaces the whole record with a copy that differs only in Offset.
        records["Celsius"] = records["Celsius"] with { Offset = 273.15 };
        records["Fahrenheit"] = records["Fahrenheit"] with { Offset = 459.67 };
    }

    private void RegisterCategory05() => Register(5, ("Square metre", 1), ("Square kilometre", 1e6),
        ("Square centimetre", 1e-4), ("Hectare", 1e4), ("Acre", 4046.8564224), ("Square mile", 2589988.110336),
        ("Square foot", Foot * Foot), ("Square inch", 0.00064516));

    private void RegisterCategory06() => Register(6, ("Joule", 1), ("Kilojoule", 1000), ("Calorie", 4.184),
        ("Kilowatt-hour", 3.6e6), ("Electronvolt", 1.602176634e-19), ("British thermal unit", 1055.05585262),
        ("Erg", 1e-7));

    /// <summary>
    /// Horsepower is built from 550 foot-pounds-force per second: 550 × Foot × Pound ×
    /// StandardGravity, about 745.7 watts.
    /// </summary>
    private void RegisterCategory07() => Register(7, ("Watt", 1), ("Kilowatt", 1000), ("Megawatt", 1e6),
        ("Horsepower", 550 * Foot * Pound * StandardGravity), ("Metric horsepower", 75 * StandardGravity));

    private void RegisterCategory08() => Register(8, ("Cubic metre", 1), ("Litre", 0.001), ("Millilitre", 1e-6),
        ("Cubic foot", Foot * Foot * Foot), ("Cubic inch", 1.6387064e-5), ("US gallon", 0.003785411784),
        ("Imperial gallon", 0.00454609));

    private void RegisterCategory09() => Register(9, ("Metre per second", 1), ("Kilometre per hour", 1 / 3.6),
        ("Miles per hour", 0.44704), ("Foot per second", Foot), ("Knot (unit)", 1852 / 3600.0),
        ("Speed of light", SpeedOfLight));

    private void RegisterCategory10() => Register(10, ("Radian", 1), ("Degree (angle)", System.Math.PI / 180),
        ("Gradian", System.Math.PI / 200), ("Arcminute", System.Math.PI / 10800),
        ("Arcsecond", System.Math.PI / 648000), ("Turn (angle)", 2 * System.Math.PI));

    private void RegisterCategory11() => Register(11, ("Metre per second squared", 1),
        ("Standard gravity", StandardGravity), ("Gal (unit)", 0.01), ("Foot per second squared", Foot));

    private void RegisterCategory12() => Register(12, ("Ampere", 1), ("Milliampere", 0.001), ("Kiloampere", 1000),
        ("Abampere", 10), ("Statampere", 0.1 / SpeedOfLight));

    private void RegisterCategory13() => Register(13, ("Coulomb", 1), ("Ampere-hour", 3600),
        ("Milliampere-hour", 3.6), ("Elementary charge", 1.602176634e-19), ("Abcoulomb", 10),
        ("Statcoulomb", 0.1 / SpeedOfLight));

    /// <summary>
    /// One foot-candle is spread over a square foot, so it is 1 / Foot², about 10.764 lux.
    /// </summary>
    private void RegisterCategory14() => Register(14, ("Lux", 1), ("Kilolux", 1000), ("Foot-candle", 1 / (Foot * Foot)),
        ("Phot", 1e4));

    private void RegisterCategory15() => Register(15, ("Ohm", 1), ("Milliohm", 0.001), ("Kilohm", 1000),
        ("Megohm", 1e6), ("Abohm", 1e-9), ("Statohm", SpeedOfLight * SpeedOfLight * 1e-5));

    private void RegisterCategory16() => Register(16, ("Volt", 1), ("Millivolt", 0.001), ("Kilovolt", 1000),
        ("Abvolt", 1e-8), ("Statvolt", SpeedOfLight * 1e-6));

    private void RegisterCategory17() => Register(17, ("Newton (unit)", 1), ("Kilonewton", 1000), ("Dyne", 1e-5),
        ("Kilogram-force", StandardGravity), ("Pound-force", Pound * StandardGravity),
        ("Poundal", Pound * Foot));

    /// <summary>
    /// Kilobyte and Megabyte use powers of 1000, while Kibibyte and Mebibyte use powers of 1024.
    /// Bit is one eighth of the Byte base.
    /// </summary>
    private void RegisterCategory18() => Register(18, ("Byte", 1), ("Bit", 0.125), ("Kilobyte", 1e3),
        ("Megabyte", 1e6), ("Gigabyte", 1e9), ("Terabyte", 1e12), ("Kibibyte", 1024), ("Mebibyte", 1048576));

    /// <summary>
    /// Pound per square inch divides the pound-force (Pound × StandardGravity) by the square-inch
    /// factor 0.00064516 m² used for Area.
    /// </summary>
    private void RegisterCategory19() => Register(19, ("Pascal (unit)", 1), ("Kilopascal", 1000), ("Bar (unit)", 1e5),
        ("Standard atmosphere (unit)", 101325), ("Torr", 101325 / 760.0),
        ("Pound per square inch", Pound * StandardGravity / 0.00064516), ("Millimetre of mercury", 133.322387415));

    private void RegisterCategory20() => Register(20, ("Kilogram per cubic metre", 1),
        ("Gram per cubic centimetre", 1000), ("Pound per cubic foot", Pound / (Foot * Foot * Foot)),
        ("Pound per cubic inch", Pound / 1.6387064e-5));

    /// <summary>
    /// Revolutions per minute becomes hertz by dividing by 60 seconds.
    /// </summary>
    private void RegisterCategory21() => Register(21, ("Hertz", 1), ("Kilohertz", 1e3), ("Megahertz", 1e6),
        ("Gigahertz", 1e9), ("Revolutions per minute", 1 / 60.0));
}
