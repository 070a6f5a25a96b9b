// Stand-in for Prism.Core's BindableBase, which no registry here serves: it hands on to
// CommunityToolkit.Mvvm's ObservableObject, whose SetProperty(ref field, value) sets the field
// and raises PropertyChanged when the value changes.
using CommunityToolkit.Mvvm.ComponentModel;

namespace Prism.Mvvm;

public abstract class BindableBase : ObservableObject
{
}
