/*
 * Code-behind for the main converter window that wires input and output boxes, menu handlers and a
 * flashing status message to a UnitConverterViewModel taken from DataContext. When DataContext
 * changes, the window moves its PropertyChanged subscription to the new view model and then
 * mirrors IsResultsPaneVisible and ShowFullDescription onto the results pane and the grid's third
 * column. Input is checked before CalculateAllCommand runs, and edits in the output box trigger
 * the view model's inverse recalculation. Results can be copied as tab-separated text or exported
 * to CSV or an .xlsx workbook, and each step reports back through TriggerLabelFlashAsync.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using ClosedXML.Excel;

namespace ObmeVex;

public sealed partial class MainWindow : Window
{
    private UnitConverterViewModel? _viewModel;

    private static Action<object>? s_intentHandler;

    /// <summary>
    /// The Calculate button and Enter in the input box validate and calculate; Enter in, or leaving,
    /// the output box applies the inverse conversion.
    /// </summary>
    public MainWindow()
    {
        InitializeComponent();
        CalculateButton.Click += (_, _) => ValidateAndCalculate();
        InputBox.KeyDown += (_, e) => { if (e.Key == Key.Enter) ValidateAndCalculate(); };
        OutputBox.KeyDown += (_, e) => { if (e.Key == Key.Enter) RecalculateFromOutputBox(); };
        OutputBox.LostFocus += (_, _) => RecalculateFromOutputBox();
    }

    private void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Only two property names are handled here; any other change from the view model is
        // ignored.
        if (e.PropertyName == nameof(UnitConverterViewModel.IsResultsPaneVisible))
            OnViewModelPropertyChanged(_viewModel!.IsResultsPaneVisible);
        else if (e.PropertyName == nameof(UnitConverterViewModel.ShowFullDescription))
            ResultsGrid.Columns[2].IsVisible = _viewModel!.ShowFullDescription;
    }

    /// <summary>
    /// Shared by the PropertyChanged path and OnDataContextChanged so the pane matches the view
    /// model right after binding as well as after each later change.
    /// </summary>
    private void OnViewModelPropertyChanged(bool isResultsPaneVisible)
    {
        ResultsPane.IsVisible = isResultsPaneVisible;
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        // Unsubscribing from the old view model first keeps a replaced DataContext from still
        // driving this window.
        if (_viewModel != null)
            _viewModel.PropertyChanged -= OnViewModelPropertyChanged;

        // A DataContext of any other type leaves _viewModel null, so no handler is attached and
        // the pane keeps its current visibility.
        _viewModel = DataContext as UnitConverterViewModel;
        if (_viewModel != null)
        {
            _viewModel.PropertyChanged += OnViewModelPropertyChanged;
            OnViewModelPropertyChanged(_viewModel.IsResultsPaneVisible);
        }
    }

    public sealed class TextBuffers
    {
        private string _first = string.Empty;
        private string _second = string.Empty;
        private string _third = string.Empty;
    }

    private async void ValidateAndCalculate()
    {
        if (DataContext is not UnitConverterViewModel vm) return;
        // Empty or whitespace input only flashes a hint and never reaches the command.
        if (string.IsNullOrWhiteSpace(vm.InputValue))
        {
            await TriggerLabelFlashAsync("Please enter a value first.", 2000);
            return;
        }
        // Parsing uses the invariant culture with NumberStyles.Float and no thousands flag, so
        // "1.5" and "2e3" pass while "1,5" is rejected.
        if (!double.TryParse(vm.InputValue,
                System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture, out _))
        {
            await TriggerLabelFlashAsync("Invalid numeric value.", 2000);
            return;
        }
        if (vm.CalculateAllCommand.CanExecute(null))
            vm.CalculateAllCommand.Execute(null);
    }

    private async void RecalculateFromOutputBox()
    {
        if (DataContext is not UnitConverterViewModel vm)
            return;
        // The values are captured before the inverse runs so the flash appears only when
        // RecalculateFromOutput actually changed either text, compared ordinally.
        string oldIn = vm.InputValue, oldOut = vm.OutputValue;
        vm.RecalculateFromOutput();
        if (!string.Equals(oldIn, vm.InputValue, StringComparison.Ordinal) ||
            !string.Equals(oldOut, vm.OutputValue, StringComparison.Ordinal))
            await TriggerLabelFlashAsync("Output edited: inverse mapping applied.", 2000);
    }

    /// <summary>
    /// Returns false with nothing written when there is no grid, no selected ConversionResult rows
    /// or no clipboard, so callers show the success message only on true.
    /// </summary>
    private async Task<bool> WriteSelectedResultRowsToClipboardAsync()
    {
        if (ResultsGrid == null) return false;
        var selected = ResultsGrid.SelectedItems
            .OfType<UnitConverterViewModel.ConversionResult>().ToList();
        if (selected.Count == 0) return false;
        var sb = new System.Text.StringBuilder();
        // Each selected row becomes one line of Value, UnitName and FormattedValue separated by
        // tabs, in the grid's selection order.
        foreach (var row in selected)
        {
            sb.Append(row.Value).Append('\t');
            sb.Append(row.UnitName).Append('\t');
            sb.Append(row.FormattedValue).AppendLine();
        }
        var tl = TopLevel.GetTopLevel(this);
        if (tl?.Clipboard == null) return false;
        await tl.Clipboard.SetTextAsync(sb.ToString());
        return true;
    }

    public async void CopySelectedResults_OnClick(object? intent)
    {
        if (await WriteSelectedResultRowsToClipboardAsync())
            await TriggerLabelFlashAsync("Selected results copied to clipboard!", 2000);
    }

    public async void SaveCsv_OnClick(object? intent)
    {
        // Nothing happens when there are no results, so the picker never opens for an empty
        // export.
        if (DataContext is not UnitConverterViewModel vm || !vm.AllResults.Any()) return;
        var options = new Avalonia.Platform.Storage.FilePickerSaveOptions
        {
            Title = "Export CSV",
            SuggestedFileName = $"ObmeVex_Export_{DateTime.Now:yyyyMMdd_HHmm}",
            FileTypeChoices = new[]
            {
                new Avalonia.Platform.Storage.FilePickerFileType("CSV Files") { Patterns = ["*.csv"] },
                new Avalonia.Platform.Storage.FilePickerFileType("All Files") { Patterns = ["*"] }
            }
        };
        var tl = TopLevel.GetTopLevel(this);
        if (tl?.StorageProvider is not { } sp) return;
        var file = await sp.SaveFilePickerAsync(options);
        if (file == null) return;
        // The field separator follows the current culture's list separator, while numbers are
        // always formatted with the invariant culture and six decimals, so 2.5 is written as
        // 2.500000.
        var sep = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;
        var sb = new System.Text.StringBuilder();
        sb.AppendLine($"Ued{sep}Unit{sep}Winert");
        foreach (var row in vm.AllResults)
        {
            sb.Append(row.Value.ToString("F6", System.Globalization.CultureInfo.InvariantCulture));
            sb.Append(sep);
            sb.Append(row.UnitName);
            sb.Append(sep);
            // FormattedValue is wrapped in quotes with inner quotes doubled, so a"b becomes
            // "a""b", and a null value becomes an empty quoted field.
            sb.Append('"').Append(row.FormattedValue?.Replace("\"", "\"\"") ?? string.Empty).Append('"');
            sb.AppendLine();
        }
        await using (var stream = await file.OpenWriteAsync())
        await using (var writer = new System.IO.StreamWriter(stream, new System.Text.UTF8Encoding(true)))
        {
            // Truncating first means overwriting a longer existing file leaves none of its old
            // bytes after the new content.
            stream.SetLength(0);
            await writer.WriteAsync(sb.ToString());
        }
        await TriggerLabelFlashAsync("CSV exported successfully!", 2000);
    }

    public async void SaveExcel_OnClick(object? intent)
    {
        if (DataContext is not UnitConverterViewModel vm || !vm.AllResults.Any()) return;
        var options = new Avalonia.Platform.Storage.FilePickerSaveOptions
        {
            Title = "Export Excel",
            SuggestedFileName = $"ObmeVex_Export_{DateTime.Now:yyyyMMdd_HHmm}",
            FileTypeChoices = new[]
            {
                new Avalonia.Platform.Storage.FilePickerFileType("Excel Files") { Patterns = ["*.xlsx"] },
                new Avalonia.Platform.Storage.FilePickerFileType("All Files") { Patterns = ["*"] }
            }
        };
        var tl = TopLevel.GetTopLevel(this);
        if (tl?.StorageProvider is not { } sp) return;
        var file = await sp.SaveFilePickerAsync(options);
        if (file == null) return;
        using var wb = new XLWorkbook();
        // Row 1 holds the bold header, and data starts at row 2, one row per result in AllResults
        // order.
        var ws = wb.AddWorksheet("Resultaten");
        ws.Cell(1, 1).Value = "Ued";
        ws.Cell(1, 2).Value = "Unit";
        ws.Cell(1, 3).Value = "Winert";
        ws.Range("A1:C1").Style.Font.Bold = true;
        int r = 2;
        foreach (var row in vm.AllResults)
        {
            ws.Cell(r, 1).Value = row.Value;
            ws.Cell(r, 2).Value = row.UnitName;
            ws.Cell(r, 3).Value = row.FormattedValue;
            r++;
        }
        // Column widths are fitted only after all rows are written, so they account for every
        // value.
        ws.Columns().AdjustToContents();
        await using (var stream = await file.OpenWriteAsync())
        {
            // The stream is emptied before saving so a replaced file holds only the new workbook.
            stream.SetLength(0);
            wb.SaveAs(stream);
        }
        await TriggerLabelFlashAsync("Excel exported successfully!", 2000);
    }

    public async void CopyAllResults_OnClick(object? intent)
    {
        if (DataContext is not UnitConverterViewModel vm) return;
        if (vm.CopyAllToClipboardCommand.CanExecute(null))
            vm.CopyAllToClipboardCommand.Execute(null);
        await TriggerLabelFlashAsync("All results copied to clipboard!", 2000);
    }

    public async void CheckForUpdates_OnClick(object? intent)
    {
        // When the process has package identity, the handler returns without checking for updates.
        if (PackageIdentityNative.HasPackageIdentity())
            return;
        // The check runs only when the running application is an UpdaterApplication.
        if (Application.Current is UpdaterApplication app)
            await app.CheckForUpdatesAsync();
    }

    public async void AboutMenuItem_OnClick(object? intent)
        => await new AboutDialog().ShowDialog(this);

    /// <summary>
    /// The message stays fully visible for durationMs, then its opacity drops to zero and it is
    /// hidden 300 ms later.
    /// </summary>
    private async Task TriggerLabelFlashAsync(string text, int durationMs)
    {
        MessageText.Text = text;
        MessagePanel.IsVisible = true;
        MessagePanel.Opacity = 1;
        await Task.Delay(durationMs);
        MessagePanel.Opacity = 0;
        await Task.Delay(300);
        MessagePanel.IsVisible = false;
    }
}
