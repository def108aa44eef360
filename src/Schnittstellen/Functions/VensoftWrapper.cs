/*
 * Pushes machine master data from the local database to a remote telemetry system through
 * VensoftClient, one machine at a time on a BackgroundWorker. For each machine it resolves a key
 * account from the customer account and a site from the address, reusing a remote Id already
 * stored in the local row or creating the remote object and writing its new Id back. It then
 * updates or creates the machine and sends its selection-to-article product list. Per-machine
 * failures are written to a protocol that is cleared at the start of each run, and the run ends
 * with a summary string in the worker result.
 */
using zenlera.Vending.Automatenstamm.Models;
using zenlera.Vending.Core;
using zenlera.Vending.Vensoft.API;
using Sagede.OfficeLine.Data;
using Sagede.OfficeLine.Engine;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace zenlera.Vending.Schnittstellen.Functions
{
    public class VensoftWrapper
    {
        /// <summary>
        /// Exposed so the caller can request cancellation with CancelAsync; the loop in
        /// TmpWorker_DoWork checks CancellationPending only after a machine has been fully
        /// processed.
        /// </summary>
        public BackgroundWorker Worker { get; } = new BackgroundWorker()
        {
            WorkerSupportsCancellation = true
        };

        /// <summary>
        /// Protocol type used both to clear the protocol at the start of a run and to write one
        /// entry per failed machine, so the protocol only holds failures from the most recent run.
        /// </summary>
        private const int protokollTyp = 70100;

        /// <summary>
        /// Raised with a whole percentage after each machine. Because it is raised from DoWork,
        /// handlers run on the worker thread rather than the thread that started the run.
        /// </summary>
        public event Action<int> ReportProgress;

        public void CreateUpdateMachines(List<Automat> _Automaten, RunWorkerCompletedEventHandler _WorkerCompleted)
        {
            // A null list and an empty list both count as zero, so the user gets a message and no
            // worker is started.
            if ((_Automaten?.Count ?? 0) == 0)
                throw new MessageException("Keine Automaten gefunden", "Vensoft", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);

            // Handlers are attached to the shared Worker right before starting it; the list is
            // handed over as e.Argument rather than stored in a field.
            Worker.DoWork += TmpWorker_DoWork;
            Worker.RunWorkerCompleted += _WorkerCompleted;

            // BackgroundWorker throws if it is already busy, so a second call must wait until the
            // first run has completed.
            Worker.RunWorkerAsync(_Automaten);
        }

        /// <summary>
        /// Runs on the worker thread. It builds one client for the whole batch, processes each
        /// machine in turn, and turns each exception into a protocol entry so one bad machine does
        /// not stop the rest.
        /// </summary>
        private void TmpWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            Grundlagen grundlagen = new Grundlagen("zenlera.Vending.Schnittstelle.Vensoft");
            string Username = grundlagen.GetString("Username");
            string Password = grundlagen.GetString("Password");
            long MandantId = grundlagen.GetLong("MandantId", 0L);
            // Credentials, tenant Id and debug flag come from the interface settings; a missing
            // IsDebug setting falls back to false.
            VensoftClient Client = new VensoftClient(Username, Password, MandantId, grundlagen.GetBool("IsDebug") ?? false);
            // Login is checked once before any machine is processed, so a login failure ends the
            // whole run instead of being logged per machine.
            Client.validateLogin();
            Client.AutoReconnect = false;

            List<Automat> Automaten = (List<Automat>)e.Argument;
            // One-based running count used only for the progress value; valid counts machines that
            // finished without an exception.
            int tmp = 1;
            int valid = 0;

            // protokoll leeren
            AppCore.DBLayerG.ClearProtocol(protokollTyp);

            foreach (Automat _item in Automaten)
            {
                try
                {
                    // The shared client is passed in, so CreateUpdateMachine skips building its
                    // own client from the settings.
                    CreateUpdateMachine(_item, Client);
                    valid++;
                }
                catch (Exception ex)
                {
                    // protokoll schreiben
                    CommandParameterList reportParams = new CommandParameterList();
                    // The protocol entry stores the object number, the machine identifier, the
                    // short message and the full exception text including its stack trace.
                    reportParams.Add("Text1", typeof(string), _item.Objektnummer);
                    reportParams.Add("Text2", typeof(string), _item.Kennung);
                    reportParams.Add("Text8", typeof(string), ex.Message);
                    reportParams.Add("FehlerText", typeof(string), ex.ToString());
                    AppCore.DBLayerG.WriteProtocol(protokollTyp, reportParams);
                }

                // Integer division truncates, for example with three machines the values reported
                // are 33, 66 and 100.
                if (ReportProgress != null) ReportProgress(100 * tmp / Automaten.Count);
                tmp++;

                // Checked after the progress report, so the machine just finished is already
                // counted before the run stops with the cancellation text.
                if (worker.CancellationPending)
                {
                    e.Result = "Der Vorgang wurde vom Benutzer abgebrochen.";
                    return;
                }
            }
            // For example, with three machines and one failure the result reads "Es wurden 2 von 3
            // Automat(en) erfolgreich aktualisiert.".
            e.Result = string.Format("Es wurden {0} von {1} Automat(en) erfolgreich aktualisiert.", valid, Automaten.Count);
        }

        /// <summary>
        /// Anlegen und updaten von Automaten
        /// </summary>
        /// <param name="_Automat">Automaten welcher an Vensoft übergeben/verarbeitet werden soll</param>
        /// <param name="_Client">Vensoft Client</param>
        /// <returns>Vensoft Automaten Id bei Aktualisierung</returns>
        /// <exception cref="VensoftException">Automaten-Artikel ist im Vensoft nicht bekannt</exception>
        public string CreateUpdateMachine(Automat _Automat, VensoftClient _Client = null)
        {
            // Set only on the update path; after an insert the method returns null even though the
            // machine was created.
            string result = null;

            VensoftClient Client = _Client;
            // When called without a client, one is built from the settings without the
            // validateLogin call and AutoReconnect setting that TmpWorker_DoWork applies.
            if (Client == null)
            {
                Grundlagen grundlagen = new Grundlagen("zenlera.Vending.Schnittstelle.Vensoft");
                string Username = grundlagen.GetString("Username");
                string Password = grundlagen.GetString("Password");
                long MandantId = grundlagen.GetLong("MandantId", 0L);
                Client = new VensoftClient(Username, Password, MandantId, grundlagen.GetBool("IsDebug") ?? false);
            }

            // KeyAccount anlegen / ID holen
            long? KeyAccountId = getKeyAccountTelemetrieKennung(Client, _Automat.Kunde);

            // Site anlegen / id holen
            long? SiteId = getSiteTelemetrieKennung(Client, KeyAccountId, _Automat.Adresse);

            // Automat anlegen / updaten / ID holen
            VensoftProxy.TransferObject machine = getMachine(Client, SiteId, _Automat);
            // A positive Id means the local TelemetrieKennung already held a remote Id, which
            // getMachine copied into the transfer object.
            if (machine.Id > 0)
            {
                // update
                result = Client.UpdateTransferObject(machine,
                    "Id",
                    "SerialNumber",
                    "DeviceNumber",
                    "BuildingRoom",
                    "Description",
                    "MachineTypeId",
                    "ParentId")?.Id.ToString();
            }
            else
            {
                // insert
                machine.Id = Client.CreateTransferObject(machine)?.Id ?? 0;

                // A missing response and a returned Id of 0 both end up here, which also skips
                // writing an Id back and sending the products.
                if (machine.Id == 0)
                    throw new VensoftException($"Der Automat \"{_Automat.Kennung}\" ({_Automat.Bezeichnung}) konnte in Vensoft nicht angelegt werden.");

                // Stores the new remote Id in the local machine row so the next run takes the
                // update path instead of creating a duplicate.
                IGenericCommand cmdMachineUpdateId = AppCore.Mandant.MainDevice.GenericConnection.CreateSqlStringCommand();
                cmdMachineUpdateId.CommandText = "UPDATE netSMObjekte SET TelemetrieKennung=@TelemetrieKennung WHERE Objektnummer=@Objektnummer AND Mandant=@Mandant";
                cmdMachineUpdateId.AppendInParameter("TelemetrieKennung", typeof(string), machine.Id.ToString());
                cmdMachineUpdateId.AppendInParameter("Objektnummer", typeof(string), _Automat.Objektnummer);
                cmdMachineUpdateId.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
                cmdMachineUpdateId.ExecuteNonQuery();
            }

            // füllartikel
            CallSetProducts setProducts = new CallSetProducts();
            // Products are keyed by selection name across all fill articles of the machine, so
            // each selection may belong to one article only.
            foreach (Fuellartikel _artikelItem in _Automat.FuellartikelList)
            {
                foreach (Anwahl _anwahlItem in _artikelItem.Anwahl)
                {
                    // A duplicate selection aborts before SetProducts is called. The machine has
                    // already been created or updated remotely at this point, but its product list
                    // is not sent.
                    if (setProducts.Products.ContainsKey(_anwahlItem.AnwahlBezeichnung))
                    {
                        CallSetProductsProduct articleExisting = setProducts.Products[_anwahlItem.AnwahlBezeichnung];

                        throw new Exception(
                            $"Anwahl \"{_anwahlItem.AnwahlBezeichnung}\" ist bereits in dem Füllartikel \"{articleExisting.ArticleNum}\" ({articleExisting.ArticleName}) vorhanden."
                        );

                    }

                    // Amounts and deposit are sent as "0" and the price comes from Preis1, with 0
                    // when it has no value; the selection name is used both as Choice and as Mdb.
                    setProducts.Products.Add(
                        _anwahlItem.AnwahlBezeichnung,
                        new CallSetProductsProduct()
                        {
                            ActualAmount = "0",
                            ArticleName = _artikelItem.Matchcode,
                            ArticleNum = _artikelItem.Artikelnummer,
                            Choice = _anwahlItem.AnwahlBezeichnung,
                            MaxAmount = "0",
                            Mdb = _anwahlItem.AnwahlBezeichnung,
                            Pledge = "0",
                            Price = _artikelItem.Preis1.GetValueOrDefault(0).ToString(),
                            WarnAmount = "0",
                        }
               );
                }
            }
            // Uses machine.Id, which on the update path is the stored Id and on the insert path is
            // the Id just returned.
            Client.SetProducts(machine.Id, setProducts);

            // zurückgeben
            return result;
        }

        #region Private Methoden
        /// <summary>
        /// erstellt ein Automaten-Transferobjekt mit den Stammdaten
        /// </summary>
        /// <exception cref="VensoftException">Automaten-Artikel ist im Vensoft nicht bekannt</exception>
        private VensoftProxy.TransferObject getMachine(VensoftClient _Client, long? _SiteId, Automat _Automat)
        {
            // The machine type is looked up by the machine's article number; without a type the
            // machine cannot be created, so the method throws before building any attributes.
            long? machineTypeId = _Client.GetMachineTypeByNum(_Automat.Artikelnummer);
            // Yields 0 when the stored Id converts to no value, which later makes the transfer
            // object count as new.
            long vendonId = _Automat.TelemetrieKennung.ToLong().GetValueOrDefault(0);

            if (machineTypeId.GetValueOrDefault(0) == 0)
                throw new VensoftException($"Der Artikel \"{_Automat.Artikelnummer}\" des Automaten \"{_Automat.Kennung}\" ({_Automat.Bezeichnung}) ist in Vensoft nicht vorhanden, daher kann dieser Automat nicht in Vensoft angelegt werden.");

            // Besides the machine's own fields (identifier, serial number, description, location),
            // all other attributes are fixed values or nulls. Both timestamps use the current UTC
            // time in the form year-month-day, 'T', hours:minutes:seconds.milliseconds, 'Z'.
            List<VensoftProxy.Attrib> attributes = new List<VensoftProxy.Attrib>()
            {
                new VensoftProxy.Attrib() { Key = "SerialNumber", Value = _Automat.Kennung },
                new VensoftProxy.Attrib() { Key = "DeviceNumber", Value = _Automat.Seriennummer },
                new VensoftProxy.Attrib() { Key = "Description", Value = _Automat.Bezeichnung ?? "" },
                new VensoftProxy.Attrib() { Key = "DescriptionUser", Value = null },
                new VensoftProxy.Attrib() { Key = "DescriptionCreateDate", Value = DateTime.Now.ToUniversalTime().ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'") },
                new VensoftProxy.Attrib() { Key = "DescriptionExpiresDate", Value = null },
                new VensoftProxy.Attrib() { Key = "VencubeId", Value = null },
                new VensoftProxy.Attrib() { Key = "LastProductUpdate", Value = DateTime.Now.ToUniversalTime().ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'") },
                new VensoftProxy.Attrib() { Key = "BuildingFloor", Value = "" },
                new VensoftProxy.Attrib() { Key = "BuildingRoom", Value = _Automat.Standort },
                new VensoftProxy.Attrib() { Key = "CurrencyId", Value = "125073342834149021" },
                new VensoftProxy.Attrib() { Key = "Plant", Value = null },
                new VensoftProxy.Attrib() { Key = "LogisticPlant", Value = "299" },
                new VensoftProxy.Attrib() { Key = "TstampFillingCritical", Value = null },
                new VensoftProxy.Attrib() { Key = "TstampNextFilling", Value = null },
                new VensoftProxy.Attrib() { Key = "TstampLastFilling", Value = null },
                new VensoftProxy.Attrib() { Key = "TstampNextHaccp", Value = null },
                new VensoftProxy.Attrib() { Key = "TstampLastHaccp", Value = null },
                new VensoftProxy.Attrib() { Key = "NoVendTimeInterval", Value = 720 },
                new VensoftProxy.Attrib() { Key = "NoVendTimeActive", Value = "False" },
                new VensoftProxy.Attrib() { Key = "FixedPlanTime", Value = 0 },
                new VensoftProxy.Attrib() { Key = "ApiSalesTransmission", Value = "False" },
                new VensoftProxy.Attrib() { Key = "FillByPlan", Value = "False" },
                new VensoftProxy.Attrib() { Key = "ApiProcessingBarred", Value = "False" },
                new VensoftProxy.Attrib() { Key = "LastVencubeEva", Value = "5bcedd4a905437bb7a8befec" },
                new VensoftProxy.Attrib() { Key = "LastMachineEva", Value = null },
                new VensoftProxy.Attrib() { Key = "SettingsTransmission", Value = "True" },
                new VensoftProxy.Attrib() { Key = "FibuOptionsId", Value = "427119867913569870" },
                new VensoftProxy.Attrib() { Key = "Active", Value = "True" },
                new VensoftProxy.Attrib() { Key = "Deleted", Value = false },
                new VensoftProxy.Attrib() { Key = "TerminalNumber", Value = null }
            };

            // The Id attribute is only sent for machines that already have a remote Id.
            if (vendonId > 0)
                attributes.Add(new VensoftProxy.Attrib() { Key = "Id", Value = vendonId.ToString() });
            if (machineTypeId != null)
                attributes.Add(new VensoftProxy.Attrib() { Key = "MachineTypeId", Value = machineTypeId.Value.ToString() });
            else
                attributes.Add(new VensoftProxy.Attrib() { Key = "MachineTypeId", Value = 125101559242557107 });
            // Without a site, the machine is attached directly under the client's tenant Id.
            if (_SiteId != null)
                attributes.Add(new VensoftProxy.Attrib() { Key = "ParentId", Value = _SiteId.Value.ToString() });
            else
                attributes.Add(new VensoftProxy.Attrib() { Key = "ParentId", Value = _Client.MandantId.ToString() });

            // Id is 0 for machines without a stored remote Id, which is what CreateUpdateMachine
            // tests to choose between insert and update.
            return new VensoftProxy.TransferObject()
            {
                Id = vendonId,
                TypeId = 122981964696257813,
                Attributes = attributes.ToArray()
            };
        }

        /// <summary>
        /// holt die Key-Account-Id aus dem Kontokorrent oder legt den Key-Account in Vensoft an
        /// </summary>
        private long? getKeyAccountTelemetrieKennung(VensoftClient _Client, string _Kto)
        {
            // Looks up the customer account, preferring a remote Id already stored in
            // USER_TelemetrieKennung over creating a new key account.
            IGenericCommand cmdKeyAccount = AppCore.Mandant.MainDevice.GenericConnection.CreateSqlStringCommand();
            cmdKeyAccount.CommandText = "SELECT TOP(1) Kto, Matchcode, USER_TelemetrieKennung FROM KHKKontokorrent WHERE Kto=@Kto AND Mandant=@Mandant";
            cmdKeyAccount.AppendInParameter("Kto", typeof(string), _Kto);
            cmdKeyAccount.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            string Matchcode;
            string Kto;
            using (IGenericReader reader = cmdKeyAccount.ExecuteReader(GenericReaderBehaviour.SingleRow))
            {
                // An unknown account returns null, so the site is created without a KeyAccountId
                // attribute.
                if (!reader.Read())
                {
                    // abbruch falls kein KeyAccount gefunden wurde
                    return null;
                }
                // A non-blank stored value is returned directly and no remote call is made, so
                // each account is created remotely at most once as long as the write-back below
                // succeeds.
                if (!string.IsNullOrWhiteSpace(reader.GetString("USER_TelemetrieKennung")))
                    return reader.GetString("USER_TelemetrieKennung").ToLong();
                Matchcode = reader.GetString("Matchcode");
                Kto = reader.GetString("Kto");
            }

            // The key account is created under the client's tenant, named after the account's
            // Matchcode and numbered with its account number.
            long? KeyAccountId = _Client.CreateTransferObject(getKeyAccount(_Client.MandantId, Matchcode, Kto))?.Id;
            // If creation returns nothing, nothing is written back and null is returned, so the
            // next run tries to create the key account again.
            if (KeyAccountId != null)
            {
                // update matching key-account-id
                cmdKeyAccount = AppCore.Mandant.MainDevice.GenericConnection.CreateSqlStringCommand();
                cmdKeyAccount.CommandText = "UPDATE KHKKontokorrent SET USER_TelemetrieKennung=@USER_TelemetrieKennung WHERE Kto=@Kto AND Mandant=@Mandant";
                cmdKeyAccount.AppendInParameter("USER_TelemetrieKennung", typeof(string), KeyAccountId.ToString());
                cmdKeyAccount.AppendInParameter("Kto", typeof(string), _Kto);
                cmdKeyAccount.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
                cmdKeyAccount.ExecuteNonQuery();
            }
            return KeyAccountId;
        }

        /// <summary>
        /// erstellt ein KeyAccount Transferobjekt mit den Stammdaten
        /// </summary>
        private VensoftProxy.TransferObject getKeyAccount(long _MandantId, string _Name, string _Kto)
        {
            // KeyAccount anlegen
            VensoftProxy.TransferObject keyAccount = new VensoftProxy.TransferObject();
            // Id 0 marks the object as new for CreateTransferObject.
            keyAccount.Id = 0;
            keyAccount.TypeId = 687336633351013740;
            keyAccount.Attributes = new VensoftProxy.Attrib[]
            {
                new VensoftProxy.Attrib (){ Key = "ParentId", Value = _MandantId.ToString()},
                new VensoftProxy.Attrib (){ Key = "Name", Value = _Name},
                new VensoftProxy.Attrib (){ Key = "Num", Value = _Kto},
            };

            return keyAccount;
        }

        /// <summary>
        /// holt die Standort-Id aus der Adresse oder legt den Standort in Vensoft an
        /// </summary>
        private long? getSiteTelemetrieKennung(VensoftClient _Client, long? _KeyAccountId, int _Adresse)
        {
            // Works like getKeyAccountTelemetrieKennung, but for the delivery address: it reuses a
            // stored site Id or creates the site and stores its Id in the address row.
            IGenericCommand cmdAdresse = AppCore.Mandant.MainDevice.GenericConnection.CreateSqlStringCommand();
            cmdAdresse.CommandText = "SELECT TOP(1) Name1, LieferStrasse, LieferPLZ, LieferOrt, Matchcode, LieferZusatz, USER_TelemetrieKennung FROM KHKAdressen WHERE Adresse=@Adresse AND Mandant=@Mandant";
            cmdAdresse.AppendInParameter("Adresse", typeof(int), _Adresse);
            cmdAdresse.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
            string Name1, Strasse, PLZ, Stadt, Matchcode, Gebaeude;
            using (IGenericReader reader = cmdAdresse.ExecuteReader(GenericReaderBehaviour.SingleRow))
            {
                // An unknown address returns null, which makes getMachine attach the machine to
                // the tenant instead of a site.
                if (!reader.Read())
                {
                    // abbruch falls keine Adresse gefunden wurde
                    return null;
                }
                if (!string.IsNullOrWhiteSpace(reader.GetString("USER_TelemetrieKennung")))
                    return reader.GetString("USER_TelemetrieKennung").ToLong();
                // The delivery fields are used for the site address, Matchcode becomes its
                // description and LieferZusatz its building.
                Name1 = reader.GetString("Name1");
                Strasse = reader.GetString("LieferStrasse");
                PLZ = reader.GetString("LieferPLZ");
                Stadt = reader.GetString("LieferOrt");
                Matchcode = reader.GetString("Matchcode");
                Gebaeude = reader.GetString("LieferZusatz");
            }

            // The key account Id is passed so the new site can be linked to it; if the site
            // already had a stored Id, no link is sent.
            long? SiteId = _Client.CreateTransferObject(getSite(_Client.MandantId, _KeyAccountId, Name1, Strasse, PLZ, Stadt, Matchcode, Gebaeude))?.Id;

            // The Id is only written back when creation returned a result, so a failed creation is
            // retried on the next run.
            if (SiteId != null)
            {
                // update matching site-id
                cmdAdresse = AppCore.Mandant.MainDevice.GenericConnection.CreateSqlStringCommand();
                cmdAdresse.CommandText = "UPDATE KHKAdressen SET USER_TelemetrieKennung=@USER_TelemetrieKennung WHERE Adresse=@Adresse AND Mandant=@Mandant";
                cmdAdresse.AppendInParameter("USER_TelemetrieKennung", typeof(string), SiteId.ToString());
                cmdAdresse.AppendInParameter("Adresse", typeof(int), _Adresse);
                cmdAdresse.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);
                cmdAdresse.ExecuteNonQuery();
            }

            return SiteId;
        }

        /// <summary>
        /// erstellt einen Standort für Key-Account mit hinterlegten Stammdaten
        /// </summary>
        private VensoftProxy.TransferObject getSite(long _MandantId, long? _KeyAccountId, string _Name,
            string _Strasse, string _PLZ, string _Stadt, string _Beschreibung, string _Gebaeude)
        {
            // Apart from the address fields, all values are fixed. Opening times are set to 08:00
            // to 17:00 from Monday to Friday and to 00:00 to 00:00 on Saturday and Sunday.
            List<VensoftProxy.Attrib> attributes = new List<VensoftProxy.Attrib>()
            {
                new VensoftProxy.Attrib (){ Key = "ParentId", Value = _MandantId.ToString()},
                new VensoftProxy.Attrib (){ Key = "Name", Value = _Name},
                new VensoftProxy.Attrib (){ Key = "Address", Value = _Strasse},
                new VensoftProxy.Attrib (){ Key = "Zip", Value = _PLZ},
                new VensoftProxy.Attrib (){ Key = "City", Value = _Stadt},
                new VensoftProxy.Attrib (){ Key = "CountryId", Value = "125073512149812894"},
                new VensoftProxy.Attrib (){ Key = "Description", Value = _Beschreibung},
                new VensoftProxy.Attrib (){ Key = "Building", Value = _Gebaeude},
                new VensoftProxy.Attrib (){ Key = "StrategyId", Value = "198869894261900977"},
                new VensoftProxy.Attrib (){ Key = "SozioId", Value = "198880047774303934"},
                new VensoftProxy.Attrib (){ Key = "PreparationTime", Value = 5},
                new VensoftProxy.Attrib (){ Key = "InterMachineTime", Value = 3},
                new VensoftProxy.Attrib (){ Key = "MonFrom", Value = "08:00:00"},
                new VensoftProxy.Attrib (){ Key = "MonTo", Value = "17:00:00"},
                new VensoftProxy.Attrib (){ Key = "TueFrom", Value = "08:00:00"},
                new VensoftProxy.Attrib (){ Key = "TueTo", Value = "17:00:00"},
                new VensoftProxy.Attrib (){ Key = "WedFrom", Value = "08:00:00"},
                new VensoftProxy.Attrib (){ Key = "WedTo", Value = "17:00:00"},
                new VensoftProxy.Attrib (){ Key = "ThuFrom", Value = "08:00:00"},
                new VensoftProxy.Attrib (){ Key = "ThuTo", Value = "17:00:00"},
                new VensoftProxy.Attrib (){ Key = "FriFrom", Value = "08:00:00"},
                new VensoftProxy.Attrib (){ Key = "FriTo", Value = "17:00:00"},
                new VensoftProxy.Attrib (){ Key = "SatFrom", Value = "00:00:00"},
                new VensoftProxy.Attrib (){ Key = "SatTo", Value = "00:00:00"},
                new VensoftProxy.Attrib (){ Key = "SunFrom", Value = "00:00:00"},
                new VensoftProxy.Attrib (){ Key = "SunTo", Value = "00:00:00"}
            };
            // The link to the key account is only added when one was found or created.
            if (_KeyAccountId.HasValue)
                attributes.Add(new VensoftProxy.Attrib() { Key = "KeyAccountId", Value = _KeyAccountId.Value.ToString() });

            VensoftProxy.TransferObject site = new VensoftProxy.TransferObject()
            {
                Id = 0,
                TypeId = 126435495931545352,
                Attributes = attributes.ToArray()
            };

            return site;
        }
        #endregion

        /// <summary>
        /// Handles VensoftExceptions as Message
        /// </summary>
        /// <param name="_Exception">Exception</param>
        /// <param name="_Context">Context</param>
        public static bool HandleException(Exception _Exception, DcmContextEngine _Context)
        {
            // Only VensoftException is turned into an error text in the context's "Error" string
            // value, and true is returned; any other exception returns false so the caller handles
            // it itself.
            if (_Exception is VensoftException exVendon)
            {
                _Context.ParameterBag.StringValues["Error"] = exVendon.Message;
                return true;
            }
            return false;
        }
    }
}
