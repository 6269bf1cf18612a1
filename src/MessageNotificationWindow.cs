/*
 * Shows a notification window bound to the given view model, and lets the user move the window by
 * pressing the pointer anywhere inside it.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media.Imaging;
using NetSparkleUpdater.UI.Avalonia.ViewModels;

namespace ObmeVex;

public sealed partial class MessageNotificationWindow : Window
{
    public MessageNotificationWindow()
        : this(new MessageNotificationWindowViewModel(), null)
    { }

    public MessageNotificationWindow(MessageNotificationWindowViewModel viewModel, Bitmap applicationIcon)
    {
        InitializeComponent();

        DataContext = viewModel;

        // Tunnel routing reaches the window before its child controls, so every press that nothing
        // has handled yet starts a drag.
        AddHandler(InputElement.PointerPressedEvent, MoveOnPointerPressed, RoutingStrategies.Tunnel, handledEventsToo: false);
    }

    private void MoveOnPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        BeginMoveDrag(e);
    }
}
