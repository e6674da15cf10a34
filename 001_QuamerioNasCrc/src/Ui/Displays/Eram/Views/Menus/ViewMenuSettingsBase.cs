/*
 * Reads and writes integer settings by property name through reflection on the runtime type, so
 * MenuViewBase.IncDec can adjust values such as "FontSize" or "Brightness" without knowing the
 * concrete settings class.
 */
using System;
using System.Reflection;
using Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Components;

namespace Quamerio.Nas.Crc.Ui.Displays.Eram.Views.Menus;

/// <summary>
///     A base class for all view settings.
/// </summary>
public abstract class ViewMenuSettingsBase
{
    public abstract AnchoredLocation Location { get; set; }

    public int GetValue(string name)
    {
        // GetProperty matches public properties by case-sensitive name; an unknown name raises
        // ArgumentException and a non-int property raises InvalidOperationException.
        var propertyInfo = GetType().GetProperty(name);
        if (propertyInfo == null)
        {
            throw new ArgumentException($"Property '{name}' not found in settings.");
        }

        if (propertyInfo.PropertyType != typeof(int))
        {
            throw new InvalidOperationException($"Property '{name}' is not of type int.");
        }

        var value = propertyInfo.GetValue(this);
        if (value == null)
        {
            throw new InvalidOperationException($"Property '{name}' is null.");
        }

        return (int)value;
    }

    public void SetValue(string name, int value)
    {
        // No range check is made here; callers such as IncDec enforce limits.
        var propertyInfo = GetType().GetProperty(name);
        if (propertyInfo == null)
        {
            throw new ArgumentException($"Property '{name}' not found in settings.");
        }

        if (propertyInfo.PropertyType != typeof(int))
        {
            throw new InvalidOperationException($"Property '{name}' is not of type int.");
        }

        propertyInfo.SetValue(this, value);
    }
}
