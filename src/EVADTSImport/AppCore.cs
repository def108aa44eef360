/*
 * Converts a pair of digit-string date and time fields into a nullable DateTime, and holds shared
 * settings and a table that maps event codes to descriptive text. All members are static, so the
 * settings, the delegate type and the table belong to the process as a whole and are set up once,
 * when the class is first touched. The conversion works in two stages. A date that cannot be read
 * throws away the whole value and gives null. A time that cannot be read only drops the time of
 * day and keeps the date. The table is read by exact key, and every entry repeats its category
 * heading as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace zenlera.Vending.EVADTSImport
{
    /// <summary>
    /// Static holder class. Its static field initializers run in the order written, once, before
    /// any member is first used. That includes the large dictionary below, so an exception while
    /// building it would surface as a TypeInitializationException on the first access to any
    /// member, FromEVADTSDateTime included.
    /// </summary>
    public static class AppCore
    {
        /// <summary>
        /// Reads a date of six characters (two-digit year, month, day) or eight characters
        /// (four-digit year, month, day), plus an optional time of four characters (hour, minute)
        /// or six (hour, minute, second). It returns null when the date is missing, numerically
        /// zero, of another length, or cannot be built. A missing, oddly sized or invalid time
        /// leaves the date at midnight. The result's DateTime.Kind is Unspecified, because no kind
        /// is passed to any constructor.
        /// </summary>
        public static DateTime? FromEVADTSDateTime(string _Datum, string _Uhrzeit)
        {
            // This local is not nullable, so the compiler needs it definitely assigned before the
            // second block reads it. That holds only because every path in the first block that
            // does not assign it ends in a return. Any new branch added there must either assign
            // it or return.
            DateTime _ReturnValue;

            // This first guarded block covers all date parsing. Any exception from ToInt, or from
            // the DateTime constructor when a year, month or day is out of range, ends in the
            // catch below and produces null.
            try
            {
                // The whole string is tested as one number. Null, blank, all-zero input such as
                // "000000", or any value for which ToInt yields null, gives null at once. A string
                // whose digits are not all zero passes this test even if one part is zero, for
                // example a month pair of 00. That case then fails in the constructor below
                // instead.
                if (string.IsNullOrWhiteSpace(_Datum) || (_Datum.ToInt() ?? 0) == 0)
                    return null;

                // The length test uses the raw string, so surrounding spaces or a seventh digit
                // send the input to the final else and give null. In the six-character form the
                // year is always 2000 plus the first pair, so 99 becomes 2099 and never a year in
                // the 1900s. Because of the ?? 0 fallback, a year pair that ToInt cannot read
                // becomes 2000 rather than failing. A month or day that falls back to 0 makes the
                // constructor throw, and the result is null.
                if (_Datum.Length == 6)
                    _ReturnValue = new DateTime(2000 + (_Datum.Substring(0, 2).ToInt() ?? 0), _Datum.Substring(2, 2).ToInt() ?? 0, _Datum.Substring(4, 2).ToInt() ?? 0);
                else if (_Datum.Length == 8)
                    _ReturnValue = new DateTime(_Datum.Substring(0, 4).ToInt() ?? 0, _Datum.Substring(4, 2).ToInt() ?? 0, _Datum.Substring(6, 2).ToInt() ?? 0);
                else
                    return null;
            }
            catch
            {
                // This catch has no filter, so every exception in date parsing ends here. The
                // caller receives null with no indication of which part was wrong.
                return null;
            }

            // The time is parsed in its own guarded block so that a bad time cannot throw away a
            // date that is already valid. _ReturnValue keeps the midnight date until one of the
            // assignments below fully completes.
            try
            {
                // With no usable time text, the date comes back at 00:00:00, which is the time the
                // three-argument DateTime constructor above always sets.
                if (string.IsNullOrWhiteSpace(_Uhrzeit))
                    return _ReturnValue;

                // Four characters are read as hour and minute with seconds at zero, so "0930"
                // gives 09:30:00. Six characters add seconds, so "093015" gives 09:30:15. Any
                // other length, such as 5, matches neither branch and falls through to the final
                // return with the date at midnight. A part that ToInt cannot read counts as zero
                // through ?? 0 and does not fail.
                if (_Uhrzeit.Length == 4)
                    _ReturnValue = new DateTime(_ReturnValue.Year, _ReturnValue.Month, _ReturnValue.Day, _Uhrzeit.Substring(0, 2).ToInt() ?? 0, _Uhrzeit.Substring(2, 2).ToInt() ?? 0, 0);
                else if (_Uhrzeit.Length == 6)
                    _ReturnValue = new DateTime(_ReturnValue.Year, _ReturnValue.Month, _ReturnValue.Day, _Uhrzeit.Substring(0, 2).ToInt() ?? 0, _Uhrzeit.Substring(2, 2).ToInt() ?? 0, _Uhrzeit.Substring(4, 2).ToInt() ?? 0);
            }
            catch
            {
                // This is reached when the hour, minute or second is out of range for DateTime,
                // for example "2460" with hour 24. The constructor throws before the assignment
                // happens, so the value returned is still the date at midnight.
                return _ReturnValue;
            }

            // This is reached after a successful four- or six-character time, or when the time
            // length matched neither form. In the second case the date is returned unchanged at
            // midnight.
            return _ReturnValue;
        }
        /// <summary>
        /// Public, static and writable, starting at 2. It is one value shared by the whole process,
        /// so a change made anywhere is seen by every later reader. Because it is a field and not a
        /// const, callers read the current value at run time instead of a copy fixed when they were
        /// compiled.
        /// </summary>
        public static int DecimalPosition = 2;
        /// <summary>
        /// Public, static and writable flag that starts as true. Like DecimalPosition, it is one
        /// process-wide value, and any code can switch it for all callers.
        /// </summary>
        public static bool CheckCheckSum = true;
        /// <summary>
        /// Declares only a delegate type for a void method that takes a single string. No instance
        /// is stored in this class, so whoever needs a warning callback must hold one of their own.
        /// </summary>
        public delegate void WriteWarning(string _Str);
        #region Eventinfo
        /// <summary>
        /// Maps event codes to EventInfo values. Each value is built from three strings: an
        /// upper-case category heading, a short title and a longer description. There are
        /// two-character group keys such as "EA", three-character keys such as "EAB", and
        /// four-character keys such as "EA1A" or "EK2A". Lookups use the default string comparer,
        /// so they are ordinal, case-sensitive and exact. A code carrying an underscore suffix, a
        /// form several descriptions mention, matches no key as written. The collection initializer
        /// calls Add, so a repeated key would throw during static initialization. Some entries, for
        /// example "EBL", "EDG" and "EGG", hold empty title and description strings. The field is
        /// public and writable, so any code can add, remove or replace entries, and every reader
        /// sees those changes.
        /// </summary>
        public static Dictionary<string, EventInfo> EventInfoDictionary = new Dictionary<string, EventInfo>() {
    {
        "EA",
        new EventInfo("COIN MECHANISM", "Coin Mechanism", "General non-specific Coin Mechanism fault.")
    },
    {
        "EAA",
        new EventInfo("COIN MECHANISM", "Coin Entry Chute", "A jam has occurred in the coin entry chute of the machine Reject System or")
    },
    {
        "EAB",
        new EventInfo("COIN MECHANISM", "Change Return Cup", "A problem has occurred with the payout at the mech/machine interface.")
    },
    {
        "EAC",
        new EventInfo("COIN MECHANISM", "Accepting Slugs (Foreign Coins)", "Coin mech has detected that a proportion of slugs are being inserted.")
    },
    {
        "EAD",
        new EventInfo("COIN MECHANISM", "Jammed Validator", "A jam has occurred in the coin recognition part of the coin mech.")
    },
    {
        "EAE",
        new EventInfo("COIN MECHANISM", "Jammed Separator", "A jam has occurred in the routing mechanism part of the mech.")
    },
    {
        "EAF",
        new EventInfo("COIN MECHANISM", "Jammed Dispenser", "A jam has occurred in coin payout part of the mech.")
    },
    {
        "EAG",
        new EventInfo("COIN MECHANISM", "Jammed Changegiver", "A jam has occurred in an indeterminate part of the changer")
    },
    {
        "EAH",
        new EventInfo("COIN MECHANISM", "Reject Chute", "A jam has occurred in the reject chute under the coin mech.")
    },
    {
        "EAI",
        new EventInfo("COIN MECHANISM", "Cash Box", "A jam has occurred in the entry to the cash box.")
    },
    {
        "EAJ",
        new EventInfo("COIN MECHANISM", "Price Setting or Programming Error", "An error has occurred whilst programming coin mech.")
    },
    {
        "EAK",
        new EventInfo("COIN MECHANISM", "Matrix Box Price Line Error", "An error has occurred whilst programming matrix box.")
    },
    {
        "EAL",
        new EventInfo("COIN MECHANISM", "Failed Validator", "A hard fault has occurred in the coin recognition part of the coin mech.")
    },
    {
        "EAM",
        new EventInfo("COIN MECHANISM", "Failed Separator", "A hard fault has occurred in the routing mechanism part of the mech.")
    },
    {
        "EAN",
        new EventInfo("COIN MECHANISM", "Failed Dispenser", "A hard fault has occurred in the coin recognition part of the coin mech.")
    },
    {
        "EAO",
        new EventInfo("COIN MECHANISM", "Failed Control PCB", "Coin mech control PCB has failed.")
    },
    {
        "EAP",
        new EventInfo("COIN MECHANISM", "Failed Power Supply", "Coin mech power supply has failed.")
    },
    {
        "EAQ",
        new EventInfo("COIN MECHANISM", "Credit Display", "An error has occurred with coin mech credit display.")
    },
    {
        "EAR",
        new EventInfo("COIN MECHANISM", "Comm error", "A comms error has occurred between mech and VMC (or peripheral).")
    },
    {
        "EAS",
        new EventInfo("COIN MECHANISM", "Coin rejected", "Last coin entered has been rejected.")
    },
    {
        "EAU",
        new EventInfo("COIN MECHANISM", "MDB error code", "The error codes will take the form of EAU_xxyy where the xxyy will indicate the hexidecimal equivalent of the Malfunction Error Code reported by the MDB Coin Mechanism. If the xx = 00 then the yy is the Poll repsonse error code. If the xx is anything else the xxyy is the Extended Diagnostic error code. Example – Malfunction Error Code 00001100b (Coin Jam) reported.  The event code will be: EAU_000C. MDB Error code follows delimiter « underscore")
    },
    {
        "EA1A",
        new EventInfo("COIN MECHANISM", "Cassette Removed", "The coin storage cassette has been removed unexpectedly.")
    },
    {
        "EAV",
        new EventInfo("COIN MECHANISM", "Modifications", "Modifications have been made to coin mech setup.")
    },
    {
        "EAW",
        new EventInfo("COIN MECHANISM", "No Fault Found", "No fault was found with coin mech.")
    },
    {
        "EAX",
        new EventInfo("COIN MECHANISM", "Client Induced", "Fault occurred caused by client.")
    },
    {
        "EAY",
        new EventInfo("COIN MECHANISM", "Service Induced", "Fault occurred caused by serive technician.")
    },
    {
        "EAZ",
        new EventInfo("COIN MECHANISM", "Other Unlisted Fault", "Fault has occurred which is not listed above.")
    },
    {
        "EB",
        new EventInfo("CUB SYSTEM", "Cup System", "General non-specific Cup Mechanism fault.")
    },
    {
        "EBA",
        new EventInfo("CUB SYSTEM", "Carousel / Turret Fault", "Fault on cup Carousel / Turret")
    },
    {
        "EBB",
        new EventInfo("CUB SYSTEM", "Stack Empty Switch", "Fault on cup stack empty switch.")
    },
    {
        "EBC",
        new EventInfo("CUB SYSTEM", "Cup Detection Switch / Sensor", "Fault on cup detection switch / sensor.")
    },
    {
        "EBD",
        new EventInfo("CUB SYSTEM", "Splitter", "Fault on cup splitting")
    },
    {
        "EBE",
        new EventInfo("CUB SYSTEM", "Cup Transfer Fault or Cup Chute", "Cups failing to arrive in dispense area ")
    },
    {
        "EBF",
        new EventInfo("CUB SYSTEM", "Cup Ring Fault", "Defect cup ring.")
    },
    {
        "EBG",
        new EventInfo("CUB SYSTEM", "Faulty Cups", "Faulty or wrong cups in dispenser")
    },
    {
        "EBH",
        new EventInfo("CUB SYSTEM", "Geneva Wheel", "Fault on Geneva Wheel")
    },
    {
        "EBI",
        new EventInfo("CUB SYSTEM", "Cup Arm", "Fault Cup arm/cup transfer")
    },
    {
        "EBJ",
        new EventInfo("CUB SYSTEM", "No Cups", "No Cups in Carousel / Turret. If multiple cup sizes / turrets used, indicate as EBJ_x where x is equal to size / turrect number (i.e. EBJ_2")
    },
    {
        "EBK",
        new EventInfo("CUB SYSTEM", "Cup Transport", "An error has been detected in the cup transport, e.g. elevator, conveyor belt, etc.")
    },
    {
        "EBL",
        new EventInfo("CUB SYSTEM", "", "")
    },
    {
        "EBM",
        new EventInfo("CUB SYSTEM", "Cup Drop Motor / Solenoid", "Faulty motor / solenoid used for dispensing cups.")
    },
    {
        "EBN",
        new EventInfo("CUB SYSTEM", "Cup Index Motor", "Fault on motor used for replenishing cup stack")
    },
    {
        "EBV",
        new EventInfo("CUB SYSTEM", "Modifications", "Modifications has been made to cup mechanism")
    },
    {
        "EBW",
        new EventInfo("CUB SYSTEM", "No Fault Found", "No fault found on cup mechanism")
    },
    {
        "EBX",
        new EventInfo("CUB SYSTEM", "Client Induced", "Client induced cup mechanism fault.")
    },
    {
        "EBY",
        new EventInfo("CUB SYSTEM", "Service Induced", "Service induced cup mechanism fault.")
    },
    {
        "EBZ",
        new EventInfo("CUB SYSTEM", "Other Unlisted Fault", "Other undefined cup mechanism fault.")
    },
    {
        "EC",
        new EventInfo("CONTROL SYSTEM", "Control System", "General non-specific Control System fault.")
    },
    {
        "ECA",
        new EventInfo("CONTROL SYSTEM", "Power Supply", "One or more of the power supplies are indicating an under or over voltage situation.")
    },
    {
        "ECB",
        new EventInfo("CONTROL SYSTEM", "Fuses / Overload Switches", "One or more of the fuses / overload switches has tripped.")
    },
    {
        "ECC",
        new EventInfo("CONTROL SYSTEM", "Transformer", "One or more of the transformers are indicating an under or over voltage situation.")
    },
    {
        "ECD",
        new EventInfo("CONTROL SYSTEM", "Control PCB", "A malfunction has been detected in the control board.")
    },
    {
        "ECE",
        new EventInfo("CONTROL SYSTEM", "Relay PCB / Interface PCB", "A malfunction has been detected in the Relay / Interface board.")
    },
    {
        "ECF",
        new EventInfo("CONTROL SYSTEM", "Loom / Harness Connection Fault", "A malfunction has been detected in a loom (cable) and/or a connection.")
    },
    {
        "ECG",
        new EventInfo("CONTROL SYSTEM", "Timer Cams", "A malfunction has been detected in one or more of the timer cams.")
    },
    {
        "ECH",
        new EventInfo("CONTROL SYSTEM", "Opto Sensor", "A malfunction has been detected in one or more of the opto sensors.")
    },
    {
        "ECI",
        new EventInfo("CONTROL SYSTEM", "Door Switch", "The door switch is stuck open or closed.")
    },
    {
        "ECJ",
        new EventInfo("CONTROL SYSTEM", "Microswitch", "A malfunction has been detected in one or more of the micro switches.")
    },
    {
        "ECK",
        new EventInfo("CONTROL SYSTEM", "Ancillary Elec. item", "A malfunction has been detected in one or more of the ancillary electrical items.")
    },
    {
        "ECL",
        new EventInfo("CONTROL SYSTEM", "Time Clocks", "A malfunction has been detected in the time clock.")
    },
    {
        "ECM",
        new EventInfo("CONTROL SYSTEM", "Program Memory Error", "An error has been detected in the program memory e.g. EPROM or FLASH.")
    },
    {
        "ECN",
        new EventInfo("CONTROL SYSTEM", "RAM Error", "An error has been detected in the RAM.")
    },
    {
        "ECO",
        new EventInfo("CONTROL SYSTEM", "Non Volatile Memory Error", "An error has been detected in the non volatile memory.")
    },
    {
        "ECP",
        new EventInfo("CONTROL SYSTEM", "Job Queue Full", "The job queue has overrun.")
    },
    {
        "ECQ",
        new EventInfo("CONTROL SYSTEM", "Output Driver Fail", "An error has been detected in an output driver.")
    },
    {
        "ECR",
        new EventInfo("CONTROL SYSTEM", "Excessive CPU Resets", "Excessive CPU resets have been detected.")
    },
    {
        "ECS",
        new EventInfo("CONTROL SYSTEM", "Display PCB", "A malfunction has been detected in the selection display PCB. If the display board is combined with another PCB function (e.g. selection buttons) this is the code that should prevail.")
    },
    {
        "ECT",
        new EventInfo("CONTROL SYSTEM", "Rela", "A malfunction has been detected in one or more of the relays.")
    },
    {
        "ECU",
        new EventInfo("CONTROL SYSTEM", "Battery", "The backup battery is low, missing, or not charging.")
    },
    {
        "EC1A",
        new EventInfo("CONTROL SYSTEM", "Electrical Safety", "The electrical safety is of concern.")
    },
    {
        "EC1B",
        new EventInfo("CONTROL SYSTEM", "Selection Panel / switch / mechanism", "A malfunction has been detected in the selection panel / switch / mechanism.")
    },
    {
        "EC1C",
        new EventInfo("CONTROL SYSTEM", "Temperature Sensor Error", "Temperature sensor is defective, disconnected or reading is out of range")
    },
    {
        "EC1D",
        new EventInfo("CONTROL SYSTEM", "No Printer Paper", "The printer in out of paper.")
    },
    {
        "EC1E",
        new EventInfo("CONTROL SYSTEM", "Vend Counter", "A malfunction has been detected in the vend counter.")
    },
    {
        "EC1F",
        new EventInfo("CONTROL SYSTEM", "Selection PCB", "A malfunction has been detected in the selection board.")
    },
    {
        "EC1G",
        new EventInfo("CONTROL SYSTEM", "Product Delivery PCB", "A malfunction has been detected in the product delivery board.")
    },
    {
        "ECV",
        new EventInfo("CONTROL SYSTEM", "Modifications", "Modifications has been made to control system")
    },
    {
        "ECW",
        new EventInfo("CONTROL SYSTEM", "No Fault Found", "No fault found on control system")
    },
    {
        "ECX",
        new EventInfo("CONTROL SYSTEM", "Client Induced", "Client induced control system fault.")
    },
    {
        "ECY",
        new EventInfo("CONTROL SYSTEM", "Service Induced", "Service induced control system fault.")
    },
    {
        "ECZ",
        new EventInfo("CONTROL SYSTEM", "Other Unlisted Fault", "Other undefined control system fault.")
    },
    {
        "ED",
        new EventInfo("HOT DRINK SYSTEM", "Hot Drinks System", "General non-specific Hot Drinks System fault.")
    },
    {
        "EDA",
        new EventInfo("HOT DRINK SYSTEM", "Canister", "One of the ingredient canisters is faulty")
    },
    {
        "EDB",
        new EventInfo("HOT DRINK SYSTEM", "Auger / Spiral Mechanism", "Fault on ingredient dispense mechanism")
    },
    {
        "EDC",
        new EventInfo("HOT DRINK SYSTEM", "Ingredient Throw", "Incorrect ingredient throw.")
    },
    {
        "EDD",
        new EventInfo("HOT DRINK SYSTEM", "Whipper Motor", "Fault on ingredients whipper (mixer) motor.")
    },
    {
        "EDE",
        new EventInfo("HOT DRINK SYSTEM", "Whipper Chamber", "Faulty ingredients (mixer) whipper chamber")
    },
    {
        "EDF",
        new EventInfo("HOT DRINK SYSTEM", "Delivery Pipes & Mixing Bowls", "Faulty delivery pipes and/or mixing bowl")
    },
    {
        "EDG",
        new EventInfo("HOT DRINK SYSTEM", "", "")
    },
    {
        "EDH",
        new EventInfo("HOT DRINK SYSTEM", "Ingredient Nozzle", "Faulty ingredient")
    },
    {
        "EDI",
        new EventInfo("HOT DRINK SYSTEM", "Ingredient Coil", "Fault on Dosing solenoid")
    },
    {
        "EDJ",
        new EventInfo("HOT DRINK SYSTEM", "Ingredients Empty", "One or more of the ingredient canisters is empty")
    },
    {
        "EDK",
        new EventInfo("HOT DRINK SYSTEM", "Water Heater Tank", "Fault on boiler (water heater tank)")
    },
    {
        "EDL",
        new EventInfo("HOT DRINK SYSTEM", "Heater Fuse", "The boiler (heater element) fuse is blown.")
    },
    {
        "EDM",
        new EventInfo("HOT DRINK SYSTEM", "Thermostat", "Faulty boiler control thermostat")
    },
    {
        "EDN",
        new EventInfo("HOT DRINK SYSTEM", "H.T. Cut Out", "Cut out operated because of an overboil situation.")
    },
    {
        "EDO",
        new EventInfo("HOT DRINK SYSTEM", "Boiler Scale", "Scale in the boiler.")
    },
    {
        "EDP",
        new EventInfo("HOT DRINK SYSTEM", "Level Control", " Water Level control in the heater tank faulty")
    },
    {
        "EDQ",
        new EventInfo("HOT DRINK SYSTEM", "Overflow Pipe", "Fault on overflow pipe or detected from water tank.")
    },
    {
        "EDR",
        new EventInfo("HOT DRINK SYSTEM", "Element Seal", "The heater element seal is defect.")
    },
    {
        "EDS",
        new EventInfo("HOT DRINK SYSTEM", "Boiler Shell", "The heater tank is damaged")
    },
    {
        "EDT",
        new EventInfo("HOT DRINK SYSTEM", "Grinder", "Fault on grinder")
    },
    {
        "EDU",
        new EventInfo("HOT DRINK SYSTEM", "Coffee Doser", "Volumetric Coffee doser faulty")
    },
    {
        "ED1A",
        new EventInfo("HOT DRINK SYSTEM", "Dispense Head", "Fault on dispense head")
    },
    {
        "EDV",
        new EventInfo("HOT DRINK SYSTEM", "Modifications", "Modifications made to Hot Drinks System")
    },
    {
        "EDW",
        new EventInfo("HOT DRINK SYSTEM", "No Fault Found", "No Hot Drinks System fault could be found.")
    },
    {
        "EDX",
        new EventInfo("HOT DRINK SYSTEM", "Client Induced", "Client induced Hot Drinks System fault.")
    },
    {
        "EDY",
        new EventInfo("HOT DRINK SYSTEM", "Service Induced", "Service induced Hot Drinks System fault.")
    },
    {
        "EDZ",
        new EventInfo("HOT DRINK SYSTEM", "Other Unlisted Fault", "Other undefined Hot Drinks System fault.")
    },
    {
        "EE",
        new EventInfo("BREWER/ESPRESSO UNIT", "Brewer Unit", "General non-specific Brewer/Espresso Unit fault.")
    },
    {
        "EEA",
        new EventInfo("BREWER/ESPRESSO UNIT", "Brewer Motor", "Fault on Motor for brewer")
    },
    {
        "EEB",
        new EventInfo("BREWER/ESPRESSO UNIT", "Scraper Motor", "Fault on Motor for brewer scraper")
    },
    {
        "EEC",
        new EventInfo("BREWER/ESPRESSO UNIT", "Filter Plate", "Filter plate blocked or changed or cleaned.")
    },
    {
        "EED",
        new EventInfo("BREWER/ESPRESSO UNIT", "Filter Paper", "No filter paper or faulty filter paper.")
    },
    {
        "EEE",
        new EventInfo("BREWER/ESPRESSO UNIT", "Scraper Arm", "Fault on brewer scraper arm.")
    },
    {
        "EEF",
        new EventInfo("BREWER/ESPRESSO UNIT", "Brew Chamber", "Damaged brew chamber.")
    },
    {
        "EEG",
        new EventInfo("BREWER/ESPRESSO UNIT", "Piston", "Damaged piston in brewer")
    },
    {
        "EEH",
        new EventInfo("BREWER/ESPRESSO UNIT", "Timer", "Fault in Timer unit for Brewer/Espresso unit")
    },
    {
        "EEI",
        new EventInfo("BREWER/ESPRESSO UNIT", "PCB", "Fault on PCB for brewer/espresso unit")
    },
    {
        "EEJ",
        new EventInfo("BREWER/ESPRESSO UNIT", "Scraper Switch", "Faulty scraper switch.")
    },
    {
        "EEK",
        new EventInfo("BREWER/ESPRESSO UNIT", "Drive Mechanism", "Fault on drive mechanism for Brewer/Espresso unit.")
    },
    {
        "EEL",
        new EventInfo("BREWER/ESPRESSO UNIT", "Seals", "Leakage in brewer/espresso unit.")
    },
    {
        "EEV",
        new EventInfo("BREWER/ESPRESSO UNIT", "Modifications", "Modification made to Brewer/Espresso Unit")
    },
    {
        "EEW",
        new EventInfo("BREWER/ESPRESSO UNIT", "No Fault Found", "No Brewer/Espresso Unit fault could be found.")
    },
    {
        "EEX",
        new EventInfo("BREWER/ESPRESSO UNIT", "Client Induced", "Client induced Brewer/Espresso Unit fault.")
    },
    {
        "EEY",
        new EventInfo("BREWER/ESPRESSO UNIT", "Service Induced", "Service induced Brewer/Espresso Unit fault.")
    },
    {
        "EEZ",
        new EventInfo("BREWER/ESPRESSO UNIT", "Other Unlisted Fault", "Other undefined Brewer/Espresso Unit fault.")
    },
    {
        "EF",
        new EventInfo("WATER SYSTEM", "Water System", "General non-specific Water System fault.")
    },
    {
        "EFA",
        new EventInfo("WATER SYSTEM", "Inlet Pipe", "Fault on water connecting hose")
    },
    {
        "EFB",
        new EventInfo("WATER SYSTEM", "Water Filter", "Water needs to be changed/has been changed.")
    },
    {
        "EFC",
        new EventInfo("WATER SYSTEM", "Inlet Valve", "Faulty Inlet valve")
    },
    {
        "EFD",
        new EventInfo("WATER SYSTEM", "Non-return Valve / Delivery Valve", "Fault on non-return .")
    },
    {
        "EFE",
        new EventInfo("WATER SYSTEM", "Regulator", "Faulty Water pressure regulator")
    },
    {
        "EFF",
        new EventInfo("WATER SYSTEM", "Tank", "Header tank fault")
    },
    {
        "EFG",
        new EventInfo("WATER SYSTEM", "Float System", "Error in the water level detection system.")
    },
    {
        "EFH",
        new EventInfo("WATER SYSTEM", "Vend Valve", "Faulty dispense valve")
    },
    {
        "EFI",
        new EventInfo("WATER SYSTEM", "Vend Valve Scale", "Valve needs descaling or has been descaled")
    },
    {
        "EFJ",
        new EventInfo("WATER SYSTEM", "Hose / Joint Leak", "Water leakage in hose or joint.")
    },
    {
        "EFK",
        new EventInfo("WATER SYSTEM", "Probes/holder", "Fault on water level probe assembly")
    },
    {
        "EFL",
        new EventInfo("WATER SYSTEM", "Water Supply Failure", "No water (could be too low water pressure)")
    },
    {
        "EFM",
        new EventInfo("WATER SYSTEM", "Manifold", "Fault on water delivery Manifold or Branch pipe")
    },
    {
        "EFN",
        new EventInfo("WATER SYSTEM", "Water Pump", "Faulty water pump head")
    },
    {
        "EFO",
        new EventInfo("WATER SYSTEM", "Pump Motor", "Faulty water pump motor")
    },
    {
        "EFP",
        new EventInfo("WATER SYSTEM", "Water Quality", "Water quality issue reported")
    },
    {
        "EFV",
        new EventInfo("WATER SYSTEM", "Modifications", "Modifications made to the Water System")
    },
    {
        "EFW",
        new EventInfo("WATER SYSTEM", "No Fault Found", "No Water System fault could be found.")
    },
    {
        "EFX",
        new EventInfo("WATER SYSTEM", "Client Induced", "Client induced Water System fault.")
    },
    {
        "EFY",
        new EventInfo("WATER SYSTEM", "Service Induced", "Service induced Water System fault.")
    },
    {
        "EFZ",
        new EventInfo("WATER SYSTEM", "Other Unlisted Fault", "Other undefined Water System fault.")
    },
    {
        "EG",
        new EventInfo("CABINET/DOOR", "Cabinet / Door", "General non-specific Cabinet Door fault.")
    },
    {
        "EGA",
        new EventInfo("CABINET/DOOR", "Cabinet", "Damage / Fault on cabnet / frame.")
    },
    {
        "EGB",
        new EventInfo("CABINET/DOOR", "Legs", "Missing / Damage to machine legs.")
    },
    {
        "EGC",
        new EventInfo("CABINET/DOOR", "Door / Lock", "Faulty lock / door latching mechanism.")
    },
    {
        "EGD",
        new EventInfo("CABINET/DOOR", "Decals / Labels", "Damage or wrong decals or labels.")
    },
    {
        "EGE",
        new EventInfo("CABINET/DOOR", "Lighting Fault", "Lamps or ballast not working.")
    },
    {
        "EGF",
        new EventInfo("CABINET/DOOR", "Facia / Trim", "Damaged or missing trim.")
    },
    {
        "EGG",
        new EventInfo("CABINET/DOOR", "", "")
    },
    {
        "EGH",
        new EventInfo("CABINET/DOOR", "", "")
    },
    {
        "EGI",
        new EventInfo("CABINET/DOOR", "", "")
    },
    {
        "EGJ",
        new EventInfo("CABINET/DOOR", "", "")
    },
    {
        "EGK",
        new EventInfo("CABINET/DOOR", "Selection Lock / Latc", "")
    },
    {
        "EGL",
        new EventInfo("CABINET/DOOR", "Indicator", "")
    },
    {
        "EGM",
        new EventInfo("CABINET/DOOR", "Drip Tray Assembly", "Drip tray not in place.")
    },
    {
        "EGN",
        new EventInfo("CABINET/DOOR", "Waste Full", "If required specify waste container number, i.e. EGN_2")
    },
    {
        "EGO",
        new EventInfo("CABINET/DOOR", "", "")
    },
    {
        "EGP",
        new EventInfo("CABINET/DOOR", "Extract Fan / Impello", "Extract fan not working.")
    },
    {
        "EGQ",
        new EventInfo("CABINET/DOOR", "Extract Duct", "Extract duct not in place or blocked.")
    },
    {
        "EGR",
        new EventInfo("CABINET/DOOR", "Extract Motor", "Fault detected on extract motor.")
    },
    {
        "EGS",
        new EventInfo("CABINET/DOOR", "Door Open", "State of door is open.")
    },
    {
        "EGT",
        new EventInfo("CABINET/DOOR", "Door Closed", "State of door is closed.")
    },
    {
        "EGU",
        new EventInfo("CABINET/DOOR", "Vend Door", "Fault on the product delivery/vend door. This may include a solenoid, motor, mechanical binding, or inability to reach the desired position. This includes side moving doors and other internal doors but excludes the delivery assembly door at the bottom of a snack machine (see EJG).")
    },
    {
        "EGV",
        new EventInfo("CABINET/DOOR", "Modifications", "Modifications have been made.")
    },
    {
        "EGW",
        new EventInfo("CABINET/DOOR", "No Fault Found", "No fault was found")
    },
    {
        "EGX",
        new EventInfo("CABINET/DOOR", "Client Induced", "Fault occurred caused by client.")
    },
    {
        "EGY",
        new EventInfo("CABINET/DOOR", "Service Induced", "Fault occurred caused by service technician.")
    },
    {
        "EGZ",
        new EventInfo("CABINET/DOOR", "Other Unlisted Fault", "Fault has occurred which is not listed above.")
    },
    {
        "EH",
        new EventInfo("COLD DRINK DISPENSING SYSTEM", "Cold Drink System", "General non-specific Cold Drink System fault.")
    },
    {
        "EHC",
        new EventInfo("COLD DRINK DISPENSING SYSTEM", "Carbonator Tank", "Leaking, defective or is not being filled to the proper level")
    },
    {
        "EHE",
        new EventInfo("COLD DRINK DISPENSING SYSTEM", "", "")
    },
    {
        "EHF",
        new EventInfo("COLD DRINK DISPENSING SYSTEM", "Syrup Pump", "Defective or clogged syrup pump")
    },
    {
        "EHG",
        new EventInfo("COLD DRINK DISPENSING SYSTEM", "Syrup Valve", "Defective or clogged syrup value")
    },
    {
        "EHH",
        new EventInfo("COLD DRINK DISPENSING SYSTEM", "Syrup Pipe", "Defective or clogged syrup pipe")
    },
    {
        "EHI",
        new EventInfo("COLD DRINK DISPENSING SYSTEM", "Syrup Canister Container", "Container is out of syrup or defecrtive.")
    },
    {
        "EHJ",
        new EventInfo("COLD DRINK DISPENSING SYSTEM", "Syrup O Ring / Seal", "Defective or leaking")
    },
    {
        "EHK",
        new EventInfo("COLD DRINK DISPENSING SYSTEM", "CO2 Bottle", "CO2 pressure is low or empty. Defective CO2 Bottle")
    },
    {
        "EHL",
        new EventInfo("COLD DRINK DISPENSING SYSTEM", "CO2 Regulator / Adjust CO2", "CO2 pressure level  is outside of acceptable range. Adjust or replace regulator.")
    },
    {
        "EHM",
        new EventInfo("COLD DRINK DISPENSING SYSTEM", "CO2 / Water Leak", "CO2 or water is leaking")
    },
    {
        "EHN",
        new EventInfo("COLD DRINK DISPENSING SYSTEM", "CO2 Pipe", "Defective or clogged CO2 pipe")
    },
    {
        "EHO",
        new EventInfo("COLD DRINK DISPENSING SYSTEM", "CO2 Gauge", "Pressure indication is not correct")
    },
    {
        "EHP",
        new EventInfo("COLD DRINK DISPENSING SYSTEM", "CO2 Gauge O Ring", "O ring defective")
    },
    {
        "EHT",
        new EventInfo("COLD DRINK DISPENSING SYSTEM", "Ice/Water Bath", "Bath is too warm or has frozen")
    },
    {
        "EHU",
        new EventInfo("COLD DRINK DISPENSING SYSTEM", "Bath Agitator Motor", "Motor has failed")
    },
    {
        "EH1A",
        new EventInfo("COLD DRINK DISPENSING SYSTEM", "Bath Cold Thermostat", "Defective thermostat")
    },
    {
        "EH1B",
        new EventInfo("COLD DRINK DISPENSING SYSTEM", "Bath Level Control", "Water level in the bath is too low")
    },
    {
        "EH1C",
        new EventInfo("COLD DRINK DISPENSING SYSTEM", "Carbonator Water Pum", "Defective pump")
    },
    {
        "EH1K",
        new EventInfo("COLD DRINK DISPENSING SYSTEM", "Ice Maker door solenoid", "Ice Maker door solenoid")
    },
    {
        "EH1L",
        new EventInfo("COLD DRINK DISPENSING SYSTEM", "Ice Maker level switc", "Defective switch")
    },
    {
        "EH1M",
        new EventInfo("COLD DRINK DISPENSING SYSTEM", "Ice Maker auger motor", "Defective or  jammed. Frozen  ice may be preventing auger operation .")
    },
    {
        "EH1N",
        new EventInfo("COLD DRINK DISPENSING SYSTEM", "Carbonator value", "Value is clogged or Defective")
    },
    {
        "EH1O",
        new EventInfo("COLD DRINK DISPENSING SYSTEM", "Carbonator level sensors", "Defective, may be indicating both ligh and low levet at the same tim")
    },
    {
        "EH1P",
        new EventInfo("COLD DRINK DISPENSING SYSTEM", "Feeder Cup level sensors", "Defective, may be indicating both high and low level at the same tim")
    },
    {
        "EH1Q",
        new EventInfo("COLD DRINK DISPENSING SYSTEM", "Feeder Cup empty", "The feeder cup has less than the required minimum amount of water in it.")
    },
    {
        "EH1R",
        new EventInfo("COLD DRINK DISPENSING SYSTEM", "Water path cleaning syste", "The cleaning system is defective")
    },
    {
        "EHV",
        new EventInfo("COLD DRINK DISPENSING SYSTEM", "Modifications", "Modifications have been made.")
    },
    {
        "EHW",
        new EventInfo("COLD DRINK DISPENSING SYSTEM", "No Fault Found", "No fault was found.")
    },
    {
        "EHX",
        new EventInfo("COLD DRINK DISPENSING SYSTEM", "Client Induced", "Fault occurred caused by client.")
    },
    {
        "EHY",
        new EventInfo("COLD DRINK DISPENSING SYSTEM", "Service Induced", "Fault occurred caused by service technician.")
    },
    {
        "EHZ",
        new EventInfo("COLD DRINK DISPENSING SYSTEM", "Other Unlisted Fault", "Fault has occurred which is not listed above.")
    },
    {
        "EI",
        new EventInfo("COMMUNICATIONS", "Communications", "General non-specific Communications fault.")
    },
    {
        "EIA",
        new EventInfo("COMMUNICATIONS", "No Modem / Radio Facility", "No modem / radio detected in system.")
    },
    {
        "EIB",
        new EventInfo("COMMUNICATIONS", "Telephone Line Failure", "Modem has detected that the telephone line is not working (e.g. no dial tone).")
    },
    {
        "EIC",
        new EventInfo("COMMUNICATIONS", "Low Comms Battery", "The Comms Gateway’s battery, or back-up power source, is low and in risk of going flat.")
    },
    {
        "EID",
        new EventInfo("COMMUNICATIONS", "Remote Machine Comms Error", "The remote host had a communications error, e.g. not synchronizing, continuous dropped call, etc.")
    },
    {
        "EIE",
        new EventInfo("COMMUNICATIONS", "No WAN Coverage", "No WAN network detected. If WAN is a wireless network then Comms Gateway is out of coverage or there is an antenna problem.")
    },
    {
        "EIF",
        new EventInfo("COMMUNICATIONS", "No LAN Coverage", "No LAN network detected.  If LAN is a wireless network then Audit Unit is out of coverage, is not properly configured to communicate with the network, or has an antenna problem.")
    },
    {
        "EIG",
        new EventInfo("COMMUNICATIONS", "Remote Host Busy", "The remote host is busy, communication could not be established.")
    },
    {
        "EIH",
        new EventInfo("COMMUNICATIONS", "Communication Denied by Network", "Comms Gateway is in coverage but the network is not allowing unit to perform transmissions (e.g. unit is not registered with network provider, address collissions on a LAN, etc.).")
    },
    {
        "EII",
        new EventInfo("COMMUNICATIONS", "Communication Denied by Remote Hos", "Remote host is reachable through the network but is denying communications with the Comms Gateway.")
    },
    {
        "EIJ",
        new EventInfo("COMMUNICATIONS", "Comms Gateway Not Commissioned", "Comms Gateway has not been registered (commissioned) with the remote host.")
    },
    {
        "EIK",
        new EventInfo("COMMUNICATIONS", "Communication Reliability Low", "Successful transmissions (from Comms Gateway to remote host) have fallen below 80% of total transmission attempts over the last 30 days.")
    },
    {
        "EIL",
        new EventInfo("COMMUNICATIONS", "VMC Not Responding", "The Comms Gateway reported it can not establish a data transfer session with the VMC.")
    },
    {
        "EIM",
        new EventInfo("COMMUNICATIONS", "No VMC Data Transfer Port Connectio", "The Comms Gateway reported it does not sense the presence of a connection to the VMC’s data transfer port.")
    },
    {
        "EIN",
        new EventInfo("COMMUNICATIONS", "Weak Radio Signal Strenght Indicator", "The Comms Gateway can detect a network signal, but it is below an optional level for reliable communications. This level is set by the communications technology.")
    },
    {
        "EIO",
        new EventInfo("COMMUNICATIONS", "Comms Gateway to VMC communication error", "The VMC reported a communication error has occurred between VMC and the Comms Gateway.")
    },
    {
        "EIV",
        new EventInfo("COMMUNICATIONS", "Modifications", "Modifications have been made.")
    },
    {
        "EIW",
        new EventInfo("COMMUNICATIONS", "No Fault Found", "No fault was found.")
    },
    {
        "EIX",
        new EventInfo("COMMUNICATIONS", "Client Induced", "Fault occurred caused by client.")
    },
    {
        "EIY",
        new EventInfo("COMMUNICATIONS", "Service Induced", "Fault occurred caused by service technician.")
    },
    {
        "EIZ",
        new EventInfo("COMMUNICATIONS", "Other Unlisted Fault", "Fault has occurred which is not listed above.")
    },
    {
        "EJ",
        new EventInfo("FOOD, SNACK, OR CAN/BOTTLE SYSTEM", "Food, Snack, or Can/Bottle System", "General non-specific Food & Snack System fault.")
    },
    {
        "EJA",
        new EventInfo("FOOD, SNACK, OR CAN/BOTTLE SYSTEM", "Vend Door Error", "Not for new designs, see Table 7, EGU. A door error exists: This may include a solenoid, motor problem, mechanical binding, or not able to reach the desired position. This includes side moving doors and other internal doors but excludes the delivery assembly door at the bottom of a snack machine.")
    },
    {
        "EJB",
        new EventInfo("FOOD, SNACK, OR CAN/BOTTLE SYSTEM", "Dispense Motor", "Errors exist on a product dispense motor  which may include motor jammed, motor not home,  coupling error, defective motor, or wiring error.")
    },
    {
        "EJC",
        new EventInfo("FOOD, SNACK, OR CAN/BOTTLE SYSTEM", "Candy/Chain/Helix Assembly.", "Helix/chain is blocked or helix is not inserted proper.")
    },
    {
        "EJD",
        new EventInfo("FOOD, SNACK, OR CAN/BOTTLE SYSTEM", "Shelves / Drawers / Tray", "One of the shelves is not properly connected/inserted. Shelf is not installed properly, or is defective.")
    },
    {
        "EJE",
        new EventInfo("FOOD, SNACK, OR CAN/BOTTLE SYSTEM", "Drum Mechanism (Food)", "The drum mechanism does not turn correctly.")
    },
    {
        "EJF",
        new EventInfo("FOOD, SNACK, OR CAN/BOTTLE SYSTEM", "Drum Motor (Food)", "The motor driving the drum is defective.")
    },
    {
        "EJG",
        new EventInfo("FOOD, SNACK, OR CAN/BOTTLE SYSTEM", "Delivery / Door Assembly", "The delivery/door assembly is not operating properly. This is typically the area at the bottom of a snack machine where the customer reaches inside to get the product.")
    },
    {
        "EJH",
        new EventInfo("FOOD, SNACK, OR CAN/BOTTLE SYSTEM", "Health Timer", "The Health rules have been violated for the temperature controlled section. Dependant upon the regional rules, the food section may be Out of Service (food may not be served")
    },
    {
        "EJI",
        new EventInfo("FOOD, SNACK, OR CAN/BOTTLE SYSTEM", "Fans", "One of the fans is defective.")
    },
    {
        "EJJ",
        new EventInfo("FOOD, SNACK, OR CAN/BOTTLE SYSTEM", "Refrigeration", "The cooling unit does not cool down to the pre-set temperature or the unit has frozen up")
    },
    {
        "EJK",
        new EventInfo("FOOD, SNACK, OR CAN/BOTTLE SYSTEM", "Thermostat", "The Thermostat is defective.")
    },
    {
        "EJL",
        new EventInfo("FOOD, SNACK, OR CAN/BOTTLE SYSTEM", "Product delivery detector error", "The product delivery detection system has an error.")
    },
    {
        "EJM",
        new EventInfo("FOOD, SNACK, OR CAN/BOTTLE SYSTEM", "Product Delivery System", "An error has been detected in the product delivery system, e.g. elevator, arm, conveyor belt, etc.")
    },
    {
        "EJV",
        new EventInfo("FOOD, SNACK, OR CAN/BOTTLE SYSTEM", "Modifications", "Modifications have been initialized at the machine.")
    },
    {
        "EJW",
        new EventInfo("FOOD, SNACK, OR CAN/BOTTLE SYSTEM", "No Fault Found", "Machine was inspected but no fault found.")
    },
    {
        "EJX",
        new EventInfo("FOOD, SNACK, OR CAN/BOTTLE SYSTEM", "Client Induced", "Fault was induced by a client due to vandalism or fraud.")
    },
    {
        "EJY",
        new EventInfo("FOOD, SNACK, OR CAN/BOTTLE SYSTEM", "Service Induced", "A service is necessary.")
    },
    {
        "EJZ",
        new EventInfo("FOOD, SNACK, OR CAN/BOTTLE SYSTEM", "Other Unlisted Fault", "All non specialized faults that are not covered by the above list.")
    },
    {
        "EK",
        new EventInfo("CASHLESS 1 SYSTEM", "Cashless 1 Systems", "")
    },
    {
        "EKA",
        new EventInfo("CASHLESS 1 SYSTEM", "Card Reader", "Cashless System contacting unit defective")
    },
    {
        "EKB",
        new EventInfo("CASHLESS 1 SYSTEM", "Control Unit", "Error on card reader control unit detected")
    },
    {
        "EKC",
        new EventInfo("CASHLESS 1 SYSTEM", "Control PCB", "Cashless System control PCB has failed.")
    },
    {
        "EKD",
        new EventInfo("CASHLESS 1 SYSTEM", "Failed Power Supply", "Cashless System power supply has failed.")
    },
    {
        "EKE",
        new EventInfo("CASHLESS 1 SYSTEM", "Card Rejected", "Card rejected because of error (see details below)")
    },
    {
        "EKF",
        new EventInfo("CASHLESS 1 SYSTEM", "Programming", "Cashless System parameter programming incorrect")
    },
    {
        "EKG",
        new EventInfo("CASHLESS 1 SYSTEM", "Card not programme", "Card not yet ready programmed for use")
    },
    {
        "EKH",
        new EventInfo("CASHLESS 1 SYSTEM", "Card expired", "Card validation date has expired")
    },
    {
        "EKI",
        new EventInfo("CASHLESS 1 SYSTEM", "Card blocked", "Card is blocked due to errors or corruption")
    },
    {
        "EKJ",
        new EventInfo("CASHLESS 1 SYSTEM", "Card rejected, marked in hotlist", "Card number is in hot list")
    },
    {
        "EKK",
        new EventInfo("CASHLESS 1 SYSTEM", "Memory full, read-out data", "Transaction memory capacity expired")
    },
    {
        "EKL",
        new EventInfo("CASHLESS 1 SYSTEM", "Security module (SIM-Card)", "SIM card defective or not valid any more")
    },
    {
        "EKM",
        new EventInfo("CASHLESS 1 SYSTEM", "Comm error", "A communication error has been detected and / or all communications has stopped")
    },
    {
        "EKU",
        new EventInfo("CASHLESS 1 SYSTEM", "MDB Error Code", "The error codes will take the form of EKU_xx where the xx will indicate the hexidecimal equivalent of the Malfunction Error Code reported by the MDB Cashless System. Example – Malfunction Error Code 0100yyyyb (Communications Error) reported, the data in yyyy is the manufacture defined subcode and will vary. The event code will be: EKU_4X. MDB Error code follows delimiter « underscore")
    },
    {
        "EKV",
        new EventInfo("CASHLESS 1 SYSTEM", "Modifications", "Modifications have been made.")
    },
    {
        "EKW",
        new EventInfo("CASHLESS 1 SYSTEM", "No Fault Found", "No fault was found with Cashless 1 System")
    },
    {
        "EKX",
        new EventInfo("CASHLESS 1 SYSTEM", "Client Induced", "Fault occurred caused by client.")
    },
    {
        "EKY",
        new EventInfo("CASHLESS 1 SYSTEM", "Service Induced", "Fault occurred caused by service technician.")
    },
    {
        "EKZ",
        new EventInfo("CASHLESS 1 SYSTEM", "Other Unlisted Fault", "Fault has occurred which is not listed above")
    },
    {
        "EK2",
        new EventInfo("CASHLESS 2 SYSTEM", "Cashless 2 Systems", "")
    },
    {
        "EK2A",
        new EventInfo("CASHLESS 2 SYSTEM", "Card Reader", "Cashless System contacting unit defective")
    },
    {
        "EK2B",
        new EventInfo("CASHLESS 2 SYSTEM", "Control Unit", "Error on card reader control unit detected")
    },
    {
        "EK2C",
        new EventInfo("CASHLESS 2 SYSTEM", "Control PCB", "Cashless System control PCB has failed.")
    },
    {
        "EK2D",
        new EventInfo("CASHLESS 2 SYSTEM", "Failed Power Supply", "Cashless System power supply has failed.")
    },
    {
        "EK2E",
        new EventInfo("CASHLESS 2 SYSTEM", "Card Rejected", "Card rejected because of error (see details below)")
    },
    {
        "EK2F",
        new EventInfo("CASHLESS 2 SYSTEM", "Programming", "Cashless System parameter programming incorrect")
    },
    {
        "EK2G",
        new EventInfo("CASHLESS 2 SYSTEM", "Card not programme", "Card not yet ready programmed for use")
    },
    {
        "EK2H",
        new EventInfo("CASHLESS 2 SYSTEM", "Card expired", "Card validation date has expired")
    },
    {
        "EK2I",
        new EventInfo("CASHLESS 2 SYSTEM", "Card blocked", "Card is blocked due to errors or corruption")
    },
    {
        "EK2J",
        new EventInfo("CASHLESS 2 SYSTEM", "Card rejected, marked in hotlist", "Card number is in hot list")
    },
    {
        "EK2K",
        new EventInfo("CASHLESS 2 SYSTEM", "Memory full, read-out data", "Transaction memory capacity expired")
    },
    {
        "EK2L",
        new EventInfo("CASHLESS 2 SYSTEM", "Security module (SIM-Card", "SIM card defective or not valid any more")
    },
    {
        "EK2M",
        new EventInfo("CASHLESS 2 SYSTEM", "Comm error", "A communication error has been detected and / or all communications has stopped.")
    },
    {
        "EK2U",
        new EventInfo("CASHLESS 2 SYSTEM", "MDB Error Code", "The error codes will take the form of EKU_xx where the xx will indicate the hexidecimal equivalent of the Malfunction Error Code reported by the MDB Cashless System. Example – Malfunction Error Code 0100yyyyb (Communications Error) reported, the data in yyyy is the manufacture defined subcode and will vary. The event code will be: EKU_4X. MDB Error code follows delimiter « underscore »")
    },
    {
        "EK2V",
        new EventInfo("CASHLESS 2 SYSTEM", "Modifications", "Modifications have been made.")
    },
    {
        "EK2W",
        new EventInfo("CASHLESS 2 SYSTEM", "No Fault Found", "No fault was found with Cashless 2 System")
    },
    {
        "EK2X",
        new EventInfo("CASHLESS 2 SYSTEM", "Client Induced", "Fault occurred caused by client.")
    },
    {
        "EK2Y",
        new EventInfo("CASHLESS 2 SYSTEM", "Service Induced", "Fault occurred caused by service technician.")
    },
    {
        "EK2Z",
        new EventInfo("CASHLESS 2 SYSTEM", "Other Unlisted Fault", "Fault has occurred which is not listed above.")
    },
    {
        "EL",
        new EventInfo("PRODUCT", "Product", "General non-specific Product fault.")
    },
    {
        "ELA",
        new EventInfo("PRODUCT", "Product Delivery Failure", "Vending Machine failed to dispense the choosen product. If required specify product No.(x): ELA_x")
    },
    {
        "ELB",
        new EventInfo("PRODUCT", "Product Sold Out Unexpectedly", "No choosen product left. If required specify product No.(x): ELB_x")
    },
    {
        "ELC",
        new EventInfo("PRODUCT", "Water Dispense Quantity", "Dispensed quantity exceeds preset range. If required specify product No.(x): ELC_x")
    },
    {
        "ELD",
        new EventInfo("PRODUCT", "Syrup Dispense Quantity", "Dispensed quantity exceeds preset range. If required specify product No.(x): ELD_x")
    },
    {
        "ELE",
        new EventInfo("PRODUCT", "Product at low level", "Number / level of product at alarm level. If required specify product No.(x): ELE_x")
    },
    {
        "ELV",
        new EventInfo("PRODUCT", "Modifications", "Modifications have been made.")
    },
    {
        "ELW",
        new EventInfo("PRODUCT", "No fault found", "No fault was found")
    },
    {
        "ELX",
        new EventInfo("PRODUCT", "Client Induced", "Fault occurred caused by client.")
    },
    {
        "ELY",
        new EventInfo("PRODUCT", "Service Induced", "Fault occurred caused by service technician.")
    },
    {
        "ELZ",
        new EventInfo("PRODUCT", "Other Unlisted Fault", "Fault has occurred which is not listed above.")
    },
    {
        "EM",
        new EventInfo("MICROWAVE", "Microwave", "General non-specific Microwave fault.")
    },
    {
        "EMA",
        new EventInfo("MICROWAVE", "Emission Check", "Emission check conducted.")
    },
    {
        "EMB",
        new EventInfo("MICROWAVE", "Magnetron fault", "Faulty magnetron reported.")
    },
    {
        "EMC",
        new EventInfo("MICROWAVE", "Control System fault", "Faulty microwave control system reported.")
    },
    {
        "EMV",
        new EventInfo("MICROWAVE", "Modifications", "Modifications have been made.")
    },
    {
        "EMW",
        new EventInfo("MICROWAVE", "No Fault Found", "No fault was found")
    },
    {
        "EMX",
        new EventInfo("MICROWAVE", "Client Induced", "Fault occurred caused by client.")
    },
    {
        "EMY",
        new EventInfo("MICROWAVE", "Service Induced", "Fault occurred caused by service technician.")
    },
    {
        "EMZ",
        new EventInfo("MICROWAVE", "Other Unlisted Fault", "Fault has occurred which is not listed above.")
    },
    {
        "EN",
        new EventInfo("BILL VALIDATOR", "Bill Validator", "General non-specific Bill Validator fault.")
    },
    {
        "ENA",
        new EventInfo("BILL VALIDATOR", "Bill Entry", "The bill entry path is blocked.")
    },
    {
        "ENB",
        new EventInfo("BILL VALIDATOR", "Detecting Frauds", "Excessive frauds are being detected.")
    },
    {
        "ENC",
        new EventInfo("BILL VALIDATOR", "Jammed Validator", "The validator recognition path is jammed.")
    },
    {
        "END",
        new EventInfo("BILL VALIDATOR", "Jammed Stacker", "The stacker mechanism is jammed.")
    },
    {
        "ENE",
        new EventInfo("BILL VALIDATOR", "Bill / Cash Box Full", "The bill / cash box is full.")
    },
    {
        "ENF",
        new EventInfo("BILL VALIDATOR", "Bill / Cash Box Removed", "The bill / cash box is removed or not seated properly.")
    },
    {
        "ENG",
        new EventInfo("BILL VALIDATOR", "Failed Validator", "The validator recognition system has failed.")
    },
    {
        "ENH",
        new EventInfo("BILL VALIDATOR", "Failed Stacker", "The stacker mechanism has failed.")
    },
    {
        "ENI",
        new EventInfo("BILL VALIDATOR", "Failed Control Board", "An error condition has been detected on the control board.")
    },
    {
        "ENJ",
        new EventInfo("BILL VALIDATOR", "Failed Power Supply", "An error condition has been detected on one or more of the power supplies.")
    },
    {
        "ENK",
        new EventInfo("BILL VALIDATOR", "Comm Error", "A communication error has been detected and / or all communications has stopped.")
    },
    {
        "ENU",
        new EventInfo("BILL VALIDATOR", "MDB Error Codes", "The error codes will take the form of ENU_xx where the xx will indicate the hexidecimal equivalent of the Status Code reported by the MDB bill validator. Example – MDB status code 00000100b (ROM Checksum Error) reported.  The event code will be: ENU_04.MDB Error code follows delimiter « underscore")
    },
    {
        "ENV",
        new EventInfo("BILL VALIDATOR", "Modification", "Modifications have been made.")
    },
    {
        "ENW",
        new EventInfo("BILL VALIDATOR", "No Fault Found", "No fault was found")
    },
    {
        "ENX",
        new EventInfo("BILL VALIDATOR", "Client Induced", "Fault occurred caused by client.")
    },
    {
        "ENY",
        new EventInfo("BILL VALIDATOR", "Service Induced", "Fault occurred caused by service technician.")
    },
    {
        "ENZ",
        new EventInfo("BILL VALIDATOR", "Other unlisted operation request", "Fault has occurred which is not listed above.")
    },
    {
        "EO",
        new EventInfo("REFRIGERATION SYSTEM", "Refrigeration System", "General non-specific Refrigeration System fault.")
    },
    {
        "EOA",
        new EventInfo("REFRIGERATION SYSTEM", "Temperature sensor", "Failed sensor or incorrect  reading")
    },
    {
        "EOB",
        new EventInfo("REFRIGERATION SYSTEM", "Compressor Controller", "Defective relay or triac causing compressor to run continously or not start")
    },
    {
        "EOC",
        new EventInfo("REFRIGERATION SYSTEM", "Compressor", "Errors include: leaks, doesn’t run , reduced capacity or tripping due to overload")
    },
    {
        "EOD",
        new EventInfo("REFRIGERATION SYSTEM", "Compressor current Operating Relay or PTC (positive thermal  coefficient)", "Defective or stuck current relay or PTC")
    },
    {
        "EOE",
        new EventInfo("REFRIGERATION SYSTEM", "Compressor High Temperature Trip", "Failed trip mechanism")
    },
    {
        "EOF",
        new EventInfo("REFRIGERATION SYSTEM", "Compressor Capacitor", "Failed capacitor, compresssor won’t start")
    },
    {
        "EOG",
        new EventInfo("REFRIGERATION SYSTEM", "Capillary tube", "Internal restriction or kinked tube")
    },
    {
        "EOH",
        new EventInfo("REFRIGERATION SYSTEM", "Condense", "Has leaks or air is restricted because of dirt/debries")
    },
    {
        "EOI",
        new EventInfo("REFRIGERATION SYSTEM", "Condenser Fans", "Bent fan blade or fan motor failure")
    },
    {
        "EOJ",
        new EventInfo("REFRIGERATION SYSTEM", "Evaporator", "Has leaks or air is restricted because of dirt/debries or frozen")
    },
    {
        "EOK",
        new EventInfo("REFRIGERATION SYSTEM", "Evaporator motor", "Evaporator fan motor failure")
    },
    {
        "EOL",
        new EventInfo("REFRIGERATION SYSTEM", "Expansion Valve", "Failed expansion value")
    },
    {
        "EOM",
        new EventInfo("REFRIGERATION SYSTEM", "Refrigerant Leak", "Refrigerant  is leaking")
    },
    {
        "EON",
        new EventInfo("REFRIGERATION SYSTEM", "Defrost Controller", "Defective relay or triac")
    },
    {
        "EOO",
        new EventInfo("REFRIGERATION SYSTEM", "Defrost Temperature Cutout switch", "Defective switch")
    },
    {
        "EOP",
        new EventInfo("REFRIGERATION SYSTEM", "Defrost Heaters", "Defective Heaters")
    },
    {
        "EOQ",
        new EventInfo("REFRIGERATION SYSTEM", "Condensate overflow or leak", "Defective condensate pan or evaporator pan, or restricted drain tube")
    },
    {
        "EOV",
        new EventInfo("REFRIGERATION SYSTEM", "Modifications", "Modifications have been made.")
    },
    {
        "EOW",
        new EventInfo("REFRIGERATION SYSTEM", "No Fault Found", "No fault was found")
    },
    {
        "EOX",
        new EventInfo("REFRIGERATION SYSTEM", "Client Induced", "Fault occurred caused by client.")
    },
    {
        "EOY",
        new EventInfo("REFRIGERATION SYSTEM", "Service Induced", "Fault occurred caused by service technician.")
    },
    {
        "EOZ",
        new EventInfo("REFRIGERATION SYSTEM", "Other Unlisted Fault", "Fault has occurred which is not listed above.")
    },
    {
        "OA",
        new EventInfo("OPERATIONS REQUEST", "Operations Request", "General non-specific Operations Request fault.")
    },
    {
        "OAB",
        new EventInfo("OPERATIONS REQUEST", "Inspecting Equipment / Quality Check", "Inspecting and checking Product / Function / Service")
    },
    {
        "OAC",
        new EventInfo("OPERATIONS REQUEST", "Deliver Machine", "Delivery to the customer")
    },
    {
        "OAD",
        new EventInfo("OPERATIONS REQUEST", "Deliver/install Machine", "Delivery and installation at the customer site")
    },
    {
        "OAE",
        new EventInfo("OPERATIONS REQUEST", "Install Machine", "Installation at the customer site")
    },
    {
        "OAF",
        new EventInfo("OPERATIONS REQUEST", "Exchange Machine", "Replace a machine at the customer  by another machine")
    },
    {
        "OAG",
        new EventInfo("OPERATIONS REQUEST", "Collect Machine", "Collect from the customer site")
    },
    {
        "OAH",
        new EventInfo("OPERATIONS REQUEST", "Resite Machine", "Move the machine from one place at the customer to another")
    },
    {
        "OAI",
        new EventInfo("OPERATIONS REQUEST", "Staff Training", "Training of  operations staff")
    },
    {
        "OAJ",
        new EventInfo("OPERATIONS REQUEST", "Sanitizing", "Sanitizing the vending machine")
    },
    {
        "OAK",
        new EventInfo("OPERATIONS REQUEST", "Filter Change", "Water filter change")
    },
    {
        "OAL",
        new EventInfo("OPERATIONS REQUEST", "Price Change", "If required specify product No.(x): OAL_x")
    },
    {
        "OAM",
        new EventInfo("OPERATIONS REQUEST", "Machine Recipe Altered / Ingredient Adjuste", "If required specify product No.(x): OAM_x")
    },
    {
        "OAN",
        new EventInfo("OPERATIONS REQUEST", "Meter Check", "Check ingredience quantity according the recipe")
    },
    {
        "OAO",
        new EventInfo("OPERATIONS REQUEST", "CO2 Change", "Replace used bottle  by full bottle")
    },
    {
        "OAP",
        new EventInfo("OPERATIONS REQUEST", "Loss Check", "Action required due to any kind of loss")
    },
    {
        "OAQ",
        new EventInfo("OPERATIONS REQUEST", "De-greasing", "Brewer de-greasing")
    },
    {
        "OAR",
        new EventInfo("OPERATIONS REQUEST", "Sterilizing", "For higyene purpose")
    },
    {
        "OAS",
        new EventInfo("OPERATIONS REQUEST", "Collect Authorities Reporting Data", "Reporting to country specific or local authorities")
    },
    {
        "OAT",
        new EventInfo("OPERATIONS REQUEST", "Product Change", "If required specify product No.(x): OAT_x")
    },
    {
        "OAU",
        new EventInfo("OPERATIONS REQUEST", "Start Promotion", "If required specify product No.(x): OAU_x")
    },
    {
        "OA1A",
        new EventInfo("OPERATIONS REQUEST", "End Promotion", "If required specify product No.(x): OA1A_x")
    },
    {
        "OA1B",
        new EventInfo("OPERATIONS REQUEST", "All Products filled up to restock level", "All Products are filled to the required restock level")
    },
    {
        "OA1C",
        new EventInfo("OPERATIONS REQUEST", "Product filled up to restock level", "Specific Product is filled to the required restock level. Specify product No.(x): OA1C_x")
    },
    {
        "OAV",
        new EventInfo("OPERATIONS REQUEST", "Modification", "")
    },
    {
        "OAW",
        new EventInfo("OPERATIONS REQUEST", "No Fault Found", "")
    },
    {
        "OAX",
        new EventInfo("OPERATIONS REQUEST", "Client Induced", "")
    },
    {
        "OAY",
        new EventInfo("OPERATIONS REQUEST", "Service Induced", "")
    },
    {
        "OAZ",
        new EventInfo("OPERATIONS REQUEST", "Other unlisted operation request", "")
    },
    {
        "OB",
        new EventInfo("SERVICE RELATED", "Service Related", "General non-specific Service Related fault.")
    },
    {
        "OBA",
        new EventInfo("SERVICE RELATED", "Incorrect Loading", "Wrong product, place, quantity,spiral position, … (some specific situations are listed below)")
    },
    {
        "OBB",
        new EventInfo("SERVICE RELATED", "Door Left Open", "Left open by mistake")
    },
    {
        "OBC",
        new EventInfo("SERVICE RELATED", "Product Low / Empty", "Quantity not sufficient until next regular visit (estimation). If required specify product No.(x): OBC_x")
    },
    {
        "OBD",
        new EventInfo("SERVICE RELATED", "Cups Low / Empty", "Quantity not sufficient until next regular visit (estimation).")
    },
    {
        "OBE",
        new EventInfo("SERVICE RELATED", "Product Faulty", "Packaging, quality, ingredients, additives, out of date, temperature, etc.")
    },
    {
        "OBF",
        new EventInfo("SERVICE RELATED", "Cups Faulty", "Broken, blocked, wrong size, wrong type")
    },
    {
        "OBG",
        new EventInfo("SERVICE RELATED", "CO2 Low / Empty", "Quantity not sufficient until next regular visit (estimation).")
    },
    {
        "OBH",
        new EventInfo("SERVICE RELATED", "Bucket full or out of place", "Waste bucket not in correct position or necessary to empty")
    },
    {
        "OBI",
        new EventInfo("SERVICE RELATED", "Pipe out of place", "Waste water pipe not in correct position")
    },
    {
        "OBJ",
        new EventInfo("SERVICE RELATED", "Wrong Price", "If required specify product No.(x): OBJ_x")
    },
    {
        "OBK",
        new EventInfo("SERVICE RELATED", "No/ Incorrect Change", "Changegiver")
    },
    {
        "OBL",
        new EventInfo("SERVICE RELATED", "Incorrect Assembly", "Wrong position, bad positioned, not or not properly connected")
    },
    {
        "OBM",
        new EventInfo("SERVICE RELATED", "Service Needed", "Induced by customer, consumer, operator")
    },
    {
        "OBN",
        new EventInfo("SERVICE RELATED", "Extract Duct Blocked", "If required specify product No.(x): OBN_x")
    },
    {
        "OBO",
        new EventInfo("SERVICE RELATED", "Cash Box Full", "Coins and/or bills and/or tokens")
    },
    {
        "OBP",
        new EventInfo("SERVICE RELATED", "Dirty Coin Unit", "Low, wrong or no coin and/or tokens acceptance")
    },
    {
        "OBQ",
        new EventInfo("SERVICE RELATED", "Dirt Blocking Pipe", "If required specify product No.(x): OBQ_x")
    },
    {
        "OBR",
        new EventInfo("SERVICE RELATED", "Dirty Bill Unit", "Low, wrong or no bill acceptance")
    },
    {
        "OBS",
        new EventInfo("SERVICE RELATED", "Value Carrier refused", "Cashless device refuses value carriers unexpectedly")
    },
    {
        "OBT",
        new EventInfo("SERVICE RELATED", "Cooling", "Insufficient cooling: Temperature of cold drinks and/or (liquid) ingredients and/or food is too high (or eventually too low)")
    },
    {
        "OBV",
        new EventInfo("SERVICE RELATED", "Modification", "")
    },
    {
        "OBW",
        new EventInfo("SERVICE RELATED", "No Fault Found", "")
    },
    {
        "OBX",
        new EventInfo("SERVICE RELATED", "Client Induced", "")
    },
    {
        "OBY",
        new EventInfo("SERVICE RELATED", "Service Induced", "")
    },
    {
        "OBZ",
        new EventInfo("SERVICE RELATED", "Other unlisted service related actions", "")
    },
    {
        "OC",
        new EventInfo("CUSTOMER INDUCED", "Customer Induced", "General non-specific Customer Induced fault.")
    },
    {
        "OCA",
        new EventInfo("CUSTOMER INDUCED", "Theft", "Machine forced, cash box, money or products stolen")
    },
    {
        "OCB",
        new EventInfo("CUSTOMER INDUCED", "Vandalism Damage", "Parts broken, spilled, destroied, grafity,etc. done on purpose…")
    },
    {
        "OCC",
        new EventInfo("CUSTOMER INDUCED", "Coin Path Blocked", "Slot coinmech blocked (chewing gum, self made coins, dirt, …)")
    },
    {
        "OCD",
        new EventInfo("CUSTOMER INDUCED", "Liquid Spillage", "Soup, coffee or other liquid products are spilled in the vending machine")
    },
    {
        "OCE",
        new EventInfo("CUSTOMER INDUCED", "Bill Path Blocked", "Slot bill reader blocked (cards, paper, …)")
    },
    {
        "OCF",
        new EventInfo("CUSTOMER INDUCED", "Power Supply Interrupted", "Machine out of order due to power failure")
    },
    {
        "OCG",
        new EventInfo("CUSTOMER INDUCED", "Water supply Interrupted", "Products prepared with water are not available")
    },
    {
        "OCH",
        new EventInfo("CUSTOMER INDUCED", "Access to Machine Obstructed", "Consumer, operator or technician has no or insufficient access to vending machine")
    },
    {
        "OCI",
        new EventInfo("CUSTOMER INDUCED", "Cheating Trials", "Multiplying money (fraud) in order to get products for free or a lower price, …")
    },
    {
        "OCJ",
        new EventInfo("CUSTOMER INDUCED", "Customer Communication Network Interrupted", "No access to customer database (central credit or debit), server shut down, …")
    },
    {
        "OCK",
        new EventInfo("CUSTOMER INDUCED", "External Communication Network Interrupted", "No communication between operator’s communication tool and vending machine")
    },
    {
        "OCL",
        new EventInfo("CUSTOMER INDUCED", "Wrong Programming of Payment Media", "Identification media or value carrier are not or wrong programmed")
    },
    {
        "OCM",
        new EventInfo("CUSTOMER INDUCED", "System Operating Failure", "Vending machine not ready to sale due to system operating failure")
    },
    {
        "OCN",
        new EventInfo("CUSTOMER INDUCED", "System Configuring Failure", "Vending machine not ready to sale due to system configuring failure")
    },
    {
        "OCZ",
        new EventInfo("CUSTOMER INDUCED", "Other", "")
    },
    {
        "OD",
        new EventInfo("RETURN VISITS", "Return Visits", "General non-specific Return Visits fault.")
    },
    {
        "ODA",
        new EventInfo("RETURN VISITS", "Part Fitted", "If required specify part x: ODA_x")
    },
    {
        "ODB",
        new EventInfo("RETURN VISITS", "Coin Unit Replaced", "")
    },
    {
        "ODC",
        new EventInfo("RETURN VISITS", "Cold Unit Replaced", "")
    },
    {
        "ODD",
        new EventInfo("RETURN VISITS", "Vandalism Repair", "If required specify repair job (x): ODD_x")
    },
    {
        "ODE",
        new EventInfo("RETURN VISITS", "PR Visit", "If required specify public relations job (x): ODE_x")
    },
    {
        "ODF",
        new EventInfo("RETURN VISITS", "Check Previous Work", "If required specify previous work (x): ODF_x")
    },
    {
        "ODZ",
        new EventInfo("RETURN VISITS", "Other", "")
    },
    {
        "OE",
        new EventInfo("MACHINE HISTORY", "Machine History", "General non-specific Machine History fault.")
    },
    {
        "OEA",
        new EventInfo("MACHINE HISTORY", "Out of Hours Call", "Event detection outside office hours of the service/operating company")
    },
    {
        "OEB",
        new EventInfo("MACHINE HISTORY", "Coin Conversion", "Coin configuration change giver")
    },
    {
        "OEZ",
        new EventInfo("MACHINE HISTORY", "Other", "")
    },
    {
        "OF",
        new EventInfo("CASH COLLECTION", "Cash Collection", "General non-specific Cash Collection fault.")
    },
    {
        "OFA",
        new EventInfo("CASH COLLECTION", "Coins", "Coin and/or token box emptied")
    },
    {
        "OFB",
        new EventInfo("CASH COLLECTION", "Bills", "Bill box / stacker emptied")
    },
    {
        "OFC",
        new EventInfo("CASH COLLECTION", "Cashless", "Audit data delivered to clearing center (electronic purse, mobile payment)")
    },
    {
        "OFD",
        new EventInfo("CASH COLLECTION", "Tubes", "Tubes emptied")
    }};
        #endregion
    }
}
