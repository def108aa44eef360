/*
 * Gives the company object direct access to its main device's GenericConnection. Commands are
 * created on that connection, and transactions are begun, committed and rolled back on it. The
 * commands therefore run on the connection whose transaction these methods control.
 */
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Engine;

namespace zenlera.Vending.Core
{
    public static class ExtensionMethodsMandant
    {
        // Mandant
        public static IGenericCommand CreateCommand(this Mandant _Mandant, string _CommandText = null, bool _EnhancedTimeout = false)
        {
            // MainDevice must be a GenericDevice; otherwise the cast throws InvalidCastException.
            return ((GenericDevice)_Mandant.MainDevice).GenericConnection.CreateCommand(GenericCommandType.None, _CommandText, _EnhancedTimeout);
        }

        public static void BeginTransaction(this Mandant _Mandant)
        {
            ((GenericDevice)_Mandant.MainDevice).GenericConnection.BeginTransaction();
        }

        public static void CommitTransaction(this Mandant _Mandant)
        {
            ((GenericDevice)_Mandant.MainDevice).GenericConnection.CommitTransaction();
        }

        public static void RollbackTransaction(this Mandant _Mandant)
        {
            ((GenericDevice)_Mandant.MainDevice).GenericConnection.RollbackTransaction();
        }
    }
}
