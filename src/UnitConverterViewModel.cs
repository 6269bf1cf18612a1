/*
 * Backs a unit converter screen where the user picks a category, a from unit, a to unit and an
 * input text. Choosing a category reloads the unit lists, refreshes unit state and recalculates
 * every conversion into AllResults, which the grid reads through AllResultsView. Changing a unit
 * or the input runs Convert unless _suppressUnitAutoConvert is set. Link URLs drive Has flags that
 * enable the open commands, and the results table can be copied as plain text or exported.
 */
using Avalonia.Collections;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Media;
using System;
using System.Buffers.Binary;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Input;

namespace ObmeVex;

public sealed partial class UnitConverterViewModel : ViewModelBase
{
  private bool _isResultsPaneVisible;
  private double _resultsPanePercent;
  private readonly ICommand _toggleResultsPaneCommand;
  /// <summary>
  /// Link targets for the category and the two selected units; a null, empty or whitespace value
  /// means no link and turns the matching Has flag off.
  /// </summary>
  private string _categoryInfoUrl;
  private string _fromUnitUrl;
  private string _toUnitUrl;

  public bool IsResultsPaneVisible
  {
    get => _isResultsPaneVisible;
    set
    {
      if (_isResultsPaneVisible != value)
      {
        _isResultsPaneVisible = value;
        OnPropertyChanged(nameof(IsResultsPaneVisible));
      }
    }
  }

  public ICommand ToggleResultsPaneCommand => _toggleResultsPaneCommand;

  public string CategoryInfoUrl
  {
    get => _categoryInfoUrl;
    private set
    {
      _categoryInfoUrl = value;
      // HasCategoryInfo is derived from this value, so it is raised too, and the open command is
      // asked to requery so its enabled state follows the link.
      OnPropertyChanged(nameof(CategoryInfoUrl));
      OnPropertyChanged(nameof(HasCategoryInfo));
      (OpenCategoryInfoCommand as RelayCommand)?.RaiseCanExecuteChanged();
    }
  }

  public bool HasCategoryInfo => !string.IsNullOrWhiteSpace(CategoryInfoUrl);

  public ICommand OpenCategoryInfoCommand { get; }

  public string FromUnitUrl
  {
    get => _fromUnitUrl;
    private set
    {
      _fromUnitUrl = value;
      OnPropertyChanged(nameof(FromUnitUrl));
      OnPropertyChanged(nameof(HasFromInfo));
    }
  }

  public string ToUnitUrl
  {
    get => _toUnitUrl;
    private set
    {
      _toUnitUrl = value;
      OnPropertyChanged(nameof(ToUnitUrl));
      OnPropertyChanged(nameof(HasToInfo));
    }
  }


  /// <summary>
  /// Whitespace counts as no link, so a URL of " " gives false.
  /// </summary>
  public bool HasFromInfo => !string.IsNullOrWhiteSpace(FromUnitUrl);
  public bool HasToInfo => !string.IsNullOrWhiteSpace(ToUnitUrl);

  public ICommand OpenFromInfoCommand { get; }
  public ICommand OpenToInfoCommand { get; }


  // All results
  public ObservableCollection<ConversionResult> AllResults { get; } = new();
  /// <summary>
  /// View over AllResults for the data grid; it is created in the constructor once AllResults
  /// exists.
  /// </summary>
  public DataGridCollectionView AllResultsView { get; }

  public bool HasAllResults => AllResults.Count > 0;

  public ICommand CalculateAllCommand { get; }
  public ICommand CopyAllToClipboardCommand { get; }
  public ICommand ExportCsvCommand { get; }

  /// <summary>
  /// Sums the unit counts of every group in the map, so groups of 3 and 5 units give "8 units in 2
  /// groups"; Map() is called twice on each read.
  /// </summary>
  public string HeaderText => $"{_model.Map().Values.Sum(x => x.Count)} units in {_model.Map().Count} groups";

  /// <summary>
  /// One row of the all-results table; being a record, two rows compare equal when category, unit
  /// and value all match.
  /// </summary>
  public sealed record ConversionResult
  {
    private readonly string _category;
    private readonly string _unit;
    private readonly double _value;

    public ConversionResult(string category, string unit, double value)
    {
      _category = category;
      _unit = unit;
      _value = value;
    }

    public double Value => _value;
    public string UnitName => _unit;

    /// <summary>
    /// The value in the current culture with digit grouping, as a reader expects it.
    /// </summary>
    public string FormattedValue => _value.ToString("#,0.##########", CultureInfo.CurrentCulture);
  }

  /// <summary>
  /// Created by its field initializer, so it exists before the constructor body runs.
  /// </summary>
  private readonly ResourceTable _model = new();
  public UnitConverterViewModel()
  {
    // ResetCategory runs before Categories is read; on an empty list FirstOrDefault gives null,
    // and the ! only silences the nullable warning.
    ResetCategory();
    // Setting this runs the whole selection chain, including CalculateAllConversions, before
    // AllResultsView and the CollectionChanged handler below are set up.
    SelectedCategory = Categories.FirstOrDefault()!;
    AllResultsView = new(AllResults);

    // Each open command is enabled only while its URL is non-blank.
    OpenCategoryInfoCommand = new RelayCommand(_ => OpenCategoryInfo(), _ => HasCategoryInfo);
    OpenFromInfoCommand = new RelayCommand(_ => OpenFromInfo(), _ => HasFromInfo);
    OpenToInfoCommand = new RelayCommand(_ => OpenToInfo(), _ => HasToInfo);


    _toggleResultsPaneCommand = new RelayCommand(_ => ToggleResultsPane());

    // Any add, remove or reset in AllResults reapplies the description flags with true, the same
    // argument a category change passes.
    AllResults.CollectionChanged +=  (_, __) => UpdateFullDescriptionFlags(true);
    CopyAllToClipboardCommand = new RelayCommand(
        execute: CopyContent,
        canExecute: null);
    ExportCsvCommand = new RelayCommand(
    execute: _ => ExportCsv(),
    canExecute: null);
    CalculateAllCommand = new RelayCommand(_ => CalculateAllConversions());
  }

  private async void CopyContent(object? obj)
  {
    string text = GetPlainTextForResultsTable(AllResults);

    // Text is copied only under a classic desktop lifetime whose main window has a clipboard;
    // otherwise the built text is dropped.
    if (Avalonia.Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop &&
        desktop.MainWindow?.Clipboard is { } clipboard)
    {
      await clipboard.SetTextAsync(text);
    }
  }

  public ObservableCollection<NamedValue> Categories { get; } = new();

  private NamedValue _selectedCategory;
  public NamedValue SelectedCategory
  {
    get => _selectedCategory;
    set
    {
      // Reference check rather than value equality, so a distinct but equal NamedValue still
      // triggers the full reload.
      if (ReferenceEquals(_selectedCategory, value))
      {
        return;
      }
      _selectedCategory = value;
      OnPropertyChanged(nameof(SelectedCategory));
      // Order matters: the unit lists are reloaded before the unit command is refreshed and before
      // all conversions are recalculated for the new category.
      UpdateFullDescriptionFlags(true);
      LoadUnits();
      RefreshUnitCommand();
      CalculateAllConversions();
    }
  }

  public ObservableCollection<string> FromUnits { get; } = new();
  public ObservableCollection<string> ToUnits { get; } = new();

  private string _selectedFromUnit;
  public string SelectedFromUnit
  {
    get => _selectedFromUnit;
    set
    {
      if (_selectedFromUnit != value)
      {
        _selectedFromUnit = value;
        OnPropertyChanged(nameof(SelectedFromUnit));
        RefreshUnitCommand();
        // While suppression is set, the selection and its notification still happen but Convert is
        // skipped.
        if (!_suppressUnitAutoConvert)
        {
          Convert();
        }
      }
    }
  }

  private string _selectedToUnit;

  public string SelectedToUnit
  {
    get => _selectedToUnit;
    set
    {
      if (_selectedToUnit != value)
      {
        _selectedToUnit = value;
        OnPropertyChanged(nameof(SelectedToUnit));
        RefreshUnitCommand();
        if (!_suppressUnitAutoConvert)
        {
          Convert();
        }
      }
    }
  }

  /// <summary>
  /// Starts true; changing it passes false to UpdateFullDescriptionFlags, unlike category and
  /// result changes, which pass true.
  /// </summary>
  private bool _showFullDescription = true;

  public bool ShowFullDescription
  {
    get => _showFullDescription;
    set
    {
      if (_showFullDescription == value)
      {
        return;
      }

      _showFullDescription = value;
      OnPropertyChanged(nameof(ShowFullDescription));

      UpdateFullDescriptionFlags(false);
    }
  }

  /// <summary>
  /// Kept as the typed text and starts empty.
  /// </summary>
  private string _inputValue = string.Empty;

  public string InputValue
  {
    get => _inputValue;
    set
    {
      if (_inputValue != value)
      {
        _inputValue = value;
        OnPropertyChanged(nameof(InputValue));
        if (!_suppressUnitAutoConvert)
        {
          Convert();
        }
      }
    }
  }

  private bool _outputHasError;

  public bool OutputHasError
  {
    get => _outputHasError;
    set
    {
      if (_outputHasError != value)
      {
        _outputHasError = value;
        OnPropertyChanged(nameof(OutputHasError));
      }
    }
  }

  /// <summary>
  /// Starts transparent; the comparison is by reference, so assigning a new but equal brush still
  /// raises a notification.
  /// </summary>
  private IBrush _outputBackground = Brushes.Transparent;

  public IBrush OutputBackground
  {
    get => _outputBackground;
    set
    {
      if (_outputBackground != value)
      {
        _outputBackground = value;
        OnPropertyChanged(nameof(OutputBackground));
      }
    }
  }

  private FontWeight _outputFontWeight = FontWeight.Normal;

  public FontWeight OutputFontWeight
  {
    get => _outputFontWeight;
    set
    {
      if (_outputFontWeight != value)
      {
        _outputFontWeight = value;
        OnPropertyChanged(nameof(OutputFontWeight));
      }
    }
  }

  private string _outputValue = string.Empty;
  public string OutputValue
  {
    get => _outputValue;
    set
    {
      if (_outputValue != value)
      {
        _outputValue = value;
        OnPropertyChanged(nameof(OutputValue));
      }
    }
  }

  /// <summary>
  /// When true, both unit setters and InputValue skip Convert; it starts false.
  /// </summary>
  private bool _suppressUnitAutoConvert;
}
