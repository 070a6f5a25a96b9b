using System.Windows;

namespace FileAssociationManager.Views;

/// <summary>
/// FileAssociationView.xaml 的交互逻辑
/// </summary>
public partial class FileAssociationView : Window
{
    /// <summary>
    /// Created by App as the main window; closing it ends the application.
    /// </summary>
    public FileAssociationView()
    {
        InitializeComponent();
    }
}
