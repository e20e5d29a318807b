namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

/// <summary>
/// Base interface for paging parameters.
/// </summary>
public interface IPaging
{
    /// <summary>
    /// Gets the current page number.
    /// </summary>
    int Page { get; }
    
    /// <summary>
    /// Gets the number of items per page.
    /// </summary>
    int PageSize { get; }

    /// <summary>
    /// Gets a value indicating whether paging is disabled.
    /// </summary>
    bool IsDisabled { get; }
}
