/*
 * A ReactiveUI binding converter from bool to Visibility. It claims affinity 100 only for that
 * pair of types, so it beats converters that score lower.
 */
using System;
using System.Windows;
using ReactiveUI;

namespace Plugin.Sdk.Wpf.Converters;

/// <summary>
/// true gives Hidden, anything else Visible.
/// </summary>
public class TrueToHiddenConverter : IBindingTypeConverter
{
    public int GetAffinityForObjects(Type fromType, Type toType)
    {
        return fromType == typeof(bool) && toType == typeof(Visibility) ? 100 : 0;
    }

    public bool TryConvert(object? from, Type toType, object? conversionHint, out object? result)
    {
        // False and null both give Visible, and the conversion never reports a failure.
        result = from is true ? Visibility.Hidden : Visibility.Visible;
        return true;
    }
}
