/*
 * Base of the start classes the ERP host calls through COM. The host hands in its COM Mandant;
 * the add-ins work with the engine Mandant, which ToEngineMandant gives.
 */
namespace zenlera.Vending.Core
{
    public abstract class OLStartBase
    {
        public static Sagede.OfficeLine.Engine.Mandant ToEngineMandant(Sagede.OfficeLine.Interop90.Mandant _Mandant)
        {
            return (Sagede.OfficeLine.Engine.Mandant)_Mandant;
        }

        public static Sagede.OfficeLine.Engine.Mandant InitCoreMandant(Sagede.OfficeLine.Interop90.Mandant _Mandant)
        {
            return AppCore.Mandant = ToEngineMandant(_Mandant);
        }
    }
}
