/*
 * A splash window that the user can close early with Escape. The base handler still receives every
 * key press.
 */
using Avalonia.Controls;
using Avalonia.Input;

namespace ObmeVex;

public sealed partial class SplashWindow : Window
{
    public SplashWindow() { InitializeComponent(true); }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        if (e.Key == Key.Escape)
        {
            Close();
        }
        base.OnKeyDown(e);
    }
}
