using System;

namespace System.Diagnostics.Effects
{
    /// <summary>
    /// Marks a contract type or member whose effect the checker treats as strict.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Constructor | AttributeTargets.Method)]
    public sealed class StrictAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks a contract member that only reads the state of its object.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ReadableAttribute : Attribute
    {
    }
}
