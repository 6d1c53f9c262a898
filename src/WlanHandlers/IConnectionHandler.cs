/*
 * Declares one operation that maps ConnectionSettings to a ConnectionResult.
 */
namespace WlanHandlers
{
    internal interface IConnectionHandler
    {
        ConnectionResult Handle(ConnectionSettings settings);
    }
}
