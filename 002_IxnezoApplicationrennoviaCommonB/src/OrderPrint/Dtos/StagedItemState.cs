/*
 * Staged is 0, so a default-initialised state reads as Staged.
 */
namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint.Dtos;

/// <summary>Outcome of staging a single item.</summary>
public enum StagedItemState
{
    Staged = 0,
    AlreadyStaged = 1,
    HashMismatch = 2,
    Failed = 3
}
