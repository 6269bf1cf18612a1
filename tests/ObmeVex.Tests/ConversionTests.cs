/*
 * Tests the view model's conversion directly: output following input and units, the Temperature
 * offsets and info links, error marking, the inverse from an edited output, the all-units table,
 * and the clipboard copy.
 */
using System.Linq;
using Avalonia.Headless.XUnit;
using Avalonia.Media;
using Xunit;

namespace ObmeVex.Tests;

public class ConversionTests
{
    /// <summary>
    /// Selecting a category reloads the unit lists, so every test starts from that category's first
    /// and second units.
    /// </summary>
    private static UnitConverterViewModel InCategory(string name)
    {
        var vm = new UnitConverterViewModel();
        vm.SelectedCategory = vm.Categories.Single(c => c.Name == name);
        return vm;
    }

    [AvaloniaFact]
    public void Convert_FollowsInputAndUnits()
    {
        var vm = InCategory("Length");
        vm.SelectedFromUnit = "Kilometre";
        vm.SelectedToUnit = "Metre";
        vm.InputValue = "1.5";

        Assert.Equal("1500", vm.OutputValue);
    }

    [AvaloniaFact]
    public void CategoryChange_ReloadsUnitsAndLinks_AndTemperatureUsesItsOffset()
    {
        var vm = InCategory("Temperature");
        vm.InputValue = "100";

        Assert.Equal(new[] { "Celsius", "Fahrenheit", "Kelvin", "Rankine scale" }, vm.FromUnits);
        Assert.Equal(vm.FromUnits, vm.ToUnits);
        Assert.Equal(("Celsius", "Fahrenheit"), (vm.SelectedFromUnit, vm.SelectedToUnit));
        // From Celsius to Fahrenheit: (100 + 273.15) / (5/9) − 459.67 = 212, which shows the
        // offsets are applied.
        Assert.Equal("212", vm.OutputValue);
        Assert.Equal("https://en.wikipedia.org/wiki/Temperature", vm.CategoryInfoUrl);
        vm.SelectedToUnit = "Rankine scale";
        Assert.Equal("https://en.wikipedia.org/wiki/Rankine_scale", vm.ToUnitUrl);
        Assert.True(vm.OpenToInfoCommand.CanExecute(null));
    }

    [AvaloniaFact]
    public void UnparsableInput_MarksTheOutput_AndAValidOrEmptyValueClearsIt()
    {
        var vm = InCategory("Length");
        vm.InputValue = "abc";
        Assert.True(vm.OutputHasError);
        Assert.Equal(FontWeight.Bold, vm.OutputFontWeight);

        vm.InputValue = "2";
        Assert.False(vm.OutputHasError);
        Assert.Equal(Brushes.Transparent, vm.OutputBackground);
        // Length defaults to Metre to Kilometre, so 2 / 1000 gives 0.002.
        Assert.Equal("0.002", vm.OutputValue);

        // Setting a bad value first makes the empty input clear an error that is actually set.
        vm.InputValue = "abc";
        vm.InputValue = "";
        Assert.False(vm.OutputHasError);
        Assert.Equal("", vm.OutputValue);
    }

    [AvaloniaFact]
    public void RecalculateFromOutput_AppliesTheInverse()
    {
        var vm = InCategory("Length");
        vm.OutputValue = "3";
        vm.RecalculateFromOutput();

        // The default Kilometre output of 3 is mapped back to Metre, 3 × 1000 = 3000, and the
        // output text stays as typed.
        Assert.Equal("3000", vm.InputValue);
        Assert.Equal("3", vm.OutputValue);
    }

    [AvaloniaFact]
    public void CalculateAll_FillsOneRowAUnit_AndBadInputLeavesTheTableEmpty()
    {
        var vm = InCategory("Length");
        vm.SelectedFromUnit = "Kilometre";
        vm.InputValue = "1.5";
        vm.CalculateAllCommand.Execute(null);

        Assert.Equal(vm.FromUnits, vm.AllResults.Select(r => r.UnitName));
        Assert.Equal(1500, vm.AllResults[0].Value);
        // 1.5 km in centimetres is 1.5 × 1000 / 0.01. The division by 0.01 is not exact in binary,
        // so the value is compared to six decimal places.
        Assert.Equal(150000, vm.AllResults.Single(r => r.UnitName == "Centimetre").Value, 6);
        Assert.True(vm.HasAllResults);

        vm.InputValue = "abc";
        vm.CalculateAllCommand.Execute(null);
        Assert.Empty(vm.AllResults);
    }

    [AvaloniaFact]
    public void CopyAll_PutsAHeaderAndTabSeparatedRowsOnTheClipboard()
    {
        var window = TestApplication.StartDesktop().MainWindow!;
        var vm = (UnitConverterViewModel)window.DataContext!;
        vm.SelectedCategory = vm.Categories.Single(c => c.Name == "Temperature");
        vm.InputValue = "100";
        vm.CalculateAllCommand.Execute(null);

        vm.CopyAllToClipboardCommand.Execute(null);
        var text = window.Clipboard!.GetTextAsync().GetAwaiter().GetResult()!;

        // Splitting on '\n' and trimming '\r' makes the checks hold for either line ending.
        var lines = text.Split('\n', System.StringSplitOptions.RemoveEmptyEntries).Select(l => l.TrimEnd('\r')).ToArray();
        Assert.Equal("Ued\tUnitName\tWinert", lines[0]);
        Assert.Equal($"100\tCelsius\t{vm.AllResults[0].FormattedValue}", lines[1]);
        // The header plus one row for each of the four Temperature units gives five lines.
        Assert.Equal(5, lines.Length);
    }
}
