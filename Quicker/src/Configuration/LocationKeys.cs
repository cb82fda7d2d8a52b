/*
 * Holds the constant string key "Location" for configuration lookups.
 */
namespace Configuration;

internal static class LocationKeys
{
    public const string Location = "Location";
}
