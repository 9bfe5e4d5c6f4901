namespace Cyvatra.Libraries.CSharp.Abstractions.Api;

/// <summary>
/// Paging of a selection: how many elements to skip and take, and which parts to load.
/// </summary>
public interface ISelectParameters
{
    int Skip { get; }

    int Take { get; }

    bool NeedElements { get; }

    bool NeedPagination { get; }
}
