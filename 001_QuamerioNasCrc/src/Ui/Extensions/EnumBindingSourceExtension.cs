/*
 * Supplies an array of value and label pairs for an enum type to Avalonia bindings, optionally
 * leaving out one value. The constructor rejects any type that is not an enum, and each label is
 * the field's DescriptionAttribute text, or else the member name.
 */
using System;
using System.Linq;
using Avalonia.Markup.Xaml;

namespace Quamerio.Nas.Crc.Ui.Extensions;

public class EnumBindingSourceExtension(Type enumType) : MarkupExtension
{
    private readonly Type mEnumType = enumType is { IsEnum: true }
        ? enumType
        : throw new InvalidOperationException("enumType cannot be null and must be an Enum.");

    private readonly object? mExclude;

    public EnumBindingSourceExtension(Type enumType, object? exclude) : this(enumType)
    {
        mExclude = exclude;
    }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        // Enum.Equals matches only a boxed value of the same enum type, so an exclude given as a
        // plain integer such as 0 skips nothing, and a null exclude also keeps every value.
        var enumerable = from object enumValue in Enum.GetValues(mEnumType)
            where !enumValue.Equals(mExclude)
            select Describe((Enum)enumValue);

        return enumerable.ToArray();
    }

    public static EnumerationMember Describe(Enum enumValue) =>
        new() { Value = enumValue, Description = GetDescription(enumValue) };

    private static string GetDescription(Enum enumValue)
    {
        ArgumentNullException.ThrowIfNull(enumValue, nameof(enumValue));

        var value = enumValue.ToString();
        ArgumentNullException.ThrowIfNull(value, nameof(value));

        // ToString on an undefined value or a flag combination gives a name with no matching
        // field, so this throws when Describe is called directly with such a value.
        return ((enumValue.GetType().GetField(value) ?? throw new ArgumentOutOfRangeException(nameof(enumValue))).GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false).FirstOrDefault() as System.ComponentModel.DescriptionAttribute)?.Description
            ?? value;
    }
}

public record EnumerationMember
{
    public string? Description { get; set; }
    public object? Value { get; set; }
}
