namespace Cyvatra.Libraries.CSharp.Updates.Partial.Abstractions;

/// <summary>
/// One change of a partial update: the property's name and its new value.
/// </summary>
public interface IUpdateContainer
{
    string Property { get; }

    object Update { get; }
}
