/*
 * Turns any object graph into a tree of TreeNodeWrapper nodes for a tree-style drop-down, reading
 * each item's label and children by property name through reflection. BuildWrapperTree walks the
 * root items, and WrapItem recurses depth-first, building an item's children before it decides
 * whether that item survives the filter, so a matching descendant keeps its whole ancestor path
 * visible. CountNodes and the two Find methods then walk the finished wrapper tree, for example to
 * reselect a node by object identity or by label after the tree is rebuilt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Controls;

/// <summary>
/// One display node. SourceItem holds the caller's original object, so a chosen node can be mapped
/// back to the bound data.
/// </summary>
public class TreeNodeWrapper
{
    public string DisplayText { get; set; } = string.Empty;
    public object? SourceItem { get; set; }
    public ObservableCollection<TreeNodeWrapper> Children { get; set; } = new();
}

public class TreeViewComboBoxHelper
{
    /// <summary>
    /// Names of public instance properties. When the display path is empty, ToString supplies the
    /// label, and when the children path is empty every item is a leaf, so the tree is a flat list.
    /// </summary>
    private readonly string? _displayMemberPath;
    private readonly string? _childrenMemberPath;

    public TreeViewComboBoxHelper(string? displayMemberPath, string? childrenMemberPath)
    {
        _displayMemberPath = displayMemberPath;
        _childrenMemberPath = childrenMemberPath;
    }

    public ObservableCollection<TreeNodeWrapper> BuildWrapperTree(IEnumerable? source, string filterText)
    {
        ObservableCollection<TreeNodeWrapper> result = new();
        if (source is null)
        {
            return result;
        }

        bool hasFilter = !string.IsNullOrWhiteSpace(filterText);
        // A null or whitespace-only filter sets hasFilter to false, and then every item is kept.
        string filterLower = filterText?.ToLower() ?? string.Empty;

        foreach (object item in source)
        {
            TreeNodeWrapper? node = WrapItem(item, filterLower, hasFilter);
            if (node is not null)
            {
                result.Add(node);
            }
        }

        return result;
    }

    /// <summary>
    /// Returns null when a filter is active and neither this item nor any descendant matches. For
    /// example, with filter "ab", a parent "Root" with children "Tab" and "Xyz" is kept with only
    /// "Tab" under it.
    /// </summary>
    public TreeNodeWrapper? WrapItem(object item, string filterLower, bool hasFilter)
    {
        string displayValue = GetDisplayValue(item) ?? string.Empty;
        IEnumerable? childrenSource = GetChildrenCollection(item);

        ObservableCollection<TreeNodeWrapper> wrappedChildren = new();
        if (childrenSource is not null)
        {
            foreach (object child in childrenSource)
            {
                TreeNodeWrapper? wrappedChild = WrapItem(child, filterLower, hasFilter);
                if (wrappedChild is not null)
                {
                    wrappedChildren.Add(wrappedChild);
                }
            }
        }

        if (hasFilter)
        {
            bool selfMatches = displayValue.ToLower().Contains(filterLower);
            // wrappedChildren holds only the children that survived the filter, so a non-zero
            // count means some descendant matched.
            bool hasMatchingChild = wrappedChildren.Count > 0;
            if (!selfMatches && !hasMatchingChild)
            {
                return null;
            }
        }

        return new TreeNodeWrapper
        {
            SourceItem = item,
            DisplayText = displayValue,
            Children = wrappedChildren
        };
    }

    public string? GetDisplayValue(object item)
    {
        if (string.IsNullOrEmpty(_displayMemberPath))
        {
            return item.ToString();
        }

        // The property is looked up on each item's runtime type, so items of different types in
        // one tree each resolve their own property. A missing property yields null, which WrapItem
        // turns into an empty label.
        System.Reflection.PropertyInfo? property = item.GetType().GetProperty(_displayMemberPath,
            System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
        object? value = property?.GetValue(item);
        return value?.ToString();
    }

    public IEnumerable? GetChildrenCollection(object item)
    {
        if (string.IsNullOrEmpty(_childrenMemberPath))
        {
            return null;
        }

        System.Reflection.PropertyInfo? property = item.GetType().GetProperty(_childrenMemberPath,
            System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
        object? value = property?.GetValue(item);
        // A missing property, a null value or a value that isn't IEnumerable returns null, and the
        // item is treated as a leaf.
        return value as IEnumerable;
    }

    /// <summary>
    /// Counts nodes at every depth. For example, two roots with one child each give 4.
    /// </summary>
    public int CountNodes(IEnumerable<TreeNodeWrapper> wrappers)
    {
        int count = 0;
        foreach (TreeNodeWrapper node in wrappers)
        {
            count++;
            count += CountNodes(node.Children);
        }

        return count;
    }

    public TreeNodeWrapper? FindBySourceItem(IEnumerable<TreeNodeWrapper> wrappers, object? sourceItem)
    {
        foreach (TreeNodeWrapper node in wrappers)
        {
            // Compares by identity, not Equals. The search runs in pre-order, so the first match
            // in depth-first order wins.
            if (ReferenceEquals(node.SourceItem, sourceItem))
            {
                return node;
            }

            TreeNodeWrapper? found = FindBySourceItem(node.Children, sourceItem);
            if (found is not null)
            {
                return found;
            }
        }

        return null;
    }

    public TreeNodeWrapper? FindByDisplayText(IEnumerable<TreeNodeWrapper> wrappers, string? displayText)
    {
        foreach (TreeNodeWrapper node in wrappers)
        {
            // Exact, case-sensitive comparison, unlike the filter. When labels repeat, the first
            // node in pre-order is returned.
            if (node.DisplayText == displayText)
            {
                return node;
            }

            TreeNodeWrapper? found = FindByDisplayText(node.Children, displayText);
            if (found is not null)
            {
                return found;
            }
        }

        return null;
    }
}
