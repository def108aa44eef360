/*
 * Contract for a fill slip. It exposes creation, edit, document and inventory stamps, plus the
 * machine and its article lines. Herkunft is the only settable property. Init or InitOL binds a
 * client; Create builds a slip from an object number; Save stores it. Both report success as a
 * bool.
 */
using zenlera.Vending.Automatenstamm.Models;
using zenlera.Vending.Core;
using zenlera.Vending.Fuellzettel.Models;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace zenlera.Vending.Fuellzettel.Interfaces
{
    [ComVisible(false)]
    public interface IFuellzettel
    {
        DateTime? AngelegtAm { get; }

        string AngelegtVon { get; }

        Automatenstamm.Models.Automat Automat { get; }

        DateTime? BearbeitetAm { get; }

        string BearbeitetVon { get; }

        DateTime? BelegAm { get; }

        string BelegVon { get; }

        int? BelID { get; }

        List<Models.Fuellartikel> Fuellartikel { get; }

        string Herkunft { get; set; }

        int? ID { get; }

        DateTime? InventurAm { get; }

        string InventurVon { get; }

        bool Create(string _Objektnummer);
        void Init(Sagede.OfficeLine.Engine.Mandant _Mandant);

        void InitOL(Sagede.OfficeLine.Interop90.Mandant _Mandant);

        bool Save();
    }
}
