// Stand-in for ReactiveUI.Fody: marks a property that Fody would weave to raise PropertyChanged. Nothing is woven here.
using System;

namespace ReactiveUI.Fody.Helpers
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ReactiveAttribute : Attribute
    {
    }
}
