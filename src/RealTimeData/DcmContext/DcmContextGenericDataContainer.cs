/*
 * DCM context that wraps a DataContainer. Handlers can set Cancel and CancelMessage, and
 * VertragDcmCaller reads both after the call.
 */
using Sagede.Core.Data;
using Sagede.OfficeLine.Engine;

namespace zenlera.Vending.RealTimeData.DcmContext
{
    public class DcmContextGenericDataContainer : DcmContextEngine2
    {
        public bool Cancel { get; set; } = false;
        public string CancelMessage { get; set; }
        public DataContainer DataContainer { get; }

        public DcmContextGenericDataContainer(DataContainer _DataContainer)
        {
            this.DataContainer = _DataContainer;
        }
    }
}
