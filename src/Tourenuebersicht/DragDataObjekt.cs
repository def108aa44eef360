/*
 * Holds the vmObjekt items being dragged as a drag-and-drop payload, copied into its own list.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace zenlera.Vending.Tourenuebersicht
{
    public class DragDataObjekt
    {
        public List<vmObjekt> Objekte { get; private set; }
        /// <summary>
        /// Leaves Objekte null, unlike the other constructor.
        /// </summary>
        public DragDataObjekt()
        {

        }

        public DragDataObjekt(IEnumerable<vmObjekt> _Objekte)
        {
            Objekte = new List<vmObjekt>();

            // Null input leaves an empty list.
            if (_Objekte == null)
                return;

            foreach (var O in _Objekte)
                Objekte.Add(O);
        }
    }
}
