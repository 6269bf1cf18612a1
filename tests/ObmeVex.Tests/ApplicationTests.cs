/*
 * Headless tests of the started application: the category selected at start-up, an exception
 * thrown on the UI dispatcher, and the About dialog's name and OK button.
 */
using System;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Xunit;

namespace ObmeVex.Tests;

public class ApplicationTests
{
    [AvaloniaFact]
    public void Start_ShowsTheMainWindowWithTheFirstCategorySelected()
    {
        var desktop = TestApplication.StartDesktop();

        var vm = Assert.IsType<UnitConverterViewModel>(desktop.MainWindow!.DataContext);
        Assert.Same(vm.Categories[0], vm.SelectedCategory);
        Assert.Equal("Length", vm.SelectedCategory.Name);
    }

    [AvaloniaFact]
    public void UnhandledDispatcherException_IsHandledAndTheWindowStays()
    {
        var desktop = TestApplication.StartDesktop();

        // Post queues the throwing job and RunJobs runs it at once, so the assertion below sees
        // the window after the exception has been raised.
        Dispatcher.UIThread.Post(() => throw new InvalidOperationException("test"));
        Dispatcher.UIThread.RunJobs();

        Assert.True(desktop.MainWindow!.IsVisible);
    }

    [AvaloniaFact]
    public void About_ShowsTheProductNameAndClosesWithOk()
    {
        var desktop = TestApplication.StartDesktop();

        var main = (MainWindow)desktop.MainWindow!;
        main.AboutMenuItem_OnClick(null);
        // Single fails if the menu handler opened no About dialog or more than one.
        var about = main.OwnedWindows.OfType<AboutDialog>().Single();
        Assert.Equal("ObmeVex", about.NameText.Text);
        about.OkButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        // The close takes effect through the dispatcher, so the test pumps until the dialog is
        // hidden before asserting.
        TestApplication.Pump(() => !about.IsVisible);

        Assert.False(about.IsVisible);
    }
}
