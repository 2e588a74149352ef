/*
 * Code-behind for a WPF window that only loads its XAML-defined layout when it is constructed and
 * holds no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Opossum2_0_Proto_B
{
    /// <summary>
    /// Interaction logic for ProgressBarWindow.xaml
    /// </summary>
    public partial class ProgressBarWindow : Window
    {
        public ProgressBarWindow()
        {
            this.InitializeComponent();
        }
    }
}
