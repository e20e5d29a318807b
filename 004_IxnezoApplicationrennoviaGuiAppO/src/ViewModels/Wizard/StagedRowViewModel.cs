using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint.Dtos;
using Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Resources;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels.Wizard
{
    /// <summary>
    /// One row in the Stage grid after a stage call. Mirrors the richer side contract on
    /// <see cref="StagedItemDto"/>; the underlying DTO is built from the matched
    /// <see cref="MapRawRowViewModel"/> joined with the orchestration result.
    /// </summary>
    public class StagedRowViewModel : BaseViewModel
    {
        private string _destinationPath = string.Empty;
        private StagedItemState _state;
        private string? _errorMessage;

        public long ItemId { get; set; }
        public string OrderNumber { get; set; } = string.Empty;
        public string SourceStem { get; set; } = string.Empty;
        public int Ordinal { get; set; }

        public string DestinationPath
        {
            get => _destinationPath;
            set => SetProperty(ref _destinationPath, value);
        }

        public StagedItemState State
        {
            get => _state;
            set
            {
                if (SetProperty(ref _state, value))
                {
                    OnPropertyChanged(nameof(StateLabel));
                }
            }
        }

        public string? ErrorMessage
        {
            get => _errorMessage;
            set => SetProperty(ref _errorMessage, value);
        }

        /// <summary>
        /// Recomputed on each read; the State setter raises the notification for it.
        /// </summary>
        public string StateLabel => _state switch
        {
            StagedItemState.Staged => Strings.StageState_Staged,
            StagedItemState.AlreadyStaged => Strings.StageState_AlreadyStaged,
            StagedItemState.HashMismatch => Strings.StageState_HashMismatch,
            StagedItemState.Failed => Strings.StageState_Failed,
            _ => _state.ToString(),
        };
    }
}
