/*
 * Drives a shown MainWindow through its controls and handlers: Calculate and Enter messages, the
 * inverse applied from the output box, pane and column visibility, copying selected rows, and CSV
 * and Excel exports. The exports write through a DispatchProxy save picker.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using ClosedXML.Excel;
using Xunit;

namespace ObmeVex.Tests;

public class MainWindowTests
{
    /// <summary>
    /// Shows the window with a fresh view model, which starts in Length, so the grid tests expect
    /// its eight units.
    /// </summary>
    private static MainWindow ShowWindow()
    {
        var window = new MainWindow { DataContext = new UnitConverterViewModel() };
        window.Show();
        return window;
    }

    private static void Calculate(MainWindow window) => window.CalculateButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

    [AvaloniaFact]
    public void Calculate_FlashesForEmptyOrBadInput_AndFillsTheGridForAGoodValue()
    {
        var window = ShowWindow();
        var vm = (UnitConverterViewModel)window.DataContext!;

        // The input is still empty here, so the button reports a message instead of filling the
        // grid.
        Calculate(window);
        Assert.Equal("Please enter a value first.", window.MessageText.Text);
        Assert.True(window.MessagePanel.IsVisible);

        window.InputBox.Focus();
        window.KeyTextInput("2");
        window.KeyPressQwerty(PhysicalKey.Enter, RawInputModifiers.None);
        // Enter in the input box fills the grid with one row per Length unit, eight in all.
        Assert.Equal(8, window.ResultsGrid.ItemsSource!.Cast<object>().Count());

        vm.InputValue = "abc";
        Calculate(window);
        Assert.Equal("Invalid numeric value.", window.MessageText.Text);
        // The button rejects the bad value with a message, and the eight earlier rows are expected
        // to remain.
        Assert.Equal(8, vm.AllResults.Count);
    }

    [AvaloniaFact]
    public void OutputBoxEnter_AppliesTheInverseAndSaysSo()
    {
        var window = ShowWindow();
        var vm = (UnitConverterViewModel)window.DataContext!;

        window.OutputBox.Focus();
        window.KeyTextInput("3");
        window.KeyPressQwerty(PhysicalKey.Enter, RawInputModifiers.None);

        // Enter in the output box runs the inverse: 3 km back to 3000 m.
        Assert.Equal("3000", vm.InputValue);
        Assert.Equal("Output edited: inverse mapping applied.", window.MessageText.Text);
    }

    [AvaloniaFact]
    public void PaneToggleAndFullDescription_ShowAndHideTheirParts()
    {
        var window = ShowWindow();
        var vm = (UnitConverterViewModel)window.DataContext!;
        Assert.False(window.ResultsPane.IsVisible);

        vm.ToggleResultsPaneCommand.Execute(null);
        Assert.True(window.ResultsPane.IsVisible);
        vm.ToggleResultsPaneCommand.Execute(null);
        Assert.False(window.ResultsPane.IsVisible);

        vm.ShowFullDescription = false;
        // Column index 2 is the one bound to ShowFullDescription.
        Assert.False(window.ResultsGrid.Columns[2].IsVisible);
        vm.ShowFullDescription = true;
        Assert.True(window.ResultsGrid.Columns[2].IsVisible);
    }

    [AvaloniaFact]
    public void CopySelected_PutsTheSelectedRowsTabSeparatedOnTheClipboard()
    {
        var window = ShowWindow();
        var vm = (UnitConverterViewModel)window.DataContext!;
        vm.ToggleResultsPaneCommand.Execute(null);
        vm.InputValue = "1";
        vm.CalculateAllCommand.Execute(null);
        // Row 1 is Kilometre, so one metre reads 0.001 there.
        window.ResultsGrid.SelectedItems.Add(vm.AllResults[1]);

        window.CopySelectedResults_OnClick(null);
        var text = window.Clipboard!.GetTextAsync().GetAwaiter().GetResult();

        // TrimEnd drops the line break after the single copied row.
        Assert.Equal($"0.001\tKilometre\t{vm.AllResults[1].FormattedValue}", text!.TrimEnd());
        Assert.Equal("Selected results copied to clipboard!", window.MessageText.Text);
    }

    [AvaloniaFact]
    public void Exports_HeadEachColumnByWhatItHolds_AndReplaceALongerFile()
    {
        var window = ShowWindow();
        // The headless platform has no file picker, so the window gets SavePicker as its own.
        typeof(TopLevel).GetField("_storageProvider", BindingFlags.NonPublic | BindingFlags.Instance)!
            .SetValue(window, DispatchProxy.Create<IStorageProvider, SavePicker>());
        var vm = (UnitConverterViewModel)window.DataContext!;
        vm.InputValue = "2";
        vm.CalculateAllCommand.Execute(null);
        // The CSV header and cells are expected to be joined with the current culture's list
        // separator.
        var sep = CultureInfo.CurrentCulture.TextInfo.ListSeparator;

        SavePicker.FilePath = Path.Combine(Path.GetTempPath(), "ObmeVex.Tests.csv");
        // The 5000-character file is longer than the export. Because the picker opens it without
        // truncating, the line count of nine (header plus eight rows) shows that the export
        // removes any old bytes left behind.
        File.WriteAllText(SavePicker.FilePath, new string('X', 5000));
        window.SaveCsv_OnClick(null);
        TestApplication.Pump(() => window.MessageText.Text == "CSV exported successfully!");
        var lines = File.ReadAllLines(SavePicker.FilePath);
        Assert.Equal($"Ued{sep}Unit{sep}Winert", lines[0]);
        // The first column is written with six decimals, and the formatted value is quoted.
        Assert.Equal($"2.000000{sep}Metre{sep}\"2\"", lines[1]);
        Assert.Equal(9, lines.Length);

        // Reuses the same picker with an .xlsx path for the Excel export.
        SavePicker.FilePath = Path.ChangeExtension(SavePicker.FilePath, ".xlsx");
        window.SaveExcel_OnClick(null);
        TestApplication.Pump(() => window.MessageText.Text == "Excel exported successfully!");
        using var workbook = new XLWorkbook(SavePicker.FilePath);
        var sheet = workbook.Worksheet(1);
        Assert.Equal("Ued", sheet.Cell(1, 1).GetString());
        Assert.Equal(2.0, sheet.Cell(2, 1).GetDouble());
        Assert.Equal("Unit", sheet.Cell(1, 2).GetString());
    }

    /// <summary>
    /// Answers the save picker with FilePath, and opens it for writing without truncating it, as
    /// some platforms' storage files do.
    /// </summary>
    public class SavePicker : DispatchProxy
    {
        /// <summary>
        /// Static because each DispatchProxy.Create call makes a new instance, and the picker and
        /// the file it returns must share this path.
        /// </summary>
        public static string FilePath = "";

        /// <summary>
        /// Dispatches on the member name. SaveFilePickerAsync returns a second proxy acting as the
        /// file, and that file's OpenWriteAsync opens FilePath with OpenOrCreate, which keeps any
        /// existing bytes. Any other member throws, so the exports may touch only these two.
        /// </summary>
        protected override object? Invoke(MethodInfo? method, object?[]? args) => method!.Name switch
        {
            "SaveFilePickerAsync" => Task.FromResult<IStorageFile?>(Create<IStorageFile, SavePicker>()),
            "OpenWriteAsync" => Task.FromResult<Stream>(new FileStream(FilePath, FileMode.OpenOrCreate, FileAccess.Write)),
            _ => throw new NotSupportedException(method.Name)
        };
    }
}
