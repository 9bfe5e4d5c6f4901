/*
 * Declares an attribute that attaches a message string to a type or member; nothing here reads it
 * back.
 */
using System;

namespace Cyvatra.Libraries.CSharp.Server.Attributes
{
    /// <summary>
    /// With Inherited set to false, the attribute is not inherited by derived types or overrides.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate, Inherited = false)]
    public sealed class SVersionAttribute : Attribute
    {
        public string Message { get; }

        public SVersionAttribute(string message)
        {
            Message = message;
        }
    }
}
