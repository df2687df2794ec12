/*
 * Social account contract: login with a callback, logout, account info, and the current user.
 */
using UnityEngine;
using System;

namespace EvbeRo.State
{
    public interface ISocialController
    {
        bool IsLogged { get; }

        void TryLogin(Action act);
        void TryLogout();

        bool TryShowAccountInfo();
        void TryUpdateCurrentUser();

        Social.UserInfo CurrentUser { get; }
    }
}
