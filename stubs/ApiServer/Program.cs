// Stands in for the exam server the client talks to at its "svrPath" setting: an in-memory
// minimal API (bearer-token login, roles/modules, exam course data, template frames, objective
// questions, template page images), seeded from seed.json at start and forgotten at exit.
// Run: dotnet run --project stubs/ApiServer --urls http://127.0.0.1:5099
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Text.Unicode;
using Microsoft.AspNetCore.StaticFiles;

const StringComparison IC = StringComparison.OrdinalIgnoreCase;
string[] GP = ["GET", "POST"];
void Cfg(JsonSerializerOptions o)
{
    o.PropertyNamingPolicy = null;
    o.PropertyNameCaseInsensitive = true;
    o.NumberHandling = JsonNumberHandling.AllowReadingFromString;
    o.Encoder = JavaScriptEncoder.Create(UnicodeRanges.All);
}
var builder = WebApplication.CreateBuilder(args);
builder.Services.ConfigureHttpJsonOptions(o => Cfg(o.SerializerOptions));
var app = builder.Build();

var dir = AppContext.BaseDirectory;
var jo = new JsonSerializerOptions();
Cfg(jo);
var seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(Path.Combine(dir, "seed.json")), jo)!;
foreach (var p in seed.ExamCourses.SelectMany(c => c.TmplPages)) p.Data = File.ReadAllBytes(Path.Combine(dir, p.TmplPath));
var tokens = new Dictionary<string, User>();
var gate = new object();
var mime = new FileExtensionContentTypeProvider();

Course? Find(string? id) => seed.ExamCourses.FirstOrDefault(c => string.Equals(c.ExamCourseId, id, IC));
IResult Ret(object? result, string msg = "success", int code = 0) => Results.Json(new RetMsg(code, msg, result));
IResult NoCourse() => Ret(null, "考试科目不存在", 1);
void Upsert<T>(List<T> list, T item, Predicate<T> same) { var i = list.FindIndex(same); if (i < 0) list.Add(item); else list[i] = item; }
string NewId() => Guid.NewGuid().ToString("N").ToUpperInvariant();

// Every api/... call but GetTmplImg needs a bearer token issued by /token.
app.Use(async (ctx, next) =>
{
    var path = ctx.Request.Path;
    if (path.StartsWithSegments("/api") && !path.StartsWithSegments("/api/tpl/GetTmplImg"))
    {
        var h = ctx.Request.Headers.Authorization.ToString();
        User? u = null;
        lock (gate) if (h.StartsWith("Bearer ", IC)) tokens.TryGetValue(h[7..].Trim(), out u);
        if (u == null)
        {
            ctx.Response.StatusCode = 401;
            await ctx.Response.WriteAsync("Authorization has been denied for this request.");
            return;
        }
        ctx.Items["user"] = u;
    }
    await next();
});

app.MapPost("/token", async (HttpRequest req) =>
{
    var f = req.HasFormContentType ? await req.ReadFormAsync() : FormCollection.Empty;
    if (f["grant_type"] != "password")
        return Results.Json(new { error = "unsupported_grant_type" }, statusCode: 400);
    var u = seed.Users.FirstOrDefault(u => string.Equals(u.UserName, f["UserName"], IC) && u.Password == f["Password"]);
    if (u == null)
        return Results.Json(new { error = "invalid_grant", error_description = "用户名或密码错误" }, statusCode: 400);
    var t = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
    lock (gate) tokens[t] = u;
    return Results.Json(new { access_token = t, token_type = "bearer", expires_in = 86399 });
});

app.MapMethods("/api/Act/GetUserOwnedRoles", GP, (HttpContext c) => Ret(((User)c.Items["user"]!).Roles));
app.MapMethods("/api/Act/GetModuleTreeByUserId", GP, (HttpContext c) => Ret(((User)c.Items["user"]!).Modules));

// Per-course reads; the client spells the query key "examCouseId" on the scn calls, both are accepted.
void Read(string path, Func<Course, object?> result) => app.MapMethods(path, GP, (string? examCourseId, string? examCouseId) =>
{
    lock (gate) { var c = Find(examCourseId ?? examCouseId); return c == null ? NoCourse() : Ret(result(c)); }
});
Read("/api/scn/GetStudentInfos", c => c.Students);
Read("/api/scn/GetScanGeneralInfo", c => c.ScanGeneralInfo);
Read("/api/tpl/GetSubjectiveDetailByExamCourseId", c => c.SubjectiveDetails);
Read("/api/tpl/GetObjectiveQuestionsByExamCourseId", c => c.ObjectiveQuestions.ToList());
Read("/api/tpl/GetTempleByExamCourseId", c => new
{
    FrameBase = c.Frames.OrderBy(f => f.PageNo).ThenBy(f => f.SerialNo).ToList(),
    TmplImgePath = c.TmplPages.OrderBy(p => int.TryParse(p.PageNo, out var n) ? n : int.MaxValue).ToList(),
});

app.MapMethods("/api/tpl/GetTmplImg", GP, (string? id, string? pageNo) =>
{
    TmplPage? p;
    lock (gate) p = seed.ExamCourses.SelectMany(c => c.TmplPages)
        .FirstOrDefault(p => string.Equals(p.PathId, id, IC) && (string.IsNullOrEmpty(pageNo) || p.PageNo == pageNo));
    return p?.Data == null ? Results.NotFound()
        : Results.File(p.Data, mime.TryGetContentType(p.TmplPath, out var ct) ? ct : "application/octet-stream");
});

app.MapPost("/api/tpl/CreateFrame", (List<Frame> frames) =>
{
    lock (gate)
    {
        if (frames.Any(f => Find(f.ExamCourseId) == null)) return NoCourse();
        foreach (var f in frames)
        {
            if (string.IsNullOrEmpty(f.FrameID)) f.FrameID = NewId();
            f.Setting ??= "";
            Upsert(Find(f.ExamCourseId)!.Frames, f, x => string.Equals(x.FrameID, f.FrameID, IC));
        }
        return Ret(null);
    }
});

app.MapPost("/api/tpl/CreateOrReplaceObjectiveQuestions", (List<ObjQ> qs) =>
{
    lock (gate)
    {
        if (qs.Any(q => Find(q.ExamCourseId) == null)) return NoCourse();
        foreach (var q in qs)
        {
            if (string.IsNullOrEmpty(q.QuestionsID)) q.QuestionsID = NewId();
            Upsert(Find(q.ExamCourseId)!.ObjectiveQuestions, q, x => string.Equals(x.QuestionsID, q.QuestionsID, IC));
        }
        return Ret(null);
    }
});

app.MapPost("/api/tpl/BatchDeleteObjectiveQuestions", (List<string> ids) =>
{
    var set = ids.ToHashSet(StringComparer.OrdinalIgnoreCase);
    lock (gate) return Ret(seed.ExamCourses.Sum(c => c.ObjectiveQuestions.RemoveAll(q => set.Contains(q.QuestionsID))));
});

app.MapMethods("/api/tpl/ClearObjectiveQuestions", GP, (string? frameId) =>
{
    lock (gate) return Ret(seed.ExamCourses.Sum(c => c.ObjectiveQuestions.RemoveAll(q => string.Equals(q.FrameId, frameId, IC))));
});

// Multipart upload: the i-th TmplPath file goes with the i-th ExamCourseId / PageNo fields.
app.MapPost("/api/tpl/CreateTmplImgPath", async (HttpRequest req) =>
{
    if (!req.HasFormContentType) return Ret(null, "需要 multipart/form-data 上传", 1);
    var form = await req.ReadFormAsync();
    var files = form.Files.GetFiles("TmplPath");
    var ids = form["ExamCourseId"];
    var pages = form["PageNo"];
    if (files.Count == 0 || ids.Count == 0 || pages.Count < files.Count) return Ret(null, "ExamCourseId/PageNo/TmplPath 不匹配", 1);
    var added = new List<(string Course, TmplPage Page)>();
    for (var i = 0; i < files.Count; i++)
    {
        using var ms = new MemoryStream();
        await files[i].CopyToAsync(ms);
        added.Add((ids[Math.Min(i, ids.Count - 1)]!, new TmplPage { PathId = NewId(), PageNo = pages[i]!, TmplPath = Path.GetFileName(files[i].FileName), Data = ms.ToArray() }));
    }
    lock (gate)
    {
        if (added.Any(a => Find(a.Course) == null)) return NoCourse();
        foreach (var (c, p) in added) Upsert(Find(c)!.TmplPages, p, x => x.PageNo == p.PageNo);
    }
    return Ret(added.Select(a => a.Page).ToList());
});

app.Run();

record RetMsg(int RetCode, string Msg, object? Result);
class Seed { public List<User> Users { get; set; } = []; public List<Course> ExamCourses { get; set; } = []; }
class User
{
    public string UserName { get; set; } = "";
    public string Password { get; set; } = "";
    public JsonNode? Roles { get; set; }
    public JsonNode? Modules { get; set; }
}
class Course
{
    public string ExamCourseId { get; set; } = "";
    public JsonNode? Students { get; set; }
    public JsonNode? SubjectiveDetails { get; set; }
    public JsonNode? ScanGeneralInfo { get; set; }
    public List<ObjQ> ObjectiveQuestions { get; set; } = [];
    public List<TmplPage> TmplPages { get; set; } = [];
    public List<Frame> Frames { get; set; } = [];
}
class Frame
{
    public string FrameID { get; set; } = "";
    public string FrameName { get; set; } = "";
    public string ExamCourseId { get; set; } = "";
    public int FrameType { get; set; }
    public int PageNo { get; set; }
    public int SerialNo { get; set; }
    public int X { get; set; }
    public int Y { get; set; }
    public int Width { get; set; }
    public int Height { get; set; }
    public JsonNode? Setting { get; set; } // "" until laid out; the client stores a JSON string
}
class ObjQ
{
    public string QuestionsID { get; set; } = "";
    public string QuestionsName { get; set; } = "";
    public string ExamCourseId { get; set; } = "";
    public string FrameId { get; set; } = "";
    public int SerialNo { get; set; }
    public int OptionCount { get; set; }
    public int IsVertical { get; set; }
    public int ValueType { get; set; }
    public int IsFrame { get; set; }
    public int PageNo { get; set; }
}
class TmplPage
{
    public string PathId { get; set; } = "";
    public string PageNo { get; set; } = "";
    public string TmplPath { get; set; } = "";
    [JsonIgnore] public byte[]? Data { get; set; }
}
