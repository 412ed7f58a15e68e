// Stand-in for the InaCORS servers (file host and SBC API), not reachable here: serves the files under data/ on 127.0.0.1.
// Start: InaCorsServer <port> [data folder, default: data/ beside the program]. Every request reads its file anew.
// GET  /mobilecors/nrtkserverhostname.txt  the network server's host name (data/nrtkserverhostname.txt, no newline)
// GET  /mobilecors/inacorssrgi.csv         data/inacorssrgi.csv, each line ended by CRLF
// POST /SBC/API/login                      body {"username":"..","password":".."}: 200 {"token":".."} for a user in
//                                          data/users.json, 401 otherwise
// GET  /SBC/API/sites                      header X-SBC-Auth: a token issued by login: data/sites.json {"sites":[...]};
//                                          401 otherwise
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

var data = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "data");
string Read(string name) => File.ReadAllText(Path.Combine(data, name));
var tokens = new ConcurrentDictionary<string, string>();

var app = WebApplication.Create();
app.Urls.Add("http://127.0.0.1:" + args[0]);

app.MapGet("/mobilecors/nrtkserverhostname.txt", () => Read("nrtkserverhostname.txt").Trim());

app.MapGet("/mobilecors/inacorssrgi.csv", () =>
    Results.Text(string.Concat(File.ReadLines(Path.Combine(data, "inacorssrgi.csv")).Select(l => l + "\r\n")), "text/csv"));

app.MapPost("/SBC/API/login", (Login login) =>
{
    if(!JsonSerializer.Deserialize<Login[]>(Read("users.json"), JsonSerializerOptions.Web).Contains(login))
        return Results.Unauthorized();
    var token = Guid.NewGuid().ToString("N");
    tokens[token] = login.Username;
    return Results.Json(new { token });
});

app.MapGet("/SBC/API/sites", (HttpRequest request) =>
    tokens.ContainsKey(request.Headers["X-SBC-Auth"].ToString())
        ? Results.Text(Read("sites.json"), "application/json")
        : Results.Unauthorized());

app.Run();

record Login(string Username, string Password);
