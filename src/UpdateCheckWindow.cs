/*
 * Window that the NetSparkle updater shows while it checks for updates. Closing it raises
 * UpdatesUIClosing. Pressing a pointer anywhere on it starts a window drag.
 */
using System;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media.Imaging;
using NetSparkleUpdater.Interfaces;

namespace ObmeVex;

public sealed partial class UpdateCheckWindow : Window, ICheckingForUpdates
{
    public event EventHandler UpdatesUIClosing;

    public UpdateCheckWindow()
    {
        InitializeComponent(true);
        Closing += Window_Closing;
        // Because the handler is registered for the tunnel phase, the drag starts before child
        // controls can handle the press.
        AddHandler(InputElement.PointerPressedEvent, Window_PointerPressed, RoutingStrategies.Tunnel);
    }

    public UpdateCheckWindow(Bitmap icon) : this()
    {
        if (this.FindControl<Image>("IconImage") is { } iconImage)
        {
            iconImage.Source = icon;
        }
    }

    private void Window_Closing(object? sender, WindowClosingEventArgs e)
    {
        UpdatesUIClosing?.Invoke(this, EventArgs.Empty);
    }

    private void Window_PointerPressed(object? sender, PointerPressedEventArgs e)
    {
        BeginMoveDrag(e);
    }
}
