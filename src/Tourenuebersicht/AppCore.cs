/*
 * Static shared state for the whole process. It holds a one-way initialization flag, a
 * capacity-check switch, the main planning window, the overview view model, and one DBLayer
 * instance that is created when the class is first used.
 */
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

    // held as object, so that AppCore (and with it AppCore.DBLayer) also loads where WPF is missing
    private static object vWochentourenplanungFenster = null;
    /// <summary>
    /// The getter casts the stored object, so a stored value of any other type throws
    /// InvalidCastException when read; null passes through.
    /// </summary>
    public static vWochentourenplanung VWochentourenplanung { get { return (vWochentourenplanung)vWochentourenplanungFenster; } set { vWochentourenplanungFenster = value; } }

    public static vmTourenuebersicht VMTourenuebersicht = null;

    public static DBLayer DBLayer = new DBLayer();

    #endregion
  }
}
