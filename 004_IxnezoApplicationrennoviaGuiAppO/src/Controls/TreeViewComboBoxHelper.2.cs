using System.Collections;
using System.Collections.ObjectModel;
using System.Reflection;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Controls
{
    /// <summary>
    /// 树节点包装类
    /// </summary>
    public class TreeNodeWrapper
    {
        public object? SourceItem { get; set; }
        public string DisplayText { get; set; } = string.Empty;
        public ObservableCollection<TreeNodeWrapper> Children { get; set; } = new();
    }

    /// <summary>
    /// 树形ComboBox辅助类
    /// </summary>
    public class TreeViewComboBoxHelper
    {
        private readonly string _displayMemberPath;
        private readonly string _childrenMemberPath;

        public TreeViewComboBoxHelper(string displayMemberPath, string childrenMemberPath)
        {
            _displayMemberPath = displayMemberPath;
            _childrenMemberPath = childrenMemberPath;
        }

        /// <summary>
        /// 构建包装树
        /// </summary>
        public ObservableCollection<TreeNodeWrapper> BuildWrapperTree(IEnumerable source, string filterText)
        {
            var result = new ObservableCollection<TreeNodeWrapper>();
            if (source == null) return result;

            bool hasFilter = !string.IsNullOrWhiteSpace(filterText);
            string filterLower = filterText?.ToLower() ?? string.Empty;

            foreach (var item in source)
            {
                var wrapper = WrapItem(item, filterLower, hasFilter);
                if (wrapper != null)
                    result.Add(wrapper);
            }
            return result;
        }

        /// <summary>
        /// 包装单个项
        /// </summary>
        public TreeNodeWrapper? WrapItem(object item, string filterLower, bool hasFilter)
        {
            // A missing property or a null value gives an empty display text. With a filter
            // active, that text matches nothing, so the node only survives through its children.
            var displayText = GetDisplayValue(item) ?? string.Empty;
            var childrenCollection = GetChildrenCollection(item);
            var childrenWrappers = new ObservableCollection<TreeNodeWrapper>();

            if (childrenCollection != null)
            {
                foreach (var child in childrenCollection)
                {
                    var childWrapper = WrapItem(child, filterLower, hasFilter);
                    if (childWrapper != null)
                        childrenWrappers.Add(childWrapper);
                }
            }

            if (hasFilter)
            {
                // filterLower comes from the caller already lower-cased. Passing mixed case here
                // would break the match.
                bool selfMatches = displayText.ToLower().Contains(filterLower);
                bool hasVisibleChildren = childrenWrappers.Count > 0;
                if (!selfMatches && !hasVisibleChildren)
                    return null;
            }

            return new TreeNodeWrapper
            {
                SourceItem = item,
                DisplayText = displayText,
                Children = childrenWrappers
            };
        }

        /// <summary>
        /// 获取项显示文本
        /// </summary>
        public string? GetDisplayValue(object item)
        {
            // An empty display path falls back to ToString() on the item itself.
            if (string.IsNullOrEmpty(_displayMemberPath))
                return item.ToString();
            // The lookup is by exact public instance property name. A wrong name returns null
            // rather than throwing.
            var prop = item.GetType().GetProperty(_displayMemberPath, BindingFlags.Public | BindingFlags.Instance);
            return prop?.GetValue(item)?.ToString();
        }

        /// <summary>
        /// 获取子集合
        /// </summary>
        public IEnumerable? GetChildrenCollection(object item)
        {
            // Without a children path every item is a leaf. A value that is not an IEnumerable is
            // also treated as having no children. A string property would be enumerated as chars.
            if (string.IsNullOrEmpty(_childrenMemberPath))
                return null;
            var prop = item.GetType().GetProperty(_childrenMemberPath, BindingFlags.Public | BindingFlags.Instance);
            object? value = prop?.GetValue(item);
            return value as IEnumerable;
        }

        /// <summary>
        /// 计算总节点数
        /// </summary>
        public int CountNodes(IEnumerable<TreeNodeWrapper> wrappers)
        {
            int count = 0;
            foreach (var w in wrappers)
            {
                count++;
                count += CountNodes(w.Children);
            }
            return count;
        }

        /// <summary>
        /// 根据源数据项查找包装节点
        /// </summary>
        public TreeNodeWrapper? FindBySourceItem(IEnumerable<TreeNodeWrapper> wrappers, object sourceItem)
        {
            foreach (var w in wrappers)
            {
                // Compares by reference, not Equals, so an equal but distinct object is not found.
                // The search is depth-first and returns the first hit in pre-order.
                if (w.SourceItem == sourceItem)
                    return w;
                var found = FindBySourceItem(w.Children, sourceItem);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// 根据显示文本查找包装节点
        /// </summary>
        public TreeNodeWrapper? FindByDisplayText(IEnumerable<TreeNodeWrapper> wrappers, string displayText)
        {
            foreach (var w in wrappers)
            {
                // Exact, case-sensitive comparison. With duplicate texts, the first node in
                // pre-order wins.
                if (w.DisplayText == displayText)
                    return w;
                var found = FindByDisplayText(w.Children, displayText);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
