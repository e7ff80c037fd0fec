/*
 * Declares three authentication outcomes, with Success as the default value, and a login contract.
 * That contract has boolean-returning login starters, logout, reset, and events before and after
 * login, after logout and on login errors.
 */
using System;

namespace LanlaZa.Mobile.Managers
{
    public enum AuthResponse
    {
        Success,
        Canceled,
        Failed
    }

    public interface IUserAuthorization
    {
        bool IsAuthenticated { get; }

        bool StartLogin(bool asDemoUser);

        bool StartReLogin();

        void StartLogout();

        void Reset();

        event EventHandler<bool> PreLogin;
        event EventHandler<bool> PostLogin;
        event EventHandler PostLogout;
        event EventHandler<Exception> LoginError;
    }
}
