/*
 * A test controller that gives the protocol tests one route for each kind of answer: returned
 * results, thrown responses, an unrelated exception, raw status codes with and without a body, a
 * paged item list and a lookup by id. The kind in the path is matched as an exact string, and any
 * kind not listed falls through to InternalServerError.
 */
using System.Net;
using Cyvatra.Libraries.CSharp.Server.Api;
using Cyvatra.Libraries.CSharp.Server.Api.Tools;
using Cyvatra.Libraries.CSharp.Server.Contexts.Repositories.Implementations;
using Cyvatra.Libraries.CSharp.Server.Contexts.Repositories.Interfaces;
using Cyvatra.Libraries.CSharp.Server.Errors;
using Cyvatra.Libraries.CSharp.Server.Tests.Support;
using Microsoft.AspNetCore.Mvc;

namespace Cyvatra.Libraries.CSharp.Server.Tests.Api;

[Route("api")]
public class ProtocolController : BaseApiController
{
    private readonly TestDbContext db;

    public ProtocolController(TestDbContext db)
    {
        this.db = db;
    }

    /// <summary>
    /// The custom case passes null as its second argument, and the tests then expect "Conflict",
    /// taken from the status code. The logic-empty case builds a set with no errors, and the tests
    /// expect 204 rather than 422 for it.
    /// </summary>
    [HttpGet("responses/{kind}")]
    public ActionResult Respond(string kind) => kind switch
    {
        "ok" => Responses.Ok(new { name = "a" }),
        "created" => Responses.Created(new { id = 1 }),
        "accepted" => Responses.Accepted(),
        "nocontent" => Responses.NoContent(),
        "badrequest" => Responses.BadRequest("bad"),
        "unauthorized" => Responses.Unauthorized(),
        "forbidden" => Responses.Forbidden(),
        "notfound" => Responses.NotFound("none"),
        "custom" => Responses.CustomHttpError(HttpStatusCode.Conflict, null, "clash"),
        "logic-one" => Responses.LogicError(new LogicError(5, "Five", "five"), new { id = 3 }),
        "logic-list" => Responses.LogicError(new[] { new LogicError(1, "One"), new LogicError(2, "Two") }),
        "logic-set" => Responses.LogicError(new LogicErrorsSet(new LogicError(4, "Four"))),
        "logic-empty" => Responses.LogicError(new LogicErrorsSet()),
        _ => Responses.InternalServerError("broken"),
    };

    /// <summary>
    /// Every branch throws instead of returning. The first two throw protocol responses that the
    /// middleware writes as their own JSON; the last is an ordinary exception that is passed to the
    /// bug reporters and answered with 500.
    /// </summary>
    [HttpGet("throw/{kind}")]
    public ActionResult Throw(string kind) => kind switch
    {
        "http" => throw Responses.Exceptions.NotFound("gone"),
        "logic" => throw Responses.Exceptions.LogicError(new LogicErrorsSet(new LogicError(7, "Seven", "bad"), new LogicError(8, "Eight"))),
        _ => throw new InvalidOperationException("boom"),
    };

    /// <summary>
    /// Plain MVC status results with no protocol wrapping, so the tests can see how the middleware
    /// wraps bare error statuses; Text adds a string body, which becomes the message.
    /// </summary>
    [HttpGet("raw/{status}")]
    public ActionResult Raw(int status) => StatusCode(status);

    [HttpGet("text/{status}")]
    public ActionResult Text(int status) => StatusCode(status, "plain words");

    /// <summary>
    /// Items are ordered by Rank before paging so that each page is stable, and only their names
    /// are returned, which the paging test compares.
    /// </summary>
    [HttpGet("items")]
    public async Task<ActionResult> List(SelectParameters parameters)
        => Responses.Ok(await SelectResult.BuildAsync(db.Items.OrderBy(i => i.Rank), parameters, i => i.Name));

    [HttpGet("items/{id}")]
    public async Task<ActionResult> Get(long id)
    {
        // The repository is built here over the controller's own context rather than injected; its
        // check throws for a missing id, and the middleware turns that into the 404.
        IReadRepository<Item> repository = new CrudRepository<Item>(db);
        var item = await repository.CheckAndFindAsync(id);
        return Responses.Ok(new { item.Name });
    }
}
