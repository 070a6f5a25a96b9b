/*
 * Binds the window's Loaded and Unloaded events to the view model's commands, so the countdown
 * starts when the window loads and is cancelled when it unloads.
 */
using System.Windows;

using FileAssociationManager.ViewModels;

namespace FileAssociationManager.Views;

/// <summary>
/// FileAssociationView.xaml 的交互逻辑
/// </summary>
public partial class FileAssociationView : Window
{
    public FileAssociationView()
    {
        InitializeComponent();
        var viewModel = (FileAssociationViewModel)DataContext;
        Loaded += (_, _) => viewModel.LoadedCommand.Execute(null);
        Unloaded += (_, _) => viewModel.UnloadedCommand.Execute(null);
    }
}
