using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Resources;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels.Wizard
{
    /// <summary>
    /// Generic wizard host. Holds the shared <see cref="WizardState"/>, the ordered list of
    /// <see cref="IWizardStep"/> view-models, and the control-bar commands. This host wraps
    /// the steps to drive navigation and the Next / Finish button label.
    /// </summary>
    public class BatchWizardViewModel : BaseViewModel
    {
        private readonly MainWindowViewModel _shell;
        private readonly List<IWizardStep> _steps;
        private int _currentStepIndex;

        public BatchWizardViewModel(
            MainWindowViewModel shell,
            WizardState state,
            IEnumerable<IWizardStep> steps)
        {
            _shell = shell ?? throw new ArgumentNullException(nameof(shell));
            State = state ?? throw new ArgumentNullException(nameof(state));
            // The steps are copied once with ToList; navigation indexes into this snapshot, so
            // later changes to the caller's sequence are not seen.
            _steps = steps?.ToList() ?? throw new ArgumentNullException(nameof(steps));

            // An empty list would leave CurrentStep with nothing to return, so construction fails
            // early instead.
            if (_steps.Count == 0)
            {
                throw new ArgumentException("Wizard needs at least one step.", nameof(steps));
            }

            BackCommand = new AsyncRelayCommand(GoBackAsync, () => CanGoBack);
            NextCommand = new AsyncRelayCommand(GoNextAsync, () => CanGoNext);
            CancelCommand = new AsyncRelayCommand(CancelAsync);

            // Steps that raise change notification can toggle CanGoNext or CanGoBack; the
            // subscription re-queries the commands. Steps that don't raise it only refresh on
            // index changes.
            foreach (var step in _steps)
            {
                if (step is INotifyPropertyChanged inpc)
                {
                    inpc.PropertyChanged += OnStepPropertyChanged;
                }
            }

            // Fills the breadcrumb before StartAsync runs, so the titles show straight away.
            RefreshBreadcrumb();
        }

        /// <summary>Shared in-progress state. Steps read and mutate it directly.</summary>
        public WizardState State { get; }

        public int CurrentStepIndex
        {
            get => _currentStepIndex;
            private set
            {
                if (SetProperty(ref _currentStepIndex, value))
                {
                    OnPropertyChanged(nameof(CurrentStep));
                    OnPropertyChanged(nameof(IsFirstStep));
                    OnPropertyChanged(nameof(IsLastStep));
                    OnPropertyChanged(nameof(NextOrFinishLabel));
                    // The breadcrumb is rebuilt in full on each move because IsCurrent and
                    // IsVisited are plain properties with no change notification.
                    RefreshBreadcrumb();
                    (BackCommand as AsyncRelayCommand)?.RaiseCanExecuteChanged();
                    (NextCommand as AsyncRelayCommand)?.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// The index is clamped so a stale index still gives a valid step; the Count check never
        /// fires after the constructor guard.
        /// </summary>
        public IWizardStep CurrentStep => _steps.Count == 0
            ? null
            : _steps[Math.Clamp(_currentStepIndex, 0, _steps.Count - 1)];

        public bool IsFirstStep => _currentStepIndex == 0;
        /// <summary>
        /// Uses &gt;= so an index past the end still reads as the last step.
        /// </summary>
        public bool IsLastStep => _currentStepIndex >= _steps.Count - 1;

        public string NextOrFinishLabel => IsLastStep
            ? Strings.Action_Finish
            : Strings.Action_Next;

        public ObservableCollection<WizardBreadcrumbItem> Breadcrumb { get; } = new();

        public ICommand BackCommand { get; }
        public ICommand NextCommand { get; }
        public ICommand CancelCommand { get; }

        /// <summary>
        /// Begin the wizard — call OnEnter on the first step.
        /// </summary>
        public async Task StartAsync()
        {
            // Setting index 0 when it is already 0 raises no change events, but the first step is
            // still entered.
            CurrentStepIndex = 0;
            await CurrentStep.OnEnterAsync();
        }

        /// <summary>
        /// Both conditions must hold: not on step one, and the current step itself allows going
        /// back.
        /// </summary>
        private bool CanGoBack => !IsFirstStep && (CurrentStep is { CanGoBack: true });

        private bool CanGoNext => CurrentStep is { CanGoNext: true };

        private async Task GoBackAsync()
        {
            if (!CanGoBack)
            {
                return;
            }

            // The step may veto leaving, for example on failed validation; the index stays put.
            if (CurrentStep is { } current && !await current.OnLeaveAsync())
            {
                return;
            }

            // The index moves before OnEnterAsync runs, so the entered step is the new
            // CurrentStep.
            CurrentStepIndex--;
            await CurrentStep.OnEnterAsync();
        }

        private async Task GoNextAsync()
        {
            if (!CanGoNext)
            {
                return;
            }

            if (CurrentStep is { } current && !await current.OnLeaveAsync())
            {
                return;
            }

            // Finish: the last step has already accepted OnLeaveAsync, so the wizard returns to
            // the home view without moving the index.
            if (IsLastStep)
            {
                await _shell.ShowHomeAsync();
                return;
            }

            CurrentStepIndex++;
            await CurrentStep.OnEnterAsync();
        }

        /// <summary>
        /// Cancel skips OnLeaveAsync, so no step gets a chance to veto or clean up.
        /// </summary>
        private async Task CancelAsync()
        {
            await _shell.ShowHomeAsync();
        }

        private void RefreshBreadcrumb()
        {
            Breadcrumb.Clear();
            for (var i = 0; i < _steps.Count; i++)
            {
                Breadcrumb.Add(new WizardBreadcrumbItem
                {
                    Index = i + 1,
                    Title = _steps[i].Title,
                    IsCurrent = i == _currentStepIndex,
                    IsVisited = i < _currentStepIndex,
                });
            }
        }

        private void OnStepPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IWizardStep.CanGoNext) ||
                e.PropertyName == nameof(IWizardStep.CanGoBack))
            {
                (NextCommand as AsyncRelayCommand)?.RaiseCanExecuteChanged();
                (BackCommand as AsyncRelayCommand)?.RaiseCanExecuteChanged();
            }
        }

    }
}
