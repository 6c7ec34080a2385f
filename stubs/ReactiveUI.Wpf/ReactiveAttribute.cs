// Stand-in for ReactiveUI.Fody's [Reactive] (not served here): the marker alone. Nothing weaves it, so a
// property marked with it raises no change notification.
using System;

namespace ReactiveUI.Fody.Helpers
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ReactiveAttribute : Attribute
    {
    }
}
