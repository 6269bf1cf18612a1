using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Media;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;

namespace ObmeVex;

/// <summary>
/// Conversion, the results table, the info links and the exports. Numbers are read and written in
/// the invariant culture, as the window's validation reads them.
/// </summary>
public sealed partial class UnitConverterViewModel
{
  private void ResetCategory()
  {
    Categories.Clear();
    foreach (NamedValue category in _model.Categories())
    {
      Categories.Add(category);
    }
  }

  /// <summary>
  /// Loads the category's units into both lists, selects the first and the second, then converts
  /// once.
  /// </summary>
  private void LoadUnits()
  {
    _suppressUnitAutoConvert = true;
    FromUnits.Clear();
    ToUnits.Clear();
    foreach (string unit in _model.Map()[SelectedCategory.Name])
    {
      FromUnits.Add(unit);
      ToUnits.Add(unit);
    }
    SelectedFromUnit = FromUnits[0];
    SelectedToUnit = ToUnits[1];
    _suppressUnitAutoConvert = false;
    Convert();
  }

  /// <summary>
  /// Sets the three info URLs; the commands do not exist yet while the constructor runs.
  /// </summary>
  private void RefreshUnitCommand()
  {
    CategoryInfoUrl = ResourceTable.InfoUrl(SelectedCategory?.Name)!;
    FromUnitUrl = ResourceTable.InfoUrl(SelectedFromUnit)!;
    ToUnitUrl = ResourceTable.InfoUrl(SelectedToUnit)!;
    (OpenFromInfoCommand as RelayCommand)?.RaiseCanExecuteChanged();
    (OpenToInfoCommand as RelayCommand)?.RaiseCanExecuteChanged();
  }

  private void UpdateFullDescriptionFlags(bool tableChanged)
  {
    if (tableChanged)
    {
      OnPropertyChanged(nameof(HasAllResults));
    }
  }

  /// <summary>
  /// An empty input clears the output; unparsable input marks it as an error and leaves its text.
  /// </summary>
  private void Convert()
  {
    if (string.IsNullOrWhiteSpace(InputValue))
    {
      OutputValue = string.Empty;
      MarkOutputError(false);
      return;
    }
    bool valid = TryParse(InputValue, out double value);
    MarkOutputError(!valid);
    if (valid)
    {
      OutputValue = Format(_model.Convert(value, SelectedFromUnit, SelectedToUnit));
    }
  }

  /// <summary>
  /// Recomputes the input from an edited output; unparsable output changes nothing.
  /// </summary>
  public void RecalculateFromOutput()
  {
    if (!TryParse(OutputValue, out double value))
    {
      return;
    }
    _suppressUnitAutoConvert = true;
    InputValue = Format(_model.Convert(value, SelectedToUnit, SelectedFromUnit));
    _suppressUnitAutoConvert = false;
    MarkOutputError(false);
  }

  /// <summary>
  /// One row for each unit of the category, holding the input converted to it.
  /// </summary>
  private void CalculateAllConversions()
  {
    AllResults.Clear();
    if (!TryParse(InputValue, out double value))
    {
      return;
    }
    foreach (string unit in FromUnits)
    {
      AllResults.Add(new ConversionResult(SelectedCategory.Name, unit, _model.Convert(value, SelectedFromUnit, unit)));
    }
  }

  private void ToggleResultsPane() => IsResultsPaneVisible = !IsResultsPaneVisible;

  private void OpenCategoryInfo() => OpenUrl(CategoryInfoUrl);

  private void OpenFromInfo() => OpenUrl(FromUnitUrl);

  private void OpenToInfo() => OpenUrl(ToUnitUrl);

  /// <summary>
  /// A header line, then one tab-separated line for each row, in the columns of the selected-rows
  /// copy.
  /// </summary>
  public static string GetPlainTextForResultsTable(IEnumerable<ConversionResult> results)
  {
    var sb = new StringBuilder();
    sb.AppendLine("Ued\tUnitName\tWinert");
    foreach (ConversionResult row in results)
    {
      sb.Append(row.Value).Append('\t').Append(row.UnitName).Append('\t').Append(row.FormattedValue).AppendLine();
    }
    return sb.ToString();
  }

  /// <summary>
  /// Hands over to the main window's CSV export.
  /// </summary>
  private void ExportCsv()
  {
    if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime { MainWindow: MainWindow window })
    {
      window.SaveCsv_OnClick(null);
    }
  }

  private void MarkOutputError(bool hasError)
  {
    OutputHasError = hasError;
    OutputBackground = hasError ? Brushes.MistyRose : Brushes.Transparent;
    OutputFontWeight = hasError ? FontWeight.Bold : FontWeight.Normal;
  }

  private static bool TryParse(string text, out double value)
    => double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);

  private static string Format(double value) => value.ToString("G15", CultureInfo.InvariantCulture);

  private static void OpenUrl(string url) => Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
}
