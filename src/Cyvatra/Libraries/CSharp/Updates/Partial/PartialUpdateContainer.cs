/*
 * A mutable IUpdateContainer whose property name and new value are set through initializers.
 */
using Cyvatra.Libraries.CSharp.Updates.Partial.Abstractions;

namespace Cyvatra.Libraries.CSharp.Updates.Partial;

public class PartialUpdateContainer : IUpdateContainer
{
    public string Property { get; set; }

    public object Update { get; set; }
}
