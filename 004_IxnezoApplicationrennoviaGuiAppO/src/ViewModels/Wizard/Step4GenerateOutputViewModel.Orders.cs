/*
 * Moves every order behind the staged items of a batch report to InPrinting and returns three
 * counts: orders bumped, orders already in printing, and orders that failed. Inside its own DI
 * scope, it resolves each staged item to its order through the item repository and drops items
 * that cannot be found. It then walks the distinct orders and advances the wizard's phase progress
 * by one per order. The work runs synchronously, and the counts are wrapped in a completed task.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint.Dtos;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Repositories;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels.Wizard
{
    public partial class Step4GenerateOutputViewModel
    {
        /// <summary>
        /// Moves every order that has a Staged or AlreadyStaged item in <paramref name="report"/> to
        /// <see cref="OrderStatus.InPrinting"/>. Returns the orders bumped, the orders that already
        /// were in printing, and the orders that could not be saved.
        /// </summary>
        private Task<(int ordersBumped, int alreadyInPrinting, int failed)> BumpAffectedOrdersToInPrintingAsync(
            BatchStageReportDto report,
            CancellationToken ct)
        {
            // The scope is disposed when the method returns, so both repositories live only for
            // this call.
            using var scope = _scopeFactory.CreateScope();
            var orderRepo = scope.ServiceProvider.GetRequiredService<IOrderRepository>();
            var itemRepo = scope.ServiceProvider.GetRequiredService<IOrderItemRepository>();

            // Example: staged items A and B belong to order 7 and item C is unknown. The ids
            // [A,B,C] become [7,7,null], OfType<long> drops the null, and Distinct leaves [7].
            var orderIds = report.Items
                .Where(i => i.State == StagedItemState.Staged || i.State == StagedItemState.AlreadyStaged)
                .Select(i => i.LocalItemId)
                .Distinct()
                .Select(id => itemRepo.Get(id)?.OrderId)
                .OfType<long>()
                .Distinct()
                .ToList();

            // The phase total is the number of distinct orders, not the number of items.
            EnterPhase(BatchPhase.BumpingOrders, orderIds.Count);
            int bumped = 0, already = 0, failed = 0;
            foreach (var orderId in orderIds)
            {
                // Orders updated before a cancellation stay updated.
                ct.ThrowIfCancellationRequested();
                var order = orderRepo.Get(orderId);
                if (order is null)
                {
                    // An order that has vanished is counted as failed but not logged.
                    failed++;
                }
                else if (order.Status == OrderStatus.InPrinting)
                {
                    already++;
                }
                else
                {
                    try
                    {
                        order.Status = OrderStatus.InPrinting;
                        orderRepo.Update(order);
                        bumped++;
                    }
                    catch (Exception ex)
                    {
                        // A failed Update is logged and counted, and the loop goes on with the
                        // next order.
                        failed++;
                        _logger?.LogWarning(ex, "Bump of order {Id} to InPrinting failed", orderId);
                    }
                }
                // Done advances for every order whatever the outcome, so it ends equal to the
                // total given to EnterPhase.
                Done++;
            }

            return Task.FromResult((bumped, already, failed));
        }
    }
}
