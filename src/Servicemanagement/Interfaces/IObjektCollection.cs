/*
 * Declares the collection of service order objects, reached by index through ElementAt and
 * RemoveAt, or by Objektnummer through Element, ContainsObjektnummer and RemoveObjektnummer.
 */
using Sagede.OfficeLine.Interop90;

namespace zenlera.Vending.Servicemanagement.Interfaces
{
    using Models;

    public interface IObjektCollection
    {
        //
        // Eigenschaften
        //
        ServiceauftragObjekt BelegObjekt { get; }
        int Count { get; }
        int CountObjekte { get; }
        ServiceauftragObjekt FirstObjekt { get; }

        //
        // Methoden
        //
        void Add(
            ServiceauftragObjekt _Objekt
        );
        ServiceauftragObjekt AddNew(
            string _Objektnummer
        );
        void Clear();
        bool Contains(
            ServiceauftragObjekt _Objekt
        );
        bool ContainsObjektnummer(
            string _Objektnummer
        );
        ServiceauftragObjekt Element(
            string _Objektnummer
        );
        ServiceauftragObjekt ElementAt(
            int _Index
        );
        void Remove(
            ServiceauftragObjekt _Objekt
        );
        void RemoveAt(
            int _Index
        );
        void RemoveObjektnummer(
            string _Objektnummer
        );
    }
}
