/*
 * Stand-in for the Plugin.Permissions package, which no package registry here serves. The app uses
 * only its Permission enum, to name the permissions it asks for (location and storage); asking the
 * platform is the part of Pritarix.XF's Permissions.
 */
namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Location,
        Storage
    }
}
