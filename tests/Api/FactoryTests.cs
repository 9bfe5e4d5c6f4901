/*
 * Checks two response builders against fixed inputs: ResponsesAsExceptionsFactory, whose results
 * carry a Response, and ApiResponsesDynamicFactory, whose responses print as snake_case JSON. The
 * tests compare status codes, messages and JSON text exactly, so any change to a message's wording
 * breaks them.
 */
using System.Net;
using Cyvatra.Libraries.CSharp.Server.Api.Responses;
using Cyvatra.Libraries.CSharp.Server.Api.Responses.Factory;
using Cyvatra.Libraries.CSharp.Server.Errors;
using Cyvatra.Libraries.CSharp.Updates.Partial;
using Newtonsoft.Json.Linq;
using Xunit;
using Item = Cyvatra.Libraries.CSharp.Server.Tests.Support.Item;

namespace Cyvatra.Libraries.CSharp.Server.Tests.Api;

/// <summary>
/// Responses built as exceptions, and the older ApiResponse protocol.
/// </summary>
public class FactoryTests
{
    [Fact]
    public void ExceptionsFactoryBuildsNotFoundAndLogicErrors()
    {
        var factory = new ResponsesAsExceptionsFactory();

        var notFound = factory.NotFound<Item>(5).Response;
        // With several logic errors, the message is taken from the first error, and every error's
        // code is kept in order.
        var logic = factory.LogicError(new LogicError(1, "One", "first"), new LogicError(2, "Two")).Response;
        var custom = factory.CustomErrorResponse(HttpStatusCode.Conflict, "Conflict", "clash", 9).Response;

        Assert.Equal(HttpStatusCode.NotFound, notFound.StatusCode);
        Assert.Equal("Not found Item with ID (#5) not found.", notFound.Message);
        Assert.Equal("first", logic.Message);
        Assert.Equal(new[] { 1, 2 }, logic.Errors.Select(e => e.Code));
        // Comparing tuples checks status, message and data in one assertion; the 9 is boxed so
        // that it equals the object held in Data.
        Assert.Equal((HttpStatusCode.Conflict, "clash", (object)9), (custom.StatusCode, custom.Message, custom.Data));
    }

    [Fact]
    public void ExceptionsFactoryRefusesAnEmptyErrorSet()
    {
        var factory = new ResponsesAsExceptionsFactory();

        // A set holding only LogicError.Ok has no real error to report, so building a logic-error
        // response from it throws ArgumentException.
        Assert.Throws<ArgumentException>(() => factory.LogicError(new LogicErrorsSet(LogicError.Ok)));
    }

    [Fact]
    public void DynamicFactoryBuildsOlderProtocolResponses()
    {
        var factory = ApiResponsesDynamicFactory.Instance;

        var notFound = factory.NotFound<Item>(42);
        var denied = factory.AccessDenied<Item>();
        var badUpdate = factory.BadUpdate<Item>(new PartialUpdateContainer { Property = "Name", Update = "x" });
        var custom = factory.Response(HttpStatusCode.Conflict, "Clash", "why");

        // A data value of 0 is still written, while OK() with no argument leaves out the data key
        // altogether.
        Assert.Equal("{\"status_code\":200,\"data\":0}", factory.OK(0).ToString());
        Assert.Equal("{\"status_code\":200}", factory.OK().ToString());
        Assert.Equal((HttpStatusCode.NotFound, "Item with same ID (#42) not found."), (notFound.StatusCode, notFound.Reason));
        Assert.Equal((HttpStatusCode.Forbidden, "You haven't access to this Item."), (denied.StatusCode, denied.Reason));
        Assert.Equal("Bad update for Item. Try update \"Name\" property by \"x\".", badUpdate.Reason);
        // An empty update list gets its own reason without the entity name, and the text must
        // match character for character.
        Assert.Equal("Bad update. No send udpates.", factory.BadUpdate<Item>(Array.Empty<PartialUpdateContainer>()).Reason);
        Assert.Equal(HttpStatusCode.Unauthorized, factory.NotAuthorizeAccess("who").StatusCode);
        Assert.Equal(HttpStatusCode.InternalServerError, factory.InternalServerException("oops").StatusCode);
        // Both sides are parsed and printed again, so only spacing is normalised; the key order of
        // the custom response still has to match.
        Assert.Equal(JObject.Parse("{\"status_code\":409,\"exception\":\"Clash\",\"reason\":\"why\"}").ToString(), JObject.Parse(custom.ToString()).ToString());
        Assert.True(factory.OK().IsSuccess);
        Assert.True(custom.IsFail);
    }
}
