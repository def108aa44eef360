/*
 * Holds one employee list entry, a group and a description, read from the current reader row.
 */
using Sagede.OfficeLine.Data;
using System.Text;

namespace zenlera.Tourenplanung.ClassBase
{
    public class CMitarbeiterListElement
    {
        public string Gruppe { get; set; }
        public string Bezeichnung { get; set; }

        public CMitarbeiterListElement(IGenericReader _Reader)
        {
            // nameof ties each column name to its property name.
            this.Gruppe = _Reader.GetString(nameof(this.Gruppe));
            this.Bezeichnung = _Reader.GetString(nameof(this.Bezeichnung));
        }
    }
}
