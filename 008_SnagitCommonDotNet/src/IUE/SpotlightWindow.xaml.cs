/*
 * Window whose resources supply the control template for invisible spotlight buttons, looked up by
 * key.
 */
using System.Windows;
using System.Windows.Controls;

namespace SnagitCommonDotNet.IUE
{
    [Utilities.IgnoreWindowForParenting]
    public partial class SpotlightWindow : Window
    {
        private const string _invisibleButtonTemplateName = "InvisibleButtonTemplate";

        public SpotlightWindow()
        {
            InitializeComponent();
        }

        public ControlTemplate GetInvisibleButtonTemplate()
        {
            // The ResourceDictionary indexer returns null for a missing key, so this returns null
            // then.
            return (ControlTemplate) Resources[_invisibleButtonTemplateName];
        }
    }
}
