/*
 * Event data holding only whether a user authentication succeeded.
 */
using System;

public class UserAuthenticatedEventArgs : EventArgs
{
    public bool Success;
}
