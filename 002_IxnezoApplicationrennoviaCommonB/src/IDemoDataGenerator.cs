using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Common.Business.Itfc.Services
{
    /// <summary>
    /// Generates demo data for development and testing purposes.
    /// </summary>
    public interface IDemoDataGenerator
    {
        /// <summary>
        /// Generates demo customers, articles, orders, rooms, statuses, task types, and a default receipt.
        /// </summary>
        /// <param name="clearExisting">If true, deletes existing demo data before generating new data.</param>
        /// <returns>Result indicating success or failure with details.</returns>
        Result GenerateDemoData(bool clearExisting = true);

        /// <summary>
        /// Checks if demo data already exists in the database.
        /// </summary>
        /// <returns>True if demo data exists, false otherwise.</returns>
        bool HasDemoData();

        /// <summary>
        /// Clears all demo data from the database.
        /// </summary>
        /// <returns>Result indicating success or failure.</returns>
        Result ClearDemoData();
    }
}
