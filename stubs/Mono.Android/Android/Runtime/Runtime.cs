// Stand-in for Android.Runtime.GeneratedEnumAttribute of the binding.
using System;

namespace Android.Runtime
{
    /// <summary>Marks a parameter whose enum the binding generated from Java constants.</summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}
