/*
 * Pairs an enum value with display text for binding, builds lists of such pairs, and finds an
 * entry by its enum value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Mvvm;
using PrinoRa.Wpf.Utils;

namespace PrinoRa.Wpf.Model;

public partial class LocalizedEnum<T> : BindableBase where T : Enum
{
    public T ModelValue { get; set; }
    public string DisplayName { get; set; }

    /// <summary>
    /// The display name is the value's ToUIString text.
    /// </summary>
    public LocalizedEnum(T modelValue) : this(modelValue, modelValue.ToUIString())
    {
    }

    public override string ToString()
    {
        // Returning DisplayName lets controls that show items through ToString display the
        // localized text.
        return this.DisplayName;
    }
}

public static class LocalizedEnum
{
    public static LocalizedEnum<T> Create<T>(T modelValue) where T : Enum
    {
        return new LocalizedEnum<T>(modelValue);
    }

    public static IEnumerable<LocalizedEnum<T>> CreateList<T>(params T[] values) where T : Enum
    {
        // Select is lazy, so each enumeration of the result builds new instances.
        return values.Select(Create);
    }

    public static IEnumerable<LocalizedEnum<T>> CreateList<T>(IEnumerable<T> values) where T : Enum
    {
        return values.Select(Create);
    }

    public static IEnumerable<LocalizedEnum<T>> CreateList<T>() where T : Enum
    {
        // Covers every value that EnumUtil.GetValues returns for T.
        return CreateList(EnumUtil.GetValues<T>());
    }
    
    public static T1 From<T1, T2>(this IEnumerable<T1> list, T2 value) 
        where T1 : LocalizedEnum<T2>
        where T2 : struct, Enum
    {
        // Matches on ModelValue, so an entry from any list works; returns null when no entry has
        // that value.
        return list.FirstOrDefault(c => c.ModelValue.Equals(value));
    }

    public static T1 From<T1, T2>(this IEnumerable<T1> list, T2? value)
        where T1 : LocalizedEnum<T2>
        where T2 : struct, Enum
    {
        // A null value never matches, so null is returned; a non-null value matches as in the
        // overload above.
        return list.FirstOrDefault(c => c.ModelValue.Equals(value));
    }
}
