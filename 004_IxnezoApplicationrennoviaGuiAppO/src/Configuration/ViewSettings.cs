/*
 * Page size and thumbnail pixel dimensions for list views, with defaults.
 */
namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Configuration
{
    public class ViewSettings
    {
        public int PageSize { get; set; } = 50;
        public int ThumbnailWidth { get; set; } = 200;
        public int ThumbnailHeight { get; set; } = 200;
    }
}
