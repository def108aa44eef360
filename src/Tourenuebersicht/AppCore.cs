using zenlera.Vending.Tourenuebersicht;
using zenlera.Vending.Tourenuebersicht.Views;

namespace zenlera.Vending.Tourenuebersicht
{
  public static class AppCore
  {
    public static void SetInitialized()
    {
      IsInitialized = true;
    }

    public static bool IsInitialized { get; private set; } = false;

    #region Object References

    public static bool IsKapazitaetsPruefung { get; set; } = false;

    public static vWochentourenplanung VWochentourenplanung = null;

    public static vmTourenuebersicht VMTourenuebersicht = null;

    public static DBLayer DBLayer = new DBLayer();

    #endregion
  }
}
