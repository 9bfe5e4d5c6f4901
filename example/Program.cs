/*
 * Hosts a small notes service on the library's response protocol. The services are registered, the
 * SQLite schema is created if it is absent, and then the protocol middleware and the controllers
 * are added. NotesController reads and writes Note rows through a generic CRUD repository over the
 * request's NotesContext, and it answers with the Responses helpers.
 */
using Cyvatra.Libraries.CSharp.Server.Api;
using Cyvatra.Libraries.CSharp.Server.Api.Responses;
using Cyvatra.Libraries.CSharp.Server.Api.Tools;
using Cyvatra.Libraries.CSharp.Server.Contexts.Repositories.Implementations;
using Cyvatra.Libraries.CSharp.Server.Contexts.Repositories.Interfaces;
using Cyvatra.Libraries.CSharp.Server.DataTypes.BaseDataTypes;
using Cyvatra.Libraries.CSharp.Server.Errors;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddCyvatraApiProtocol();
builder.Services.AddConsoleReporter();
builder.Services.AddDbContext<NotesContext>(o => o.UseSqlite("Data Source=notes.db"));
builder.Services.AddControllers();

var app = builder.Build();
// The context is registered as scoped, so it is taken from a scope made only for creating the
// schema and is disposed afterwards.
using (var scope = app.Services.CreateScope())
{
    scope.ServiceProvider.GetRequiredService<NotesContext>().Database.EnsureCreated();
}

app.UseCyvatraApiProtocol();
app.MapControllers();
app.Run();

public class Note : BaseDataType
{
    public string Title { get; set; }
}

public class NotesContext(DbContextOptions<NotesContext> options) : DbContext(options)
{
    public DbSet<Note> Notes => Set<Note>();
}

[Route("notes")]
public class NotesController(NotesContext context) : BaseApiController
{
    private readonly ICrudRepository<Note> notes = new CrudRepository<Note>(context);

    /// <summary>
    /// Ordering by Id keeps the pages stable across calls, and only Id and Title are sent for each
    /// note.
    /// </summary>
    [HttpGet]
    public async Task<ActionResult> List(SelectParameters parameters)
        => Responses.Ok(await SelectResult.BuildAsync(notes.Query().OrderBy(n => n.Id), parameters, n => new { n.Id, n.Title }));

    [HttpGet("{id}")]
    public async Task<ActionResult> Get(long id)
    {
        var note = await notes.CheckAndFindAsync(id);
        return Responses.Ok(new { note.Id, note.Title });
    }

    [HttpPost]
    public async Task<ActionResult> Create([FromBody] Note note)
    {
        // A blank or whitespace-only title is answered with a logic error with code 1, and nothing
        // is saved.
        if (string.IsNullOrWhiteSpace(note.Title))
        {
            return Responses.LogicError(new LogicError(1, "TitleRequired", "Title is required."));
        }

        var created = await notes.AddAsync(note);
        return Responses.Created(new { created.Entity.Id, created.Entity.Title });
    }
}
