/*
 * Contract for signing in with an application password, with the outcome reported through success
 * or failure callbacks. It then exposes the token, the user and role checks. SignOut is the only
 * asynchronous member.
 */
using PeldaRen.Entities.Shared.Endpoint;
using System;
using System.Threading.Tasks;

namespace MiviLio.Services
{
    public interface IAuthenticationService
    {
        void OnPageLoading(Uri uri);

        string GetToken();

        bool IsAuthenticated { get; }

        void Login(string applicationPassword, Action<User> signInSuccess, Action<string, Exception> signInFailure);

        Task SignOut();

        User GetUser();

        bool IsInRole(string roleName);
    }
}
