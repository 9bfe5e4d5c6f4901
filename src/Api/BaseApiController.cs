using Cyvatra.Libraries.CSharp.Server.Api.Responses.Factory;
using Microsoft.AspNetCore.Mvc;

namespace Cyvatra.Libraries.CSharp.Server.Api;

/// <summary>
///     A base API controller that includes additional properties for CYVATRA services
/// </summary>
public class BaseApiController : ControllerBase
{
    // The response factory is created once per controller instance, on first use, with the
    // HttpContext that the framework sets after construction.
    private ResponsesFactory responses;

    #region Properties

    /// <summary>
    ///     Gets the factory for creating API responses
    /// </summary>
    public ResponsesFactory Responses => responses ??= new ResponsesFactory(HttpContext);

    #endregion
}
