// Stand-in for the ERP host's namespaces that the code imports but takes no type from: one marker type each,
// so that the using directives compile.

namespace Sagede.Common.Framework.WPF { public static class StandInNamespaceMarker { } }

namespace Sagede.Core.Wawi { public static class StandInNamespaceMarker { } }

namespace Sagede.Helper { public static class StandInNamespaceMarker { } }

namespace Sagede.OfficeLine.Compatibility { public static class StandInNamespaceMarker { } }

namespace Sagede.OfficeLine.Data.Brokers { public static class StandInNamespaceMarker { } }

namespace Sagede.OfficeLine.Data.Devices.Main { public static class StandInNamespaceMarker { } }

namespace Sagede.OfficeLine.DataAccess { public static class StandInNamespaceMarker { } }

namespace Sagede.OfficeLine.Engine.DataSource { public static class StandInNamespaceMarker { } }

namespace Sagede.OfficeLine.Interop { public static class StandInNamespaceMarker { } }

namespace Sagede.OfficeLine.Interop.StdEnum { public static class StandInNamespaceMarker { } }

namespace Sagede.OfficeLine.ProxyEngine.Localization { public static class StandInNamespaceMarker { } }

namespace Sagede.OfficeLine.Wawi.BelegBasic { public static class StandInNamespaceMarker { } }

namespace Sagede.OfficeLine.Wawi.BelegBasic.NummernkreisKopfDaten { public static class StandInNamespaceMarker { } }

namespace Sagede.OfficeLine.Wawi.BelegEngine.Artikel { public static class StandInNamespaceMarker { } }

namespace Sagede.OfficeLine.Wawi.BelegEngine.BelegErzeugung { public static class StandInNamespaceMarker { } }

namespace Sagede.OfficeLine.Wawi.BelegEngine.Interop { public static class StandInNamespaceMarker { } }

namespace Sagede.OfficeLine.Wawi.BelegEngine.Mails { public static class StandInNamespaceMarker { } }

namespace Sagede.OfficeLine.Wawi.Data { public static class StandInNamespaceMarker { } }

namespace Sagede.OfficeLine.Wawi.Interop.Schema { public static class StandInNamespaceMarker { } }

namespace Sagede.OfficeLine.Wawi.LagerEngine.Bestand { public static class StandInNamespaceMarker { } }

namespace Sagede.OfficeLine.Wawi.LagerEngine.Stuecklisten { public static class StandInNamespaceMarker { } }

namespace Sagede.OfficeLine.Wawi.LagerEngine.Structures { public static class StandInNamespaceMarker { } }

namespace Sagede.Shared.Core { public static class StandInNamespaceMarker { } }

namespace Sagede.Shared.RealTimeData.Core { public static class StandInNamespaceMarker { } }

namespace Sagede.OfficeLine.Shared.RealTimeData { public static class StandInNamespaceMarker { } }

namespace Sagede.Shared.RealTimeData { public static class StandInNamespaceMarker { } }

namespace Sagede.Core { public static class StandInNamespaceMarker { } }
