/*
 * Declares two [Flags] enums in the SQLite namespace whose values can be combined with bitwise OR.
 * One holds table-creation options and the other holds database open modes. The low open-mode bits
 * use the same values as SQLite's native open flags.
 */
using System;
using SQLite;
using Android.Content.Res;

namespace SQLite
{
    [System.Flags]
    public enum CreateFlags
    {
        None = 0x000,
        ImplicitPK = 0x001,
        ImplicitIndex = 0x002,
        /// <summary>
        /// Value 3 equals ImplicitPK | ImplicitIndex.
        /// </summary>
        AllImplicit = 0x003,
        AutoIncPK = 0x004
    }

    [System.Flags]
    public enum SQLiteOpenFlags
    {
        ReadOnly = 0x00000001,
        ReadWrite = 0x00000002,
        Create = 0x00000004,
        NoMutex = 0x00008000,
        FullMutex =  0x00010000,
        SharedCache = 0x00020000,
        PrivateCache = 0x00040000,
        ProtectionComplete = 0x00100000,
        ProtectionCompleteUnlessOpen = 0x00200000,
        ProtectionCompleteUntilFirstUserAuthentication = 0x00300000,
        ProtectionNone = 0x00400000
    }
}
