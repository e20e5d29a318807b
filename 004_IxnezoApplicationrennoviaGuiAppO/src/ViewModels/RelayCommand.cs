using System;
using System.Windows.Input;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels;

/// <summary>
/// Implementation of ICommand for MVVM pattern
/// </summary>
public class RelayCommand : ICommand
{
    private readonly Action<object?> _execute;
    private readonly Func<object?, bool>? _canExecute;

    public RelayCommand(Action<object?> execute, Func<object?, bool>? canExecute = null)
    {
        _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        _canExecute = canExecute;
    }

    /// <summary>
    /// Wraps the parameterless delegates, and keeps canExecute null when none is given, so
    /// CanExecute defaults to true.
    /// </summary>
    public RelayCommand(Action execute, Func<bool>? canExecute = null)
        : this(_ => execute(), canExecute != null ? _ => canExecute() : null)
    {
    }

    public event EventHandler? CanExecuteChanged;

    public bool CanExecute(object? parameter) => _canExecute?.Invoke(parameter) ?? true;

    public void Execute(object? parameter) => _execute(parameter);

    /// <summary>
    /// Raises the CanExecuteChanged event to re-evaluate command availability
    /// </summary>
    public void RaiseCanExecuteChanged()
    {
        CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}

/// <summary>
/// Async version of RelayCommand for asynchronous operations
/// </summary>
public class AsyncRelayCommand : ICommand
{
    private readonly Func<object?, System.Threading.Tasks.Task> _execute;
    private readonly Func<object?, bool>? _canExecute;
    private bool _isExecuting;

    public AsyncRelayCommand(Func<object?, System.Threading.Tasks.Task> execute, Func<object?, bool>? canExecute = null)
    {
        _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        _canExecute = canExecute;
    }

    public AsyncRelayCommand(Func<System.Threading.Tasks.Task> execute, Func<bool>? canExecute = null)
        : this(_ => execute(), canExecute != null ? _ => canExecute() : null)
    {
    }

    public event EventHandler? CanExecuteChanged;

    /// <summary>
    /// Returns false while a run is in flight, so a double click cannot start overlapping
    /// executions.
    /// </summary>
    public bool CanExecute(object? parameter) => !_isExecuting && (_canExecute?.Invoke(parameter) ?? true);

    /// <summary>
    /// async void because ICommand.Execute returns void. An exception from the delegate still
    /// clears _isExecuting in finally, then escapes to the synchronization context unobserved.
    /// </summary>
    public async void Execute(object? parameter)
    {
        // Execute checks CanExecute itself, because callers may invoke it directly without asking
        // first.
        if (!CanExecute(parameter)) return;

        _isExecuting = true;
        RaiseCanExecuteChanged();

        try
        {
            await _execute(parameter);
        }
        finally
        {
            _isExecuting = false;
            RaiseCanExecuteChanged();
        }
    }

    /// <summary>
    /// Raises the CanExecuteChanged event to re-evaluate command availability
    /// </summary>
    public void RaiseCanExecuteChanged()
    {
        CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}

/// <summary>
/// Generic version of RelayCommand that takes a typed parameter.
/// Plain <see cref="RelayCommand"/> keeps the looser <c>object?</c> parameter shape.
/// </summary>
public class RelayCommand<T> : ICommand
{
    private readonly Action<T> _execute;
    private readonly Func<T, bool>? _canExecute;

    public RelayCommand(Action<T> execute, Func<T, bool>? canExecute = null)
    {
        _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        _canExecute = canExecute;
    }

    public event EventHandler? CanExecuteChanged;

    public bool CanExecute(object? parameter)
    {
        // A null parameter for a non-nullable value type would throw on the cast, so the command
        // reports itself unavailable instead.
        if (parameter is null && typeof(T).IsValueType && Nullable.GetUnderlyingType(typeof(T)) is null)
            return false;
        return _canExecute?.Invoke((T)parameter!) ?? true;
    }

    /// <summary>
    /// Does not recheck CanExecute, so a null for a non-nullable value type, or a wrong type,
    /// throws here.
    /// </summary>
    public void Execute(object? parameter) => _execute((T)parameter!);

    public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
}

/// <summary>
/// Generic async command — same shape as <see cref="AsyncRelayCommand"/> but with
/// a typed parameter.
/// </summary>
public class AsyncRelayCommand<T> : ICommand
{
    private readonly Func<T, System.Threading.Tasks.Task> _execute;
    private readonly Func<T, bool>? _canExecute;
    private bool _isExecuting;

    public AsyncRelayCommand(Func<T, System.Threading.Tasks.Task> execute, Func<T, bool>? canExecute = null)
    {
        _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        _canExecute = canExecute;
    }

    public event EventHandler? CanExecuteChanged;

    public bool CanExecute(object? parameter)
    {
        // Same single-flight rule as AsyncRelayCommand: the command is unavailable while the
        // previous run has not finished.
        if (_isExecuting) return false;
        if (parameter is null && typeof(T).IsValueType && Nullable.GetUnderlyingType(typeof(T)) is null)
            return false;
        return _canExecute?.Invoke((T)parameter!) ?? true;
    }

    public async void Execute(object? parameter)
    {
        if (!CanExecute(parameter)) return;

        _isExecuting = true;
        RaiseCanExecuteChanged();
        try { await _execute((T)parameter!); }
        finally
        {
            _isExecuting = false;
            RaiseCanExecuteChanged();
        }
    }

    public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
}
