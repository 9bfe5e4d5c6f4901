namespace Cyvatra.Libraries.CSharp.Server.Api.Responses
{
    /// <summary>
    /// Values start at 1, so the default value 0 of this enum matches neither strategy; stored or
    /// parsed values must be 1 or 2.
    /// </summary>
    public enum ApiResponseHandlingStrategy
    {
        /// <summary>
        /// Default strategy of the API project responses' handling.
        /// 
        /// Used in:
        /// • all API projects before 'template-api-project-net7-csharp-2208' is used.
        /// </summary>
        Default = 1,

        /// <summary>
        /// Cyvatra strategy of the API project responses' handling.
        /// 
        /// Used in:
        /// • 'template-api-project-net7-csharp-2208' (new projects' version).
        /// </summary>
        Cyvatra = 2,
    }
}
