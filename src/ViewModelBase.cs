/*
 * Base view model that takes property change notification from ObservableObject.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace ObmeVex;

public class ViewModelBase : ObservableObject
{
    public ViewModelBase() { }
}
