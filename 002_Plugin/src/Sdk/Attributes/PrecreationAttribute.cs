using System;

namespace Plugin.Sdk.Attributes;

/// <summary>
/// A registered type with this attribute is created when the plugin starts, not on first use.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public sealed class PrecreationAttribute : Attribute
{
}
