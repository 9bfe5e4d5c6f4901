/*
 * Tests the current error types and accessors in the Errors namespace alongside the types under
 * the Older alias, with the obsolete warning turned off for the whole file. Each test builds
 * results, error sets or containers. It checks how Ok entries are dropped, which error ends up on
 * top, and how the responses factory writes a list of errors as an HTTP response.
 */
using Cyvatra.Libraries.CSharp.Server.Api.Responses.Factory;
using Cyvatra.Libraries.CSharp.Server.Errors.Accessors;
using Cyvatra.Libraries.CSharp.Server.Errors.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json.Linq;
using Xunit;
using Errors = Cyvatra.Libraries.CSharp.Server.Errors;
using Older = Cyvatra.Libraries.CSharp.Server.Api.Responses.Models.Logic;

namespace Cyvatra.Libraries.CSharp.Server.Tests.Utilities;

#pragma warning disable CS0618 // the older error types are tested on purpose

/// <summary>
/// The Errors family, and the older error sets and accessors.
/// </summary>
public class ErrorsTests
{
    /// <summary>
    /// Runs an ActionResult against a bare DefaultHttpContext whose body is a MemoryStream, then
    /// reads back the status and parsed JSON; an empty body, as a 204 has, gives a null object.
    /// </summary>
    private static async Task<(int Status, JObject Body)> ExecuteAsync(ActionResult result)
    {
        var context = new DefaultHttpContext();
        context.Response.Body = new MemoryStream();
        await result.ExecuteResultAsync(new ActionContext(context, new RouteData(), new ActionDescriptor()));
        // Writing left the stream at its end, so without rewinding the read would return an empty
        // string.
        context.Response.Body.Position = 0;
        var text = await new StreamReader(context.Response.Body).ReadToEndAsync();
        return (context.Response.StatusCode, text.Length == 0 ? null : JObject.Parse(text));
    }

    [Fact]
    public async Task ResultAccessorCarriesDataOrErrorsIntoALogicErrorResponse()
    {
        var fromData = ResultAccessorBuilder.From(5);
        var fromErrors = ResultAccessor.FromErrors<int>(new Errors.LogicError(1, "One"));
        // The second error carries an IdContainer with id 9, which the response shows at
        // errors[1].data.id.
        fromErrors.Add(new Errors.LogicError(2, "Two"), IdContainer.From(9));
        var responses = new ResponsesFactory();

        // Errors 1 and 2 produce a 422 listing both codes in order, while the data-only accessor
        // has no errors and yields 204 with no body.
        var (status, body) = await ExecuteAsync(responses.LogicError(fromErrors.Errors));
        var (okStatus, okBody) = await ExecuteAsync(responses.LogicError(fromData.Errors));

        Assert.True(fromData.IsOk && !fromData.HasErrors);
        Assert.Equal(5, fromData.Data);
        Assert.Equal(Errors.LogicError.Ok, fromData.TopError);
        Assert.True(fromErrors.HasErrors && !fromErrors.IsOk);
        Assert.Equal(1, fromErrors.TopError.Code);
        Assert.Equal(422, status);
        Assert.Equal(new[] { 1, 2 }, body["errors"].Select(e => (int)e["code"]));
        Assert.Equal(9, (int)body["errors"][1]["data"]["id"]);
        Assert.Equal((204, null), (okStatus, okBody));
    }

    [Fact]
    public void EveryErrorSetFiltersOkEntriesOut()
    {
        var error = new Errors.LogicError(3, "Three");
        // Ok entries placed around a real error are dropped by every set, container and accessor,
        // leaving only error 3, which also becomes the top error.
        var set = new Errors.LogicErrorsSet(Errors.LogicError.Ok, error, Errors.LogicError.Ok);
        var container = new Errors.Old.LogicErrorContainer(Errors.LogicError.Ok) + error;
        var withErrors = Errors.Accessors.Old.ResultWithErrors.From<string>(Errors.LogicError.Ok, error);
        // A builder given only Ok stays ok, as do the static Ok sets of both families.
        var builder = ResultAccessorBuilder.Empty<string>().From(Errors.LogicError.Ok);

        Assert.Equal(new[] { error }, set.Errors);
        Assert.Equal(new[] { error }, container.Errors);
        Assert.Equal(new[] { error }, withErrors.Errors);
        Assert.Equal(new[] { error }, new ResultAccessor<string>(container).Errors);
        Assert.Equal(error, set.TopError);
        Assert.True(builder.IsOk && Errors.LogicErrorsSet.Ok.IsOk && Errors.Old.LogicErrorContainer.Ok.IsOk);
        Assert.Null(withErrors.Data);
    }

    [Fact]
    public void AnOkCarryingDataCountsAsAnError()
    {
        var accessor = ResultAccessor.Build<int>();
        // An Ok entry paired with data is kept as an error, so HasErrors becomes true while the
        // top code is still 0; an Ok error with the text "data" likewise stops a new set, and an
        // older one, from being ok.
        accessor.Add(Errors.LogicError.Ok, IdContainer.From(1));
        // The array converts implicitly to a LogicErrorsSet.
        Errors.LogicErrorsSet set = new[] { new Errors.LogicError(Errors.LogicError.Ok, "data") };
        var older = new Older.LogicErrorsSet(new Older.LogicError(Older.LogicError.Ok, "data"));

        Assert.True(accessor.HasErrors);
        Assert.Equal(0, accessor.TopError.Code);
        Assert.False(set.IsOk);
        Assert.True(older.HasErrors);
    }

    [Fact]
    public void OlderErrorSetsAndAccessorsWorkOnTheirOwn()
    {
        var error = new Older.LogicError(4, "Four", "four");
        var result = Older.ResultAccessor.From<string>(error);
        var withData = Older.ResultWithErrors.FromResult("data");
        var accessor = new Accessors.ResultAccessor<string>("value");
        accessor.Add(error, Older.Tools.IdContainer.From(2));
        var container = new Older.LogicErrorContainer() + error;

        Assert.True(result.HasErrors);
        Assert.Equal(error, result.TopError);
        Assert.True(withData.IsOk);
        Assert.Equal("data", withData.Data);
        Assert.Equal("value", accessor.Data);
        // The IdContainer attached through Add comes back as the top error's Data, typed loosely,
        // so it is cast to read its Id of 2.
        Assert.Equal(2, ((Older.Tools.IdContainer)accessor.TopError.Data).Id);
        Assert.Equal(new[] { error }, container.Errors);
        Assert.True(Accessors.ResultAccessor.FromResult(1).IsOk);
        Assert.Equal(new[] { error }, Accessors.ResultAccessor.FromErrors<int>(Older.LogicError.Ok, error).Errors);
        // An array of older errors converts to an older LogicErrorsSet, which drops the Ok entry
        // just as the new set does.
        Assert.Equal(new[] { error }, ((Older.LogicErrorsSet)new[] { Older.LogicError.Ok, error }).Errors);
    }
}
