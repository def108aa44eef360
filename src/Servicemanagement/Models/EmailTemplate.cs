/*
 * An e-mail template read from a reader row. The reader constructor maps the columns Betreff,
 * Kopftext, AutomatText and Fusstext to the four template texts, and Typ to TemplateType, whose
 * only defined value is Serviceauftrag. Subject and Body hold the filled result, and ToString
 * returns Bezeichnung.
 */
using Sagede.OfficeLine.Data;

namespace zenlera.Vending.Servicemanagement.Models {

	/// <summary> E-Mail-Vorlage (netSMEmailVorlage); Betreff und Text werden von DBLayerSM.FillEmailTemplate gefüllt </summary>
	public class EmailTemplate {

		public enum TemplateType : short {
			Serviceauftrag = 1
		}

		public int ID { get; private set; }
		public string Bezeichnung { get; private set; }
		public string SubjectTemplate { get; private set; }
		public string KopfTemplate { get; private set; }
		public string AutomatTemplate { get; private set; }
		public string FussTemplate { get; private set; }
		public TemplateType Typ { get; private set; }

		public string Subject { get; set; }
		public string Body { get; set; }

		public EmailTemplate() {
		}

		public EmailTemplate(IGenericReader _Reader) {
			ID = _Reader.GetInt32("ID");
			Bezeichnung = _Reader.GetString("Bezeichnung");
			SubjectTemplate = _Reader.GetString("Betreff");
			KopfTemplate = _Reader.GetString("Kopftext");
			AutomatTemplate = _Reader.GetString("AutomatText");
			FussTemplate = _Reader.GetString("Fusstext");
			// A stored Typ with no matching member still casts, giving an unnamed TemplateType
			// value.
			Typ = (TemplateType)_Reader.GetInt16("Typ");
		}

		public override string ToString() {
			return Bezeichnung;
		}
	}
}
