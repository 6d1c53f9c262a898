/*
 * Declares an empty internal class that has no members or behaviour.
 */
namespace WlanHandlers
{
    internal class ConnectionSettings
    {
    }
}
