/*
 * Wraps role checks in static helpers over the authentication service, which is resolved once when
 * the class is first used.
 */
using MiviLio.Services;
using Xamarin.Forms;

namespace MiviLio.Utilities
{
    public static class AuthenticationUtility
    {
        static IAuthenticationService authenticationService = DependencyService.Get<IAuthenticationService>();

        public static bool IsInRole(string roleName) => authenticationService.IsInRole(roleName);

        public static bool IsInAdminRole() => IsInRole("Admin");
    }
}
