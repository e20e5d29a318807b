using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.General;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services
{
    /// <summary>
    /// One chart label row.
    /// </summary>
    public class LabelRowDto : IDto
    {
        /// <summary>
        /// Every string defaults to empty rather than null, although the grouping code still guards
        /// against a null ProdCat.
        /// </summary>
        public string OrderNo { get; set; } = string.Empty;
        public string CustomerName { get; set; } = string.Empty;
        public string Email { get; set; } = string.Empty;
        public string Phone { get; set; } = string.Empty;
        public string ProdCat { get; set; } = string.Empty;
        public string ProdVarTypeList { get; set; } = string.Empty;
        public string ProdName { get; set; } = string.Empty;
        public string Sku { get; set; } = string.Empty;
        public string OriginalFileName { get; set; } = string.Empty;
        public string Ordinal { get; set; } = string.Empty;
        public int Quantity { get; set; }
        public string DestinationFile { get; set; } = string.Empty;
        public string BatchDate { get; set; } = string.Empty;
    }
}
