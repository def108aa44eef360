/*
 * Keeps a shared static DBLayer and token for the process.
 */
using zenlera.Vending.Vendon.API;

namespace zenlera.Vending.Vendon
{
    public class AppCore
    {
        public static DBLayer DBLayer = new DBLayer();
        public static string VendonToken = null;
    }
}
