// Stand-in for ReactiveUI.Fody: marks a property that Fody would weave to raise PropertyChanged. Weaver/ weaves it.
using System;

namespace ReactiveUI.Fody.Helpers
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ReactiveAttribute : Attribute
    {
    }
}
