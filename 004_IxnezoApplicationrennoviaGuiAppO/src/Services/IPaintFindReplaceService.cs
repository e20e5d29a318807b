namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Services;

/// <summary>
/// Direction, anchor and match count combine to pick which occurrences a find-replace touches.
/// </summary>
public enum FindReplaceDirection { LeftToRight, RightToLeft }
public enum FindReplaceAnchor { None, Start, End }
public enum FindReplaceMatchCount { All, First }
