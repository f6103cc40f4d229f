/*
 * Code-analysis markers used by the models and view models. They change nothing at run time.
 */
using System;

namespace MisaFen.Annotations
{
    /// <summary>
    /// The marked value must not be null.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
                    AttributeTargets.Field | AttributeTargets.ReturnValue)]
    public sealed class NotNullAttribute : Attribute
    {
    }

    /// <summary>
    /// The marked method raises PropertyChanged for the property whose name it is given.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
    }
}
