// Stand-in for the Azure Notification Hubs service: template registrations per hub name, in memory.
public class Registration
{
    public string RegistrationId { get; set; }
    public string PnsHandle { get; set; }
    public string TemplateName { get; set; }
    public string Template { get; set; }
    public List<string> Tags { get; set; }
}

class PushHub
{
    const int MaxPage = 100;
    readonly Dictionary<string, List<Registration>> _hubs = new();
    long _lastId;

    List<Registration> Hub(string name) => _hubs.TryGetValue(name, out var list) ? list : _hubs[name] = new();

    static void Fill(Registration target, Registration source)
    {
        target.PnsHandle = source.PnsHandle;
        target.TemplateName = source.TemplateName;
        target.Template = source.Template;
        target.Tags = source.Tags ?? new();
    }

    public void Map(WebApplication app)
    {
        var regs = app.MapGroup("/hubs/{hub}/registrations");

        regs.MapPost("", (string hub, Registration body) =>
        {
            lock (_hubs)
            {
                var reg = new Registration { RegistrationId = (++_lastId).ToString() };
                Fill(reg, body);
                Hub(hub).Add(reg);
                return Results.Json(reg);
            }
        });

        // Ids grow with creation, so the token is the last id returned and survives deletions.
        regs.MapGet("", (string hub, int? top, string continuationToken, string tag, string pnsHandle) =>
        {
            long after = 0;
            if (continuationToken != null && !long.TryParse(continuationToken, out after))
                return Results.BadRequest();
            var size = Math.Clamp(top ?? MaxPage, 1, MaxPage);
            lock (_hubs)
            {
                var rest = Hub(hub).Where(r => long.Parse(r.RegistrationId) > after
                    && (tag == null || r.Tags.Contains(tag))
                    && (pnsHandle == null || r.PnsHandle == pnsHandle)).ToList();
                var page = rest.Take(size).ToList();
                return Results.Json(new { Registrations = page, ContinuationToken = rest.Count > size ? page[^1].RegistrationId : null });
            }
        });

        regs.MapPut("/{id}", (string hub, string id, Registration body) =>
        {
            lock (_hubs)
            {
                var reg = Hub(hub).FirstOrDefault(r => r.RegistrationId == id);
                // A PUT to an unknown id gives 404 in this stub, unlike Notification Hubs, where
                // the same PUT creates the registration with that id.
                if (reg == null)
                    return Results.NotFound();
                Fill(reg, body);
                return Results.Json(reg);
            }
        });

        regs.MapDelete("/{id}", (string hub, string id) =>
        {
            lock (_hubs)
                return Hub(hub).RemoveAll(r => r.RegistrationId == id) == 0 ? Results.NotFound() : Results.Ok();
        });

        regs.MapDelete("", (string hub, string pnsHandle) =>
        {
            if (pnsHandle == null)
                return Results.BadRequest();
            lock (_hubs)
                return Results.Json(new { Deleted = Hub(hub).RemoveAll(r => r.PnsHandle == pnsHandle) });
        });
    }
}
