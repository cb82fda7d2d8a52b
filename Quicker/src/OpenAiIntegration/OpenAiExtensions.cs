/*
 * Treats authentication with a null or blank API key as absent.
 */
using OpenAI_API;
using System.Runtime.CompilerServices;

namespace OpenAiIntegration;

internal static class OpenAiExtensions
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static APIAuthentication Normalize(this APIAuthentication authentication)
    {
        // The null-conditional also maps a null authentication to null.
        if (string.IsNullOrWhiteSpace(authentication?.ApiKey))
        {
            return null;
        }
        return authentication;
    }
}
