/*
 * Backs the main WPF identity window, which pushes sign-in and trial data into an
 * IdentityViewModel held as its DataContext and routes named commands to that view model. A
 * one-second dispatcher timer, started in the constructor and stopped on closing, keeps forcing
 * command requery so CanExecute states refresh. Cancel, close and cancel-key handlers record an
 * Outcome in the ModalResult dependency property before closing. The anchor handler maps string
 * parameters onto view model commands or view states. Both update methods and most command
 * handlers cast the view model to IdentityViewModel, so another DataContext type throws.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;

using Identity.Product.UI.Interfaces;
using Identity.Product.UI.Interfaces.Window;
using Identity.Product.UI.ViewModel;

using NeverTranslateNS;
using ObsaDex.Win32;

using WPFCommonControls.Converters;

using WPFCommonViewModel.ViewModel;

using UI.ViewModel;

using CommonManagedRes;

namespace Identity.Product.UI.Windows
{
    public partial class IdentityWindow : Window, IIdentity
    {
        private IntPtr _parentHwnd;

        /// <summary>
        /// Null before start, in design mode and after closing; the stop method relies on that.
        /// </summary>
        private DispatcherTimer _commandBindingRefreshTimer;

        public IdentityWindow()
        {
            this.InitializeComponent();

            this.StartCommandBindingRefreshTimer();
            // Both results are discarded; these lines only touch the SDK type's static member and
            // the converter type, which forces those types to load and their static initialization
            // to run.
            _ = IdentityProductSDK.TemporaryTestString;
            _ = new BoolAndConverter();
        }

        public IntPtr ParentHwnd
        {
            get => _parentHwnd;
            set
            {
                _parentHwnd = value;
                // Ownership is applied only for a live window handle; the value is stored
                // regardless.
                if (User32.IsWindow(_parentHwnd))
                {
                    new WindowInteropHelper(this) { Owner = _parentHwnd };
                }
            }
        }

        public ViewModelBase ViewModel
        {
            get => (ViewModelBase)this.DataContext;
            set => this.DataContext = value;
        }

        public Outcome ModalResult
        {
            // Stored as a dependency property defaulting to Outcome.Undefined, so it reads
            // Undefined until a cancel or close handler sets it.
            get { return (Outcome)this.GetValue(ModalResultProperty); }
            set { this.SetValue(ModalResultProperty, value); }
        }

        public bool ShowModal()
        {
            return ShowDialog() ?? false;
        }

        public void ShowModeless()
        {
            Show();
        }

        public void Shutdown()
        {
            Close();
        }

        public void InvokeOnMainThread(Action action)
        {
            this.Dispatcher.BeginInvoke(action);
        }

        public void Update(bool signedIn, bool trialExpired, string displayName, string email, string pictureUrl)
        {
            // The hard cast throws if the DataContext is not an IdentityViewModel, and a null
            // DataContext fails on the first assignment.
            IdentityViewModel vm = (IdentityViewModel)ViewModel;
            vm.SignedIn = signedIn;
            vm.PurchaseVm.TrialExpired = trialExpired;
            vm.ProfileVm.Update(signedIn, displayName, email, pictureUrl, null);
        }

        /// <summary>
        /// Copies the four trial values straight onto the purchase view model; TrialExpired is also
        /// set by Update, so whichever call runs last wins.
        /// </summary>
        public void UpdateTrial(int trialLength, int trialDaysLeft, bool trialIsExtended, bool trialExpired)
        {
            IdentityViewModel vm = (IdentityViewModel)ViewModel;
            vm.PurchaseVm.TrialLength = trialLength;
            vm.PurchaseVm.DaysRemaining = trialDaysLeft;
            vm.PurchaseVm.IsExtendedTrial = trialIsExtended;
            vm.PurchaseVm.TrialExpired = trialExpired;
        }

        #region Window Level Events

        #region Key Down Events
        /// <summary>
        /// Called when keypresses occur within the window
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //if escape key is pressed, close the window
            if (e.Key == Key.Escape)
            {
                // Executing a routed command through ICommand routes it from the element with
                // keyboard focus, so it reaches a cancel binding only if one lies on that
                // element's route.
                IdentityWindowCommands.CancelCommand.Execute(null);
            }
        }
        #endregion

        #region Mouse Events
        /// <summary>
        /// Called when a mouse button is pressed within the window
        /// </summary>
        private void Window_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only allow dragging with the main mouse button
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }
        #endregion

        #region Closing Events
        private void Window_OnClosing(object sender, CancelEventArgs e)
        {
            // Stopping the timer ends the requery ticks, and clearing the bindings detaches every
            // window-level command handler before the window goes away.
            this.StopCommandBindingRefreshTimer();
            this.CommandBindings.Clear();
        }
        #endregion
        #endregion

        // Workaround for bugs when additional command bindings are added to the
        // identity window through CommandTargets or CommandSources on EditTextBoxes. Requerying commands on a timer was
        // chosen because wiring up all possible places where we need to requery commands is non-trivial.
        #region Command Binding Refresh Timer Methods
        private void StartCommandBindingRefreshTimer()
        {
            // In the designer no timer is made, leaving the field null.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            _commandBindingRefreshTimer = new DispatcherTimer();
            _commandBindingRefreshTimer.Tick += OnCommandBindingRefreshTimer_Tick;
            _commandBindingRefreshTimer.Interval = new TimeSpan(0, 0, 1);
            _commandBindingRefreshTimer.Start();
        }

        private void StopCommandBindingRefreshTimer()
        {
            if (_commandBindingRefreshTimer is null)
            {
                return;
            }

            _commandBindingRefreshTimer.Stop();
            _commandBindingRefreshTimer = null;
        }

        private static void OnCommandBindingRefreshTimer_Tick(object sender, EventArgs e)
        {
            // Asks WPF to re-run CanExecute for all commands, so handlers such as
            // AllCommandsDoneExecuting refresh at least once a second.
            CommandManager.InvalidateRequerySuggested();
        }
        #endregion

        public static readonly DependencyProperty ModalResultProperty =
            DependencyProperty.Register("ModalResult", typeof(Outcome), typeof(IdentityWindow),
                new PropertyMetadata(Outcome.Undefined));

        #region Command Events
        private void CancelCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Leave the dialog without restarting the application
            this.ModalResult = Outcome.Canceled;
            // Canceled is recorded before Close so the outcome is already set when closing
            // handlers run.
            this.Close();
        }

        private void CloseCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            this.CloseImpl();
        }

        private void CloseImpl()
        {
            // Closed, not Canceled, distinguishes this path; both the close command and the
            // cancel-key fallback come through here.
            this.ModalResult = Outcome.Closed;
            this.Close();
        }

        private void CancelKeyCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            //first get the viewmodel
            IdentityViewModel vm = (IdentityViewModel)this.ViewModel;

            // Example: if the dialog opened in another view state and moved to key entry, cancel
            // returns to PriorViewState; if it opened directly in key entry, cancel closes with
            // Outcome.Closed.
            if ((vm.CurrentViewState == LicensingUIViewStates.ViewState.EnterKeyViewState) &&
                (vm.InitialViewState != LicensingUIViewStates.ViewState.EnterKeyViewState))
            {
                // Cancel back to the select serial view state if we were previously in a different state
                vm.OnlyFoundOlderKeys = false;
                // The flag is reset before the state switch, so the view returned to starts with
                // it false.
                vm.CurrentViewState = vm.PriorViewState;
            }
            else
            {
                // Leave the dialog without restarting the application
                this.CloseImpl();
            }
        }

        private void NeedHelpExecute(object sender, ExecutedRoutedEventArgs e)
        {
            //first get the viewmodel
            IdentityViewModel vm = (IdentityViewModel)this.ViewModel;
            // Passes this window as the command parameter, unlike the anchor handler, which passes
            // null.
            vm.NeedHelpCommand.Execute(this);
        }

        private void LeaseExpiredNeedHelpExecute(object sender, ExecutedRoutedEventArgs e)
        {
            IdentityViewModel vm = (IdentityViewModel)this.ViewModel;
            vm.LeaseExpiredNeedHelpCommand.Execute(this);
        }

        private void FindYourSoftwareKeyExecute(object sender, ExecutedRoutedEventArgs e)
        {
            IdentityViewModel vm = (IdentityViewModel)this.ViewModel;
            vm.FindYourSoftwareKeyCommand.Execute(this);
        }

        private void TutorialExecute(object sender, ExecutedRoutedEventArgs e)
        {
            IdentityViewModel vm = (IdentityViewModel)this.ViewModel;
            vm.TutorialCommand.Execute(this);
        }

        private void InternalAnchorCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // A non-string parameter makes this cast throw; null passes through and matches no
            // branch.
            string param = (string)e.Parameter;

            IdentityViewModel vm = (IdentityViewModel)this.ViewModel;
            // NeverTranslate returns its argument unchanged, so each test is a plain ordinal
            // comparison with the literal; an unmatched parameter does nothing.
            if (param == NeverTranslateClass.NeverTranslate("#BuyCommand"))
            {
                if (vm.ProductVm.BuyCommand.CanExecute(null))
                {
                    vm.ProductVm.BuyCommand.Execute(null);
                }
            }
            else if (param == NeverTranslateClass.NeverTranslate("#EnterKeyCommand"))
            {
                // Unlike the other branches, the key-entry state is set directly with no
                // CanExecute check.
                vm.CurrentViewState = LicensingUIViewStates.ViewState.EnterKeyViewState;
            }
            else if (param == NeverTranslateClass.NeverTranslate("#TutorialCommand"))
            {
                if (vm.TutorialCommand.CanExecute(null))
                {
                    vm.TutorialCommand.Execute(null);
                }
            }
            else if (param == NeverTranslateClass.NeverTranslate("#FindYourSoftwareKeyCommand"))
            {
                if (vm.FindYourSoftwareKeyCommand.CanExecute(null))
                {
                    vm.FindYourSoftwareKeyCommand.Execute(null);
                }
            }
            else if (param == NeverTranslateClass.NeverTranslate("#EnterUnlockKeyCommand"))
            {
                if (vm.EnterUnlockKeyCommand.CanExecute(null))
                {
                    vm.EnterUnlockKeyCommand.Execute(null);
                }
            }
            else if (param == NeverTranslateClass.NeverTranslate("#SignInOrSwitchAccountsCommand"))
            {
                if (vm.SignInOrSwitchAccountsCommand.CanExecute(null))
                {
                    vm.SignInOrSwitchAccountsCommand.Execute(null);
                }
            }
            else if (param == NeverTranslateClass.NeverTranslate("#ViewAccountCommand"))
            {
                if (vm.ViewAccountCommand.CanExecute(null))
                {
                    vm.ViewAccountCommand.Execute(null);
                }
            }
        }



        private void CanAlwaysExecuteCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        private void AllCommandsDoneExecuting(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            // Disabled by default; only a key-entry control holding an IdentityViewModel can
            // enable it.
            if (this.EnterKeyViewControl?.DataContext != null)
            {
                IdentityViewModel vm = this.EnterKeyViewControl.DataContext as IdentityViewModel;
                // Example: a running UnlockCommand gives false and an idle one gives true; a
                // non-IdentityViewModel DataContext makes vm null, and null == false is false, so
                // the command stays disabled.
                e.CanExecute = vm?.UnlockCommand.Execution.IsRunning == false;
            }
            // Handled stops the query from routing further, so this result is final.
            e.Handled = true;
        }
        #endregion

        public void BringToFront()
        {
            // From https://stackoverflow.com/questions/257587/bring-a-window-to-the-front-in-wpf
            this.WindowState = WindowState.Normal;
            Activate();
            // Switching Topmost on then off lifts the window above others without leaving it
            // pinned there.
            Topmost = true;  // important
            Topmost = false; // important
            Focus();         // important
        }
    }
}
