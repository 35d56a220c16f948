// Stand-in for the NSI, regional and notifications back ends of the app (and the platform geocoder its maps ask): a minimal API over data.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Server;

public static class Program
{
    public static void Main(string[] args) => ServerApp.Build(args).Run();
}

public static class ServerApp
{
    static readonly Regex PostcodeText = new Regex(@"\b(\d{4})\s?([A-Za-z]{2})\b");
    static readonly Regex StreetAndNumber = new Regex(@"^\s*(.*?)\s+(\d+)\s*[A-Za-z]{0,3}\s*$");

    // Builds (does not run) the app. The data file is dataFile, else "--data PATH" or a last argument
    // ending in .json, else data.json beside the program (dotnet run resolves relative paths from the project folder).
    public static WebApplication Build(string[] args, string dataFile = null)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.Logging.AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);
        builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.Converters.Add(new JsonStringEnumConverter()));
        var at = Array.IndexOf(args, "--data");
        dataFile ??= (at >= 0 && at + 1 < args.Length ? args[at + 1] : null)
            ?? args.LastOrDefault(a => a.EndsWith(".json", StringComparison.OrdinalIgnoreCase) && !a.StartsWith("-"))
            ?? Path.Combine(AppContext.BaseDirectory, "data.json");
        var be = BackEnd.Load(dataFile);
        builder.Services.AddSingleton(be);
        var app = builder.Build();

        // Runs answer under the lock; an IResult is sent as it is, anything else as JSON.
        IResult Locked(Func<object> answer)
        {
            lock (be.Gate)
            {
                var result = answer();
                return result as IResult ?? Results.Json(result);
            }
        }
        IResult InRegion(HttpContext ctx, Func<Region, object> answer) => Locked(() =>
            be.FindRegion(Login(ctx.Request, out var password), password) is Region region ? answer(region) : Unauthorized(ctx));
        IResult AsResident(HttpContext ctx, Func<Resident, object> answer) => Locked(() =>
            be.FindResident(Login(ctx.Request, out var password), password) is Resident resident ? answer(resident) : Unauthorized(ctx));

        // NSI: residents, their calendars, collections and nearby containers.
        var nsi = app.MapGroup("/nsi/api/v1");
        nsi.MapGet("/civilians/additions", (string zipCode, int houseNr) => Locked(() =>
        {
            var additions = be.AtAddress(zipCode, houseNr).Select(r => BackEnd.Norm(r.HouseNumberAddition)).Distinct().OrderBy(a => a).ToList();
            return additions.Count == 0 ? Results.NotFound() : additions;
        }));
        nsi.MapPost("/civilians/verify", (Civilian asked) => Locked(() =>
        {
            var resident = be.Verify(asked);
            return resident == null ? Results.NotFound() : be.AsCivilian(resident, asked.LoginName);
        }));
        nsi.MapGet("/wastecalendars", (HttpContext ctx) => AsResident(ctx, r => r.Calendar.OrderBy(c => c.PickupDate).ToList()));
        nsi.MapGet("/wastecalendars/{year:int}", (HttpContext ctx, int year) =>
            AsResident(ctx, r => r.Calendar.Where(c => c.Year == year).OrderBy(c => c.PickupDate).ToList()));
        nsi.MapGet("/wastecalendars/types", (HttpContext ctx, string objectCode, int? year) => AsResident(ctx, r =>
        {
            var owner = string.IsNullOrEmpty(objectCode) ? r : be.Residents.FirstOrDefault(x => x.ObjectCode == objectCode);
            return (owner?.Calendar ?? new List<WasteCalendar>()).Where(c => c.Year == (year ?? DateTime.Today.Year))
                .Select(c => c.PickupType).Distinct().OrderBy(t => t).ToList();
        }));
        nsi.MapGet("/wastecollections", (HttpContext ctx) => AsResident(ctx, r => r.Collections.OrderByDescending(c => c.BookingDate).ToList()));
        nsi.MapGet("/wastedisposals", (HttpContext ctx) => AsResident(ctx, r => be.WasteDisposals.Where(d => d.MunicipalityId == r.MunicipalityId).ToList()));

        // Regional: the logged-in region's contents, reports, settings and usage logs.
        var regional = app.MapGroup("/regional/api/v1");
        regional.MapGet("/regions", (HttpContext ctx) => InRegion(ctx, region => region));
        regional.MapGet("/texts", (HttpContext ctx, string type, string language) => InRegion(ctx, region =>
        {
            ApplicationTextType wanted = default;
            if (type != null && !(Enum.TryParse(type, true, out wanted) && Enum.IsDefined(wanted)))
                return Results.BadRequest("unknown text type " + type);
            return BackEnd.Of(be.Texts, region, language).Where(t => type == null || t.Type == wanted).ToList();
        }));
        regional.MapGet("/parks", (HttpContext ctx, string language) => InRegion(ctx, region => BackEnd.Of(be.Parks, region, language).OrderBy(p => p.Order).ToList()));
        regional.MapGet("/stores", (HttpContext ctx, string language) => InRegion(ctx, region => BackEnd.Of(be.Stores, region, language).OrderBy(s => s.Order).ToList()));
        regional.MapGet("/tips", (HttpContext ctx, string language) => InRegion(ctx, region => BackEnd.Of(be.Tips, region, language).ToList()));
        regional.MapGet("/wasteitems", (HttpContext ctx, string language) => InRegion(ctx, region => BackEnd.Of(be.WasteItems, region, language).ToList()));
        IEnumerable<News> Current(Region region, string language) =>
            BackEnd.Of(be.News, region, language).Where(n => n.StartDate <= DateTime.Now && (n.EndDate == null || n.EndDate >= DateTime.Today));
        regional.MapGet("/news", (HttpContext ctx, string language) =>
            InRegion(ctx, region => Current(region, language).OrderByDescending(n => n.StartDate).ToList()));
        regional.MapGet("/news/{id:long}", (HttpContext ctx, long id, string language) =>
            InRegion(ctx, region => (object)Current(region, language).FirstOrDefault(n => n.Id == id) ?? Results.NotFound()));
        regional.MapGet("/settings", () => Locked(() => be.Settings));
        regional.MapPost("/logs/appusage", (AppUsage usage) => Locked(() =>
        {
            if (usage == null) return Results.BadRequest();
            if (usage.CardNumber == "Unknown") usage.CardNumber = "N/A";
            be.UsageLogs.Add(usage);
            return Results.Ok();
        }));
        regional.MapGet("/userreportcategories/{cityId:long}", (HttpContext ctx, long cityId, string language) => InRegion(ctx, region =>
        {
            var categories = BackEnd.Of(be.ReportCategories, region, language).Where(c => c.Cities.Any(x => x.Id == cityId)).ToList();
            return categories.Count == 0 ? Results.NotFound() : categories;
        }));
        string CategoryName(long id, string language) =>
            be.ReportCategories.Where(c => c.ID == id).OrderBy(c => string.Equals(c.Language, language ?? "en-US", StringComparison.OrdinalIgnoreCase) ? 0 : 1).FirstOrDefault()?.CategoryName;
        regional.MapPost("/userreports", (HttpContext ctx, UserReport report) => InRegion(ctx, region =>
        {
            if (report == null || !be.ReportCategories.Any(c => c.ID == report.UserReportCategoryId && c.RegionId == region.Id))
                return Results.BadRequest("unknown report category");
            if (!string.IsNullOrEmpty(report.Photo) && !IsBase64(report.Photo))
                return Results.BadRequest("photo is not base64");
            report.Id = be.Reports.Select(x => x.Id).DefaultIfEmpty(0).Max() + 1;
            report.DateCreated = DateTime.Now;
            report.HasPhoto = !string.IsNullOrEmpty(report.Photo);
            report.UserReportCategoryName = CategoryName(report.UserReportCategoryId, report.DeviceLanguage);
            be.Reports.Add(report);
            return report.WithoutPhoto();
        }));
        regional.MapGet("/userreports/{objectcode}/{subjectCode}", (HttpContext ctx, string objectcode, string subjectCode, int? yearFilter, string language) =>
            InRegion(ctx, region => be.Reports
                .Where(x => x.ReporterObjectCode == objectcode && x.ReporterSubjectCode == subjectCode && x.DateCreated.Year >= (yearFilter ?? 0))
                .OrderByDescending(x => x.DateCreated)
                .Select(x => { var copy = x.WithoutPhoto(); copy.UserReportCategoryName = CategoryName(x.UserReportCategoryId, language) ?? x.UserReportCategoryName; return copy; })
                .ToList()));
        regional.MapGet("/userreports/photo/{objectCode}/{subjectCode}/{reportId:long}", (string objectCode, string subjectCode, long reportId) => Locked(() =>
        {
            var report = be.Reports.FirstOrDefault(x => x.Id == reportId && x.ReporterObjectCode == objectCode && x.ReporterSubjectCode == subjectCode);
            return report == null || string.IsNullOrEmpty(report.Photo) ? Results.NotFound()
                : Results.Bytes(Convert.FromBase64String(report.Photo), string.IsNullOrEmpty(report.PhotoMimeType) ? "image/jpeg" : report.PhotoMimeType);
        }));

        // Notifications: push registrations and reminder alarms per installation. The app registers
        // before a resident is saved (an Installation names none), so a registration is taken from anyone.
        var notifications = app.MapGroup("/notifications/api/v1");
        notifications.MapGet("/registrations", (HttpContext ctx, string installId) =>
            AsResident(ctx, r => (object)be.Registrations.FirstOrDefault(x => x.InstallationId == installId) ?? Results.NotFound()));
        notifications.MapPost("/registrations", (Installation installation) => Locked(() =>
        {
            if (string.IsNullOrEmpty(installation?.InstallationId)) return Results.BadRequest("installationId missing");
            be.Registrations.RemoveAll(x => x.InstallationId == installation.InstallationId);
            be.Registrations.Add(installation);
            return new { id = installation.InstallationId };
        }));
        notifications.MapGet("/alarms", (HttpContext ctx, string installId) =>
            AsResident(ctx, r => (object)be.Alarms.FirstOrDefault(x => x.InstallationId == installId) ?? Results.NotFound()));
        notifications.MapPost("/alarms", (HttpContext ctx, Alarm alarm) => AsResident(ctx, r =>
        {
            if (string.IsNullOrEmpty(alarm?.InstallationId)) return Results.BadRequest("installationId missing");
            var old = be.Alarms.FirstOrDefault(x => x.InstallationId == alarm.InstallationId);
            alarm.Id = old?.Id ?? be.Alarms.Select(x => x.Id).DefaultIfEmpty(0).Max() + 1;
            be.Alarms.Remove(old);
            be.Alarms.Add(alarm);
            return Results.Text(old == null ? "Alarm saved" : "Alarm updated");
        }));

        // Geocoder of the map stand-in, over the residents' addresses and positions.
        app.MapGet("/geocoder/positions", (string address) => Locked(() =>
        {
            // Only the residents in the data can be found here: first by postcode and house
            // number, then by street and house number. A platform geocoder can resolve any address
            // it knows.
            var postcode = PostcodeText.Match(address ?? string.Empty);
            var street = StreetAndNumber.Match((address ?? string.Empty).Split(',')[0]);
            var number = street.Success ? int.Parse(street.Groups[2].Value) : -1;
            var found = postcode.Success && number >= 0 ? be.AtAddress(postcode.Value, number).ToList() : new List<Resident>();
            if (found.Count == 0 && street.Success)
                found = be.Residents.Where(x => x.HouseNumber == number && string.Equals(x.Street, street.Groups[1].Value.Trim(), StringComparison.OrdinalIgnoreCase)).ToList();
            return found.Select(x => new { latitude = x.Latitude, longitude = x.Longitude }).Distinct().ToList();
        }));
        app.MapGet("/geocoder/addresses", (double latitude, double longitude) => Locked(() =>
        {
            // The reverse lookup gives the address of the nearest resident within 5000 m, or else
            // an empty list. A platform geocoder also gives addresses for places where no resident
            // lives.
            var nearest = be.Residents.Select(x => (resident: x, meters: Meters(latitude, longitude, x.Latitude, x.Longitude)))
                .Where(x => x.meters <= 5000).OrderBy(x => x.meters).FirstOrDefault().resident;
            return nearest == null ? new List<string>() : new List<string> { BackEnd.AddressLine(nearest) };
        }));
        return app;
    }

    // The Basic auth user name (null when none), with its password.
    static string Login(HttpRequest request, out string password)
    {
        password = null;
        string header = request.Headers.Authorization;
        if (header == null || !header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase)) return null;
        var pair = new byte[header.Length];
        if (!Convert.TryFromBase64String(header.Substring(6).Trim(), pair, out var length)) return null;
        var text = Encoding.UTF8.GetString(pair, 0, length);
        var colon = text.IndexOf(':');
        if (colon < 0) return null;
        password = text.Substring(colon + 1);
        return text.Substring(0, colon);
    }

    static IResult Unauthorized(HttpContext ctx)
    {
        ctx.Response.Headers.WWWAuthenticate = "Basic realm=\"afvalapp\"";
        return Results.Unauthorized();
    }

    static bool IsBase64(string text)
    {
        var buffer = new byte[text.Length];
        return Convert.TryFromBase64String(text, buffer, out _);
    }

    // Great-circle distance in meters.
    static double Meters(double lat1, double lon1, double lat2, double lon2)
    {
        double Rad(double degrees) => degrees * Math.PI / 180;
        var a = Math.Pow(Math.Sin(Rad(lat2 - lat1) / 2), 2) + Math.Cos(Rad(lat1)) * Math.Cos(Rad(lat2)) * Math.Pow(Math.Sin(Rad(lon2 - lon1) / 2), 2);
        return 6371000 * 2 * Math.Asin(Math.Sqrt(a));
    }
}
