using System.IO;
using System.Net.Http;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace Proper.SharedParameters.Models;

/// <summary>
/// Paid-plugin licensing. The key is validated against a web endpoint, and the endpoint returns a
/// short-lived ECDSA-signed token (scope "params") carrying an expiry. The embedded public key verifies the
/// token offline, so a license keeps working without a connection until the cached token expires.
/// Fail-closed offline: with no valid non-expired token cached, the plugin needs a fresh signed response
/// before it can run.
/// </summary>
public static class LicenseService
{
    // The public key is safe to embed: the private key lives only on the worker.
    private const string ApiUrl = "https://api.licensing.example/licenses/verify";
    /// <summary>
    /// Sent as "product" in the request and must equal the token's "p" claim.
    /// </summary>
    private const string Product = "params";
    private const string PublicKeySpki =
        "MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEUWnXl0DnELio4Pv7qrtOX5QMwCmILF0NuilzbN2Bpe08/CP/qc9DEWXnxsIujtHEvn5ojR++TmhQz3sQxP2ztg==";

    /// <summary>
    /// Age since the token's "iat" after which a network recheck is tried. Offline use is governed
    /// separately by "exp".
    /// </summary>
    private static readonly TimeSpan RecheckAfter = TimeSpan.FromHours(24);
    /// <summary>
    /// Tolerates a token issued up to 10 minutes ahead of the local clock. Expiry gets no such
    /// allowance.
    /// </summary>
    private static readonly TimeSpan ClockSkew = TimeSpan.FromMinutes(10);

    /// <summary>
    /// Calls block synchronously on the calling thread, so the timeout bounds how long a command
    /// can stall.
    /// </summary>
    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(5) };

    private static readonly string KeyFile = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Proper", "params.key");
    private static readonly string CacheFile = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Proper", "params.cache");

    /// <summary>
    /// Memoised per process: after the first check, IsLicensed touches neither disk nor network
    /// again, even if the token expires mid-session.
    /// </summary>
    private static bool? _sessionCache;

    /// <summary>True when this install holds a valid license, or is still inside the daily recheck window.</summary>
    public static bool IsLicensed()
    {
        return _sessionCache ??= CheckLicense();
    }

    /// <summary>Validate and store a key. False when it is not a valid key (network failure still throws).</summary>
    public static bool Activate(string key)
    {
        // Normalised the same way VerifyToken hashes the key, so case and surrounding whitespace
        // in the entered key do not matter.
        key = key.Trim().ToUpperInvariant();
        var token = CallApi(key);
        // Network failures throw before this point. Null means the server rejected the key, and
        // nothing is stored.
        if (token is null) return false;

        Directory.CreateDirectory(Path.GetDirectoryName(KeyFile)!);
        File.WriteAllText(KeyFile, key);
        WriteCache(token);
        _sessionCache = true;
        return true;
    }

    /// <summary>The key stored on this machine, or null when there is none.</summary>
    public static string? StoredKey()
    {
        try
        {
            return File.Exists(KeyFile) ? File.ReadAllText(KeyFile).Trim() : null;
        }
        catch
        {
            return null;
        }
    }

    private static bool CheckLicense()
    {
        var key = StoredKey();
        if (string.IsNullOrEmpty(key)) return false;

        var now = DateTimeOffset.UtcNow;
        var cached = ReadCache(key, now);
        // A verified token issued under 24 hours ago skips the network entirely.
        if (cached is { } c && now - c.IssuedAt < RecheckAfter) return true;

        // A network-verified user is re-checked once a day. Offline, a cached token that has not yet
        // expired still counts; without one the check fails closed.
        try
        {
            var token = CallApi(key);
            if (token is null)
            {
                // The server explicitly rejected the key, so the cached token is dropped and
                // offline use ends.
                DeleteCache();
                return false;
            }
            WriteCache(token);
            return true;
        }
        catch
        {
            // On network or server failure, fall back only to a cached token that verified and has
            // not expired. Otherwise the check fails closed.
            return cached is not null;
        }
    }

    /// <summary>Returns a signed token for a valid key; throws on network failure; null means invalid key.</summary>
    private static string? CallApi(string key)
    {
        // PROPER_LICENSE_URL, when set, points the call at another server.
        var url = Environment.GetEnvironmentVariable("PROPER_LICENSE_URL") ?? ApiUrl;
        using var response = Http.PostAsJsonAsync(url, new { key, product = Product }).GetAwaiter().GetResult();
        // A non-2xx status throws, so it counts as a network failure rather than an invalid key.
        response.EnsureSuccessStatusCode();

        using var doc = response.Content.ReadFromJsonAsync<JsonDocument>().GetAwaiter().GetResult();
        if (doc is null || !doc.RootElement.TryGetProperty("valid", out var valid) || !valid.GetBoolean())
            return null;

        if (!doc.RootElement.TryGetProperty("token", out var tokenProp) || tokenProp.GetString() is not { } token)
            throw new InvalidOperationException("License server returned no token.");

        // A missing or forged token is a server problem, not proof the user's key is wrong - so it is an
        // exception, not "invalid key" (which would clear the cache).
        if (VerifyToken(token, key, DateTimeOffset.UtcNow) is null)
            throw new InvalidOperationException("License server returned an invalid token.");

        return token;
    }

    /// <summary>The cached token, or null when it is missing, forged, expired, or for another key.</summary>
    private static (DateTimeOffset IssuedAt, DateTimeOffset ExpiresAt)? ReadCache(string key, DateTimeOffset now)
    {
        try
        {
            // Trim tolerates a trailing newline in the cache file.
            return File.Exists(CacheFile) ? VerifyToken(File.ReadAllText(CacheFile).Trim(), key, now) : null;
        }
        catch
        {
            return null;
        }
    }

    private static void WriteCache(string token)
    {
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(CacheFile)!);
            File.WriteAllText(CacheFile, token);
        }
        catch
        {
            // Cache is an optimisation; failing to write it just means one re-check.
        }
    }

    private static void DeleteCache()
    {
        try
        {
            File.Delete(CacheFile);
        }
        catch
        {
            // non-fatal
        }
    }

    // Token is payload.signature, base64url, signed with the private key held only on the worker.
    internal static (DateTimeOffset IssuedAt, DateTimeOffset ExpiresAt)? VerifyToken(
        string token, string key, DateTimeOffset now)
    {
        try
        {
            // Exactly one dot: payload, then signature.
            var parts = token.Split('.');
            if (parts.Length != 2) return null;

            using var ecdsa = ECDsa.Create();
            ecdsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(PublicKeySpki), out _);
            // The signature covers the ASCII text of the base64url payload, so it is checked
            // before any JSON is parsed. VerifyData expects the fixed-length r||s form, the .NET
            // default.
            if (!ecdsa.VerifyData(Encoding.ASCII.GetBytes(parts[0]), FromBase64Url(parts[1]),
                    HashAlgorithmName.SHA256))
                return null;

            using var doc = JsonDocument.Parse(FromBase64Url(parts[0]));
            var payload = doc.RootElement;

            // The token carries the SHA-256 hex of the normalised key, never the key itself.
            // ToHexString yields uppercase, hence the case-insensitive compare.
            var keyHash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(key.Trim().ToUpperInvariant())));
            if (!string.Equals(payload.GetProperty("k").GetString(), keyHash, StringComparison.OrdinalIgnoreCase))
                return null;
            if (payload.GetProperty("p").GetString() != Product) return null;

            var issued = DateTimeOffset.FromUnixTimeSeconds(payload.GetProperty("iat").GetInt64());
            var expires = DateTimeOffset.FromUnixTimeSeconds(payload.GetProperty("exp").GetInt64());
            // Expiry is exclusive: a token whose "exp" equals now is already rejected.
            if (issued > now + ClockSkew || expires <= now) return null;

            return (issued, expires);
        }
        catch
        {
            // Any missing claim or wrong JSON type makes GetProperty or GetString throw, which
            // ends up here as null.
            return null;
        }
    }

    private static byte[] FromBase64Url(string s)
    {
        s = s.Replace('-', '+').Replace('_', '/');
        // Restores padding, e.g. 22 chars gives (4 - 2) % 4 = 2 '=' for 24, and 24 chars gives 0.
        return Convert.FromBase64String(s.PadRight(s.Length + (4 - s.Length % 4) % 4, '='));
    }
}
