// Stands in for the data behind the vendor's cloud services (identity, treatment groups, connections,
// regional case metadata and its files): the JSON seed file the server stand-in starts from.
using System.Globalization;
using System.Text.RegularExpressions;
using LanlaZa.Communicate.MetaDataService.Dto;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Communicate.Server;

public class SeedClient
{
    public string Id { get; set; }
    public string Secret { get; set; }
}

public class SeedRegion
{
    public int Id { get; set; }
    public List<string> Countries { get; set; } = new();
    /// <summary>The version of the country-to-region mapping that places a country's cases here.</summary>
    public int Version { get; set; } = 1;
}

public class SeedUser
{
    public Guid Id { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Email { get; set; }
    public List<string> Roles { get; set; } = new();
    public string RegionId { get; set; }
    public Guid? CompanyId { get; set; }
    /// <summary>The showcase name (e.g. "communicate") the demo proxy signs in as this user.</summary>
    public string ShowcaseUser { get; set; }
    public string FullName => FirstName + " " + LastName;
}

public class SeedCompany
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public string Country { get; set; }
    public List<string> Roles { get; set; } = new();
    /// <summary>Base64 image bytes, or null for no logo.</summary>
    public string Logo { get; set; }
    public List<SeedAgreement> Agreements { get; set; } = new();
}

public class SeedAgreement
{
    public string Name { get; set; }
    public bool Accepted { get; set; }
}

public class SeedTreatmentGroup
{
    public Guid Id { get; set; }
    public Guid CompanyId { get; set; }
    public string Name { get; set; }
    public List<Guid> Members { get; set; } = new();
    /// <summary>Treatment groups this one is connected to.</summary>
    public List<Guid> Connections { get; set; } = new();
    /// <summary>Regions the group is active in; empty means every seeded region.</summary>
    public List<int> Regions { get; set; } = new();
    public string Logo { get; set; }
}

/// <summary>A metadata case as the regional service returns it, with where it lives.</summary>
public class SeedCase : Case
{
    public int RegionId { get; set; }
    /// <summary>Treatment groups that see the case (the sender's and the receiver's).</summary>
    public List<Guid> TreatmentGroups { get; set; } = new();
}

/// <summary>Bytes of an attachment, scan or design, by the id the case gives it.</summary>
public class SeedFile
{
    public Guid Id { get; set; }
    /// <summary>Path relative to the seed file.</summary>
    public string Path { get; set; }
    public string Base64 { get; set; }
}

public class Seed
{
    public List<SeedClient> Clients { get; set; } = new();
    /// <summary>The user the authorize endpoint signs in; the first user when not set.</summary>
    public Guid? SignInUser { get; set; }
    public List<SeedRegion> Regions { get; set; } = new();
    public List<SeedUser> Users { get; set; } = new();
    public List<SeedCompany> Companies { get; set; } = new();
    public List<SeedTreatmentGroup> TreatmentGroups { get; set; } = new();
    public List<SeedCase> Cases { get; set; } = new();
    public List<SeedFile> Files { get; set; } = new();

    private static readonly Regex RelativeTime = new(@"^now(?:-(\d+)([dhm]))?$");

    /// <summary>
    /// Reads the seed. A time written "now", "now-3d", "now-5h" or "now-10m" is taken from the start
    /// time, so a seed stays inside the app's cut-off window.
    /// </summary>
    public static Seed Load(string path)
    {
        var root = JToken.Parse(File.ReadAllText(path));
        var now = DateTime.UtcNow;
        foreach (var value in root.SelectTokens("$..*").OfType<JValue>().Where(v => v.Type == JTokenType.String).ToList())
        {
            var match = RelativeTime.Match((string)value.Value);
            if (!match.Success)
            {
                continue;
            }

            var amount = match.Groups[1].Success ? int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture) : 0;
            var span = match.Groups[2].Value switch { "d" => TimeSpan.FromDays(amount), "h" => TimeSpan.FromHours(amount), _ => TimeSpan.FromMinutes(amount) };
            value.Value = (now - span).ToString("o", CultureInfo.InvariantCulture);
        }

        var seed = root.ToObject<Seed>(JsonSerializer.Create(new JsonSerializerSettings { DateTimeZoneHandling = DateTimeZoneHandling.Utc }));
        var folder = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path));
        foreach (var file in seed.Files.Where(f => f.Path != null))
        {
            file.Base64 = Convert.ToBase64String(File.ReadAllBytes(System.IO.Path.Combine(folder, file.Path)));
        }

        return seed;
    }
}
