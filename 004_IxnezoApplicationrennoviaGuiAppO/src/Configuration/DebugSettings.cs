/*
 * Plain settings holding a single on/off flag for debugging.
 */
namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Configuration
{
    public class DebugSettings
    {
        public bool Enabled { get; set; }
    }
}
