using Avalonia.Controls;

namespace ObmeVex;

/// <summary>
/// Shows the product name; OK closes the dialog.
/// </summary>
public sealed partial class AboutDialog : Window
{
    public AboutDialog()
    {
        InitializeComponent();
        NameText.Text = AssemblyMetadata.Name;
        OkButton.Click += (_, _) => Close();
    }
}
