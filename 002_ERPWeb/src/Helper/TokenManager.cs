/*
 * Issues signed JWTs for API callers. Each token carries a Name claim for the user and the issuer
 * and audience from TokenData, and is signed with HMAC-SHA256.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Net.Http;
using System.Security.Claims;
using System.Text;
using Microsoft.IdentityModel.Tokens;

namespace ERPWeb.Helper
{
    /// <summary>
    /// Shared token settings; anything that checks these tokens must use the same issuer, audience
    /// and key bytes.
    /// </summary>
    public static class TokenData
    {
        public static string issuer = "ApiAuthorization";
        public static string audience = "ApiUsersAuthorized";
        public static string secret = "YOUR_JWT_SIGNING_SECRET_PLACEHOLDER_32+";
    }
    public class TokenManager
    {
        public static string GenerateToken(string username)
        {
            // Encoding.ASCII turns any non-ASCII character into '?', which changes the key bytes.
            byte[] key = Encoding.ASCII.GetBytes(TokenData.secret);
            SymmetricSecurityKey securityKey = new SymmetricSecurityKey(key);
            SecurityTokenDescriptor descriptor = new SecurityTokenDescriptor()
            {
                Subject = new ClaimsIdentity(new Claim[]
                {
                    new Claim(ClaimTypes.Name, username)
                }),
                Issuer = TokenData.issuer,
                Audience = TokenData.audience,
                Expires = DateTime.UtcNow.AddMinutes(1440),
                SigningCredentials = new SigningCredentials(securityKey, SecurityAlgorithms.HmacSha256Signature)
            };
            JwtSecurityTokenHandler tokenHandler = new JwtSecurityTokenHandler();
            JwtSecurityToken securityToken = tokenHandler.CreateJwtSecurityToken(descriptor);
            return tokenHandler.WriteToken(securityToken);
        }
    }
}
