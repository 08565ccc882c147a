/*
 * A terms-of-service window whose hyperlinks bind to a command. The command passes each link's
 * target string to the injected redirect service.
 */
using SnagitCommonDotNet.Redirect;
using System.Windows;
using WPFCommonViewModel.Command;

namespace SnagitCommonDotNet.Outputs.Dialogs
{
    public partial class ScreencastTermsOfServiceDialog : Window
    {
        #region Member variables

        private readonly IRedirect _redirect;
        private RelayCommand<string> _hyperlinkClickedCommand;

        #endregion

        #region Constructor(s)
        public ScreencastTermsOfServiceDialog(IRedirect redirect)
        {
            _redirect = redirect;
            InitializeComponent();
        }

        #endregion

        #region Properties

        public RelayCommand<string> HyperlinkClickedCommand
        {
            get
            {
                // The command is created on first read and then cached, so every binding shares
                // one instance. Each command parameter goes to LaunchRedirect unchanged.
                return _hyperlinkClickedCommand ?? (_hyperlinkClickedCommand = new RelayCommand<string>(target =>
                {
                    _redirect.LaunchRedirect(target);
                }));
            }
        }

        #endregion
    }
}
