/*
 * Stand-in for a geocoding service, which can't be had here (the repository names no library for it). Its one caller,
 * ucWochentag.mniGeocode_Executed, discards the result, and no screen names that handler. It knows no coordinates:
 * every address answers null.
 */
namespace zenlera.Vending.Tourenuebersicht
{
    public class Geocoder
    {
        public double[] GetCoordinates(string _Adresse)
        {
            return null;
        }
    }
}
