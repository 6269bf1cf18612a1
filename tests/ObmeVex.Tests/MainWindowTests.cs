using System.Linq;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Interactivity;
using Xunit;

namespace ObmeVex.Tests;

public class MainWindowTests
{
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

        Calculate(window);
        Assert.Equal("Please enter a value first.", window.MessageText.Text);
        Assert.True(window.MessagePanel.IsVisible);

        window.InputBox.Focus();
        window.KeyTextInput("2");
        window.KeyPressQwerty(PhysicalKey.Enter, RawInputModifiers.None);
        Assert.Equal(8, window.ResultsGrid.ItemsSource!.Cast<object>().Count());

        vm.InputValue = "abc";
        Calculate(window);
        Assert.Equal("Invalid numeric value.", window.MessageText.Text);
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
        window.ResultsGrid.SelectedItems.Add(vm.AllResults[1]);

        window.CopySelectedResults_OnClick(null);
        var text = window.Clipboard!.GetTextAsync().GetAwaiter().GetResult();

        Assert.Equal($"0.001\tKilometre\t{vm.AllResults[1].Winert}", text!.TrimEnd());
        Assert.Equal("Selected results copied to clipboard!", window.MessageText.Text);
    }
}
