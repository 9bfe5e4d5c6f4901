/*
 * Creates random 25-character alphanumeric tokens and recognizes strings of token length.
 */
using System.Security.Cryptography;
using System.Text;

namespace Cyvatra.Libraries.CSharp.Server.Protection; 

public static class TokensGenerator {
    private const string Chars  = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789abcdefghijklmnopqrstuvwxyz";
    private const int    tokenLength = 25;
    
    public static string NewToken() => RandomString(tokenLength);
    
    public static bool IsToken(string token) {
        if (string.IsNullOrEmpty(token)) return false;
        // Only the length is compared, so any 25-character string counts.
        return token.Length == tokenLength;
    }

    public static string RandomString(int needLength) {
        var chars = new StringBuilder(needLength);
        for (var i = 0; i < needLength; i++) {
            // GetInt32 picks each index uniformly from 0 to 61 of the 62-character alphabet, using
            // a cryptographic random source.
            chars.Append(Chars[RandomNumberGenerator.GetInt32(Chars.Length)]);
        }

        return chars.ToString();
    }
}
