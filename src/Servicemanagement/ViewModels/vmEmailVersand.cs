/*
 * Prepares and sends one e-mail for a service order. Load must run first: it fetches the service
 * order templates, sets the recipient from the order's contact e-mail and selects the first
 * template. The SelectedVorlage setter fills that template for the order and copies its subject
 * and body into the editable fields. SendEmail checks the address, reads the delivery settings and
 * either sends the mail or drops it into a folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Windows;
using zenlera.Vending.Core;
using zenlera.Vending.Servicemanagement.Models;

namespace zenlera.Vending.Servicemanagement.ViewModels
{
    /// <summary>
    /// Versand einer E-Mail zu einem Serviceauftrag aus einer E-Mail-Vorlage. Die SMTP-Angaben stehen in den Grundlagen
    /// des AddIns "zenlera.Vending.Service" (SmtpServer, SmtpPort, SmtpBenutzer, SmtpPasswort verschlüsselt, Absender);
    /// ist SmtpPickupVerzeichnis gesetzt, wird die E-Mail als Datei in dieses Verzeichnis gelegt statt gesendet.
    /// </summary>
    public class vmEmailVersand : vmBase
    {
        /// <summary>
        /// Set by Load and read by the SelectedVorlage setter, so it must be set before any
        /// template is chosen.
        /// </summary>
        private int belID;

        public List<EmailTemplate> Vorlagen { get; private set; }

        private EmailTemplate selectedVorlage;
        public EmailTemplate SelectedVorlage
        {
            get { return selectedVorlage; }
            set
            {
                // No refill happens when the same template is set again or when the selection is
                // cleared.
                if (!SetProperty(ref selectedVorlage, value) || value == null) return;
                // Switching templates overwrites any subject and body the user has already edited.
                AppCore.DBLayerSM.FillEmailTemplate(belID, value);
                Betreff = value.Subject;
                Text = value.Body;
            }
        }

        private string empfaenger;
        public string Empfaenger { get { return empfaenger; } set { SetProperty(ref empfaenger, value); } }

        private string betreff;
        public string Betreff { get { return betreff; } set { SetProperty(ref betreff, value); } }

        private string text;
        public string Text { get { return text; } set { SetProperty(ref text, value); } }

        public vmEmailVersand()
        {
        }

        public bool Load(int _BelID)
        {
            belID = _BelID;
            // Vorlagen has a plain private setter, so the change is announced here by hand.
            Vorlagen = AppCore.DBLayerSM.GetEmailVorlagen(EmailTemplate.TemplateType.Serviceauftrag);
            NotifyPropertyChanged(nameof(Vorlagen));
            // With no template, the user gets a notice and false is returned; the recipient and
            // text fields stay unset.
            if (Vorlagen.Count == 0)
            {
                zeigeHinweis("Es ist keine E-Mail-Vorlage für Serviceaufträge vorhanden.");
                return false;
            }

            Serviceauftrag _Serviceauftrag = new Serviceauftrag();
            AppCore.DBLayerSM.LoadServiceauftrag(_Serviceauftrag, _BelID);
            Empfaenger = _Serviceauftrag.AnsprechpartnerEmail;
            // Assigned last, after belID and the recipient, because the setter fills the template
            // for belID.
            SelectedVorlage = Vorlagen.First();
            return true;
        }

        public bool SendEmail()
        {
            // An invalid recipient stops the send before any setting is read.
            if (!Empfaenger.IsValidEmailAddress())
            {
                zeigeHinweis("Bitte geben Sie eine gültige E-Mail-Adresse ein.");
                return false;
            }

            try
            {
                // Settings are read on every send, so changes take effect without reopening the
                // dialog.
                Servicemanagement.Grundlagen _Grundlagen = new Servicemanagement.Grundlagen(AppCore.Mandant);
                // If the Absender setting is missing, grundlage yields null and the MailMessage
                // constructor throws; the catch below handles it.
                using (MailMessage _Mail = new MailMessage(grundlage(_Grundlagen, "Absender"), Empfaenger, Betreff, Text))
                using (SmtpClient _Smtp = new SmtpClient())
                {
                    string _Pickup = grundlage(_Grundlagen, "SmtpPickupVerzeichnis");
                    // A non-blank pickup folder takes precedence, and then host, port and
                    // credentials are not set at all.
                    if (!string.IsNullOrWhiteSpace(_Pickup))
                    {
                        _Smtp.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                        _Smtp.PickupDirectoryLocation = _Pickup;
                    }
                    else
                    {
                        _Smtp.Host = grundlage(_Grundlagen, "SmtpServer");
                        // When ToInt yields null for the port setting, port 25 is used.
                        _Smtp.Port = grundlage(_Grundlagen, "SmtpPort").ToInt() ?? 25;
                        string _Benutzer = grundlage(_Grundlagen, "SmtpBenutzer");
                        // Credentials are set only when a user name is configured; the password
                        // comes from the SmtpPasswort entry through Grundlage's Decyrpt.
                        if (!string.IsNullOrWhiteSpace(_Benutzer)) _Smtp.Credentials = new NetworkCredential(_Benutzer, new Grundlage(_Grundlagen["SmtpPasswort"], "SmtpPasswort").Decyrpt);
                    }
                    _Smtp.Send(_Mail);
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any failure, from building the message to delivery, is shown to the user and
                // reported as false instead of being thrown.
                ExMessageBox.Show(ex);
                return false;
            }
        }

        private static string grundlage(Servicemanagement.Grundlagen _Grundlagen, string _Key)
        {
            // Returns null when the key is absent or its value is null, and otherwise the value's
            // text.
            return _Grundlagen.TryGetValue(_Key, out object _Wert) ? _Wert?.ToString() : null;
        }

        private static void zeigeHinweis(string _Text)
        {
            MessageBox.Show(_Text, "E-Mail-Versand", MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}
