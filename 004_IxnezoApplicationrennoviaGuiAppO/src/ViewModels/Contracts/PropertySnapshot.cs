using System;
using System.Collections.Generic;
using System.Reflection;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.ViewModels.Contracts;

/// <summary>
/// Records public instance property values by name, then restores or compares them on a target.
/// Values are held by reference, so later mutation of a captured object is not detected.
/// </summary>
public class PropertySnapshot
{
    private readonly Dictionary<string, object?> _values = new();

    public IReadOnlyDictionary<string, object?> Values => _values;

    public int Count => _values.Count;

    public static PropertySnapshot Capture(object source, IEnumerable<string> propertyNames)
    {
        if (source is null)
            throw new ArgumentNullException(nameof(source));

        var snapshot = new PropertySnapshot();
        var type = source.GetType();

        // Names that are missing, non-public or write-only are silently skipped, so Count can be
        // lower than the number of names requested. A duplicate name overwrites its earlier entry.
        foreach (var name in propertyNames)
        {
            // The property is looked up on the runtime type, so the target passed later may be of
            // a different type with same-named properties.
            var prop = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            if (prop is not null && prop.CanRead)
                snapshot._values[name] = prop.GetValue(source);
        }

        return snapshot;
    }

    public void Restore(object target)
    {
        if (target is null)
            throw new ArgumentNullException(nameof(target));

        var type = target.GetType();

        foreach (var (name, value) in _values)
        {
            var prop = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            // Read-only properties on the target are skipped without error. A value of the wrong
            // type makes SetValue throw.
            if (prop is not null && prop.CanWrite)
                prop.SetValue(target, value);
        }
    }

    public bool HasChanges(object target)
    {
        if (target is null)
            throw new ArgumentNullException(nameof(target));

        var type = target.GetType();

        foreach (var (name, savedValue) in _values)
        {
            var prop = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            // Properties absent on the target count as unchanged, not as changed.
            if (prop is null || !prop.CanRead) continue;

            var currentValue = prop.GetValue(target);

            // object.Equals is used, so boxed values compare by value but reference types without
            // an Equals override compare by identity.
            if (!Equals(savedValue, currentValue))
                return true;
        }

        return false;
    }

    public IReadOnlyList<string> GetChangedProperties(object target)
    {
        if (target is null)
            throw new ArgumentNullException(nameof(target));

        var changed = new List<string>();
        var type = target.GetType();

        foreach (var (name, savedValue) in _values)
        {
            var prop = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            if (prop is null || !prop.CanRead) continue;

            var currentValue = prop.GetValue(target);

            if (!Equals(savedValue, currentValue))
                changed.Add(name);
        }

        return changed;
    }

    public object? GetValue(string propertyName)
    {
        // Returns null both for a missing name and for a captured null value. Use ContainsProperty
        // to tell them apart.
        return _values.TryGetValue(propertyName, out var value) ? value : null;
    }

    public bool ContainsProperty(string propertyName)
    {
        return _values.ContainsKey(propertyName);
    }
}
