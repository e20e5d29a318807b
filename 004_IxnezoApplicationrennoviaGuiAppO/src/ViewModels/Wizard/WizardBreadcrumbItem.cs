namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels.Wizard
{
    /// <summary>
    /// One entry in the wizard's breadcrumb: the step's 1-based position, its title,
    /// and whether it is the current or an already visited step.
    /// </summary>
    public class WizardBreadcrumbItem
    {
        /// <summary>
        /// 1-based for display: the third step shows as 3.
        /// </summary>
        public int Index { get; set; }
        public bool IsCurrent { get; set; }
        /// <summary>
        /// True for steps before the current one, whether or not they were actually entered.
        /// </summary>
        public bool IsVisited { get; set; }
        public string Title { get; set; } = string.Empty;
    }
}
