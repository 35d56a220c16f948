// Stand-in for the databases behind the NSI, regional and notifications back ends: the data of data.json and what the app posts, kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Server;

public enum ApplicationTextType { About, Contact, Proclaimer, RecycleIntake, RecycleRetrieval }
public enum WasteCalendarType { GeneralWaste, Bio, Paper, PruningWaste, Christmas, Plastic, BestBag, None }
public enum UserReportStatus { Unknown, Reported, Pending, Completed }
public enum FormFieldConfiguration { Required, Optional, NotUsed }

// Regional content: one item of one region in one language.
public interface IRegional { long RegionId { get; } string Language { get; } }

public class Region
{
    public long Id { get; set; } public string Name { get; set; } public string RegionKey { get; set; }
    public bool UsesCalendar { get; set; } public bool UsesCard { get; set; } public bool UsesWasteIntakeOverview { get; set; }
    public bool UsesWasteItemWizard { get; set; } public bool UsesTips { get; set; }
    public bool UsesStreetIntakePoints { get; set; } public bool UsesAbout { get; set; } public bool UsesContact { get; set; }
    public bool UsesStores { get; set; } public bool UsesParks { get; set; } public bool UseWasteNotifications { get; set; }
}

public class ApplicationText : IRegional
{
    public long Id { get; set; } public ApplicationTextType Type { get; set; } public string ContentHtml { get; set; }
    public string Language { get; set; } public long RegionId { get; set; }
}

public class News : IRegional
{
    public long Id { get; set; } public string Title { get; set; } public string ContentHtml { get; set; }
    public DateTime StartDate { get; set; } public DateTime? EndDate { get; set; } public string Language { get; set; }
    public long RegionId { get; set; }
}

public class Tip : IRegional
{
    public long Id { get; set; } public string Title { get; set; } public string ContentHtml { get; set; }
    public string Language { get; set; } public long RegionId { get; set; }
}

public class WasteItem : IRegional
{
    public long ID { get; set; } public long RegionId { get; set; } public string Title { get; set; }
    public string HandInThrough { get; set; } public string BecauseItIs { get; set; } public string Remarks { get; set; }
    public string Language { get; set; }
}

public class Park : IRegional
{
    public long Id { get; set; } public string Title { get; set; } public string Address { get; set; }
    public double Latitude { get; set; } public double Longitude { get; set; } public string GeneralTextHtml { get; set; }
    public string RulesTextHtml { get; set; } public string TariffTextHtml { get; set; } public int Order { get; set; }
    public string Language { get; set; } public long RegionId { get; set; }
}

public class Store : IRegional
{
    public long Id { get; set; } public string Title { get; set; } public string Address { get; set; }
    public double Latitude { get; set; } public double Longitude { get; set; } public string TimesOpenHtml { get; set; }
    public int Order { get; set; } public string Language { get; set; } public long RegionId { get; set; }
}

public class Municipality
{
    public int Id { get; set; } public string Name { get; set; } public bool ShowWeight { get; set; }
    public bool ShowParkVisits { get; set; } public bool ShowWasteCollections { get; set; } public string RegionKey { get; set; }
}

public class City
{
    public long Id { get; set; } public string CityName { get; set; }
}

// One category in one language; the translations of a category share its ID.
public class UserReportCategory : IRegional
{
    public long ID { get; set; } public string CategoryName { get; set; } public string CategoryDescription { get; set; }
    public long RegionId { get; set; }
    [JsonPropertyName("photoField")] public FormFieldConfiguration PhotoField { get; set; }
    [JsonPropertyName("locationField")] public FormFieldConfiguration GpsLocationField { get; set; }
    [JsonPropertyName("remarksFields")] public FormFieldConfiguration RemarksField { get; set; }
    [JsonPropertyName("remarksFieldsLimit")] public int RemarksFieldLimit { get; set; } = 100;
    public List<City> Cities { get; set; } = new();
    public string Language { get; set; }
}

public class Civilian
{
    public string Zipcode { get; set; } public int HouseNumber { get; set; } public string HouseNumberAddition { get; set; }
    public string LoginName { get; set; } public string Street { get; set; } public string City { get; set; }
    public string ObjectCode { get; set; } public string SubjectCode { get; set; } public long MunicipalityId { get; set; }
    public Municipality Municipality { get; set; }
}

// A resident as the NSI knows it: LoginName is the card login (null: no card).
public class Resident : Civilian
{
    public double Latitude { get; set; } public double Longitude { get; set; }
    public List<WasteCalendar> Calendar { get; set; } = new();
    public List<WasteCollection> Collections { get; set; } = new();
}

public class WasteCalendar
{
    public int Id { get; set; }
    public int Year => PickupDate.Year;
    public DateTime PickupDate { get; set; } public WasteCalendarType PickupType { get; set; }
}

public class WasteCollection
{
    public string BookingType { get; set; } public DateTime BookingDate { get; set; } public string Description { get; set; }
    public double Weight { get; set; }
}

public class WasteDisposal
{
    public long Id { get; set; } public string Name { get; set; } public string Description { get; set; }
    public string Code { get; set; } public double LatitudeNumeric { get; set; } public double LongitudeNumeric { get; set; }
    public int MunicipalityId { get; set; }
}

public class NsiSettings
{
    public DateTime NsiBeginOfflineTime { get; set; } public DateTime NsiEndOfflineTime { get; set; }
    public bool IsNsiOffline { get; set; }
}

public class UserReport
{
    public long Id { get; set; } public DateTime DateCreated { get; set; } public UserReportStatus ReportState { get; set; }
    public string ReporterAddress { get; set; } public string ReporterObjectCode { get; set; }
    public string ReporterSubjectCode { get; set; } public long CityId { get; set; } public string InstallationId { get; set; }
    public bool HasPhoto { get; set; } public string Photo { get; set; } public string PhotoMimeType { get; set; }
    public string WasteDisposalCode { get; set; } public string XCoordinate { get; set; } public string YCoordinate { get; set; }
    public string ReportGpsAddress { get; set; } public string ReportRemarks { get; set; }
    public string DeviceLanguage { get; set; } public string ClosedPushNotificationMessage { get; set; }
    public DateTime? ClosedPushNotificationDate { get; set; } public string UserReportCategoryName { get; set; }
    public long UserReportCategoryId { get; set; }

    // A copy for answers: the photo itself is served by its own URL.
    public UserReport WithoutPhoto()
    {
        var copy = (UserReport)MemberwiseClone();
        copy.Photo = null;
        return copy;
    }
}

public class Alarm
{
    public long Id { get; set; } public string InstallationId { get; set; } public string ObjectCode { get; set; }
    public string Platform { get; set; } public string Language { get; set; } public bool HasAlertBestBag { get; set; }
    public bool HasAlertBio { get; set; } public bool HasAlertChristmas { get; set; } public bool HasAlertPaper { get; set; }
    public bool HasAlertPlastic { get; set; } public bool HasAlertGeneralWaste { get; set; }
    public bool HasAlertPruningWaste { get; set; } public int DayType { get; set; } public int AlertHour { get; set; }
    public bool IsActive { get; set; }
}

public class Installation
{
    public string InstallationId { get; set; } public string Platform { get; set; } public string PushChannel { get; set; }
    public List<string> Tags { get; set; }
}

public class AppUsage
{
    public string InstallationId { get; set; } public string RegionKey { get; set; } public string ZipCode { get; set; }
    public string HouseNumber { get; set; } public string HouseNumberAddition { get; set; } public string OsType { get; set; }
    public string DeviceName { get; set; } public string CardNumber { get; set; } public long? MunicipalityId { get; set; }
}

// All data of the stand-in, as plain public lists. Lock Gate around any read or change: the routes do.
public class BackEnd
{
    public readonly object Gate = new object();

    public List<Region> Regions { get; set; } = new();
    public List<ApplicationText> Texts { get; set; } = new();
    public List<News> News { get; set; } = new();
    public List<Tip> Tips { get; set; } = new();
    public List<WasteItem> WasteItems { get; set; } = new();
    public List<Park> Parks { get; set; } = new();
    public List<Store> Stores { get; set; } = new();
    public List<Municipality> Municipalities { get; set; } = new();
    public List<UserReportCategory> ReportCategories { get; set; } = new();
    public List<Resident> Residents { get; set; } = new();
    public List<WasteDisposal> WasteDisposals { get; set; } = new();
    public NsiSettings Settings { get; set; } = new();

    // What the app posted.
    public List<UserReport> Reports { get; set; } = new();
    public List<Alarm> Alarms { get; set; } = new();
    public List<Installation> Registrations { get; set; } = new();
    public List<AppUsage> UsageLogs { get; set; } = new();

    // Reads the data file. A date given as a number is that many days from today's midnight (-1.5: the
    // day before yesterday at 12:00), so pickups, collections and news stay past or future whatever day it runs.
    public static BackEnd Load(string path)
    {
        var options = new JsonSerializerOptions(JsonSerializerDefaults.Web)
        {
            ReadCommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true
        };
        options.Converters.Add(new JsonStringEnumConverter());
        options.Converters.Add(new DayOffsetConverter());
        var backEnd = JsonSerializer.Deserialize<BackEnd>(File.ReadAllText(path), options);
        var id = backEnd.Residents.SelectMany(r => r.Calendar).Select(c => c.Id).DefaultIfEmpty(0).Max();
        foreach (var pickup in backEnd.Residents.SelectMany(r => r.Calendar).Where(c => c.Id == 0))
            pickup.Id = ++id;
        return backEnd;
    }

    // The items of the region in the language (en-US when none is asked).
    public static IEnumerable<T> Of<T>(IEnumerable<T> items, Region region, string language) where T : IRegional =>
        items.Where(x => x.RegionId == region.Id && string.Equals(x.Language, language ?? "en-US", StringComparison.OrdinalIgnoreCase));

    // Postcodes and additions compare without spaces, in upper case; null is "".
    public static string Norm(string text) => (text ?? string.Empty).Replace(" ", string.Empty).Trim().ToUpperInvariant();

    // Regional login: user and password are both the key of an existing region.
    public Region FindRegion(string user, string password) =>
        user != null && user == password ? Regions.FirstOrDefault(r => r.RegionKey == user) : null;

    // NSI and notifications login: object code, and the card login or the bare "MP" of no card entered.
    public Resident FindResident(string user, string password) =>
        string.IsNullOrEmpty(user) || password == null ? null
        : Residents.FirstOrDefault(r => r.ObjectCode == user
            && (password == "MP" || string.Equals(r.LoginName, password, StringComparison.OrdinalIgnoreCase)));

    public IEnumerable<Resident> AtAddress(string zipcode, int houseNumber) =>
        Residents.Where(r => Norm(r.Zipcode) == Norm(zipcode) && r.HouseNumber == houseNumber);

    // The resident at the address; a non-empty login name must be its card login, so the bare
    // "MP" of no card entered is no card the NSI knows.
    public Resident Verify(Civilian asked) =>
        asked == null ? null
        : AtAddress(asked.Zipcode, asked.HouseNumber).FirstOrDefault(r =>
            Norm(r.HouseNumberAddition) == Norm(asked.HouseNumberAddition)
            && (string.IsNullOrEmpty(asked.LoginName) || string.Equals(r.LoginName, asked.LoginName.Trim(), StringComparison.OrdinalIgnoreCase)));

    public Municipality MunicipalityOf(Civilian resident) => Municipalities.FirstOrDefault(m => m.Id == resident.MunicipalityId);

    public Civilian AsCivilian(Resident r, string loginName) => new Civilian
    {
        Zipcode = r.Zipcode, HouseNumber = r.HouseNumber, HouseNumberAddition = r.HouseNumberAddition ?? string.Empty,
        LoginName = loginName, Street = r.Street, City = r.City, ObjectCode = r.ObjectCode, SubjectCode = r.SubjectCode,
        MunicipalityId = r.MunicipalityId, Municipality = MunicipalityOf(r)
    };

    // The address line as Android's geocoder writes it: "Street 12A, 1234 AB City, Netherlands".
    public static string AddressLine(Resident r)
    {
        var zip = Norm(r.Zipcode);
        if (zip.Length == 6) zip = zip.Substring(0, 4) + " " + zip.Substring(4);
        return $"{r.Street} {r.HouseNumber}{Norm(r.HouseNumberAddition)}, {zip} {r.City}, Netherlands";
    }
}

// Reads a number as that many days from today, to the minute; writes dates as usual.
public class DayOffsetConverter : JsonConverter<DateTime>
{
    public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
        reader.TokenType == JsonTokenType.Number
            ? DateTime.SpecifyKind(DateTime.Today, DateTimeKind.Unspecified).AddMinutes(Math.Round(reader.GetDouble() * 1440))
            : reader.GetDateTime();

    public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options) => writer.WriteStringValue(value);
}
