using Cyvatra.Libraries.CSharp.Server.Api.Responses.Factory;
using Microsoft.AspNetCore.Mvc;

namespace Cyvatra.Libraries.CSharp.Server.Api;

/// <summary>
///     A base API controller that includes additional properties for CYVATRA services
/// </summary>
public class BaseApiController : ControllerBase
{
    public BaseApiController()
    {
        // The response factory is created once per controller instance with the HttpContext that
        // the base class exposes at construction time.
        Responses = new ResponsesFactory(HttpContext);
    }

    #region Properties

    /// <summary>
    ///     Gets the factory for creating API responses
    /// </summary>
    public ResponsesFactory Responses { get; }

    #endregion
}
