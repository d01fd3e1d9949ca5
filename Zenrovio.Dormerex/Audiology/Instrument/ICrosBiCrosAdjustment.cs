/*
 * An adjustment that also lists the CROS/BiCROS device types it supports.
 */
using System.Collections.Generic;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public interface ICrosBiCrosAdjustment : IAdjustment
    {
        IEnumerable<CrosBiCrosDeviceType> SupportedCrosDeviceTypes { get; }
    }
}
