using Cyvatra.Libraries.CSharp.Abstractions.Api;
using Microsoft.AspNetCore.Mvc;

namespace Cyvatra.Libraries.CSharp.Server.Api.Tools;

/// <summary>
///     A class that represents query parameters for pagination, sorting, and selective loading of data
/// </summary>
public class SelectParameters : ISelectParameters
{
    #region Properties

    /// <summary>
    ///     Gets or sets the number of elements to skip from the beginning of the result set
    /// </summary>
    [FromQuery(Name = "skip")]
    public int Skip { get; set; }

    /// <summary>
    ///     Gets or sets the number of elements to retrieve starting from the skipped position.
    ///     Default is <c>100</c>
    /// </summary>
    [FromQuery(Name = "take")]
    public int Take { get; set; } = 100;

    /// <summary>
    ///     Gets or sets a value indicating whether the actual elements should be loaded or not.
    ///     Default is <c>true</c>
    /// </summary>
    [FromQuery(Name = "need_elements")]
    public bool NeedElements { get; set; } = true;

    /// <summary>
    ///     Gets or sets a value indicating whether the pagination information should be loaded or not
    ///     Default is <c>true</c>
    /// </summary>
    [FromQuery(Name = "need_pagination")]
    public bool NeedPagination { get; set; } = true;

    #endregion
}
