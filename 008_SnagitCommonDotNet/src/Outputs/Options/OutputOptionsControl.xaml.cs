/*
 * An options panel whose data context is the output manager's view model, resolved from the
 * dependency container before the XAML loads.
 */
using System.Windows.Controls;
using static ObsaDex.DependencyInjection.Dependency;

namespace SnagitCommonDotNet.Outputs.Options
{
    public partial class OutputOptionsControl : UserControl
    {
        public OutputOptionsControl()
        {
            DataContext = DependencyContainer.Resolve<IOutputManager>().ViewModel;
            InitializeComponent();
        }
    }
}
