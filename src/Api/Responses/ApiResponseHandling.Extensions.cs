using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace Cyvatra.Libraries.CSharp.Server.Api.Responses;

/// <summary>
/// These extensions register the options and add the ApiResponseHandling middleware to the request
/// pipeline.
/// </summary>
public static class ApiResponseHandlingExtensions
{
    /// <summary>
    ///     Adds the API message handling cyvatraApi-response-protocol to the specified <c>services</c>
    /// </summary>
    /// <param name="services">The services</param>
    /// <returns>Service descriptors</returns>
    public static IServiceCollection AddCyvatraApiProtocol(this IServiceCollection services)
    {
        // The cast selects the overload that takes an action. A bare null would be ambiguous if
        // other overloads were added.
        return AddCyvatraApiProtocol(services, (Action<ApiResponseHandlingOptions>?)null);
    }

    /// <summary>
    ///     Adds the API message handling cyvatraApi-response-protocol to the specified <c>services</c>
    /// </summary>
    /// <param name="services">The services</param>
    /// <param name="action">The configuration action</param>
    /// <returns>Service descriptors</returns>
    public static IServiceCollection AddCyvatraApiProtocol(
        this IServiceCollection services,
        Action<ApiResponseHandlingOptions>? action
    )
    {
        // ApplyUrls and IgnoreUrls both start as null, so they have no effect unless the
        // configuration action sets them.
        var options = new ApiResponseHandlingOptions
        {
            ApplyUrls = null,
            IgnoreUrls = null
        };

        // The options are configured once, before registration. Later changes to the action have
        // no effect after this call.
        action?.Invoke(options);

        // The instance is registered as a singleton, so every consumer shares this one options
        // object for the application's lifetime.
        services.AddSingleton(options);

        return services;
    }

    /// <summary>
    ///     Enables the API message handling using the specified <c>builder</c>
    /// </summary>
    /// <param name="builder">The ASP.NET application builder</param>
    /// <returns>Application builder</returns>
    public static IApplicationBuilder UseCyvatraApiProtocol(this IApplicationBuilder builder)
    {
        // The middleware only covers requests that reach it, so it must be added before the
        // endpoints whose responses it handles.
        builder.UseMiddleware<ApiResponseHandling>();

        return builder;
    }
}
