// Stand-in for the ad server and the game server, on port 7982 of this machine. The more-games
// list and the popup sets come from ads.json beside it, every ad image is one blank placeholder,
// and the ad logs and the player stats it receives are printed, and kept for GET /logs.
using System.Text.Json.Nodes;

WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
WebApplication app = builder.Build();
JsonNode ads = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "ads.json")));
List<string> logs = new List<string>();

string Reply(int code, JsonNode data) => new JsonObject { ["code"] = code, ["data"] = data?.DeepClone() }.ToJsonString();

string Log(HttpRequest request)
{
    string line = request.Path + request.QueryString;
    Console.WriteLine(line);
    lock (logs)
    {
        logs.Add(line);
    }
    return Reply(0, null);
}

app.MapGet("/ads/moregames", (int? offset, int? limit) =>
{
    JsonNode group = ads["moregames"];
    JsonArray list = new JsonArray(group["2"].AsArray().Skip(offset ?? 0).Take(limit ?? int.MaxValue).Select(ad => ad.DeepClone()).ToArray());
    return Reply(0, new JsonObject { ["1"] = group["1"].DeepClone(), ["2"] = list });
});
app.MapGet("/ads/popup", (int id) => ads["popups"][id.ToString()] is JsonNode set ? Reply(0, set) : Reply(404, null));
app.MapGet("/ads/image/{name}", () => Results.File(Path.Combine(AppContext.BaseDirectory, "blank.png"), "image/png"));
app.MapGet("/ads/log/{kind}", Log);
app.MapGet("/galaxy/update", Log);
app.MapGet("/logs", () =>
{
    lock (logs)
    {
        return string.Join("\n", logs);
    }
});
app.Run("http://localhost:7982");
