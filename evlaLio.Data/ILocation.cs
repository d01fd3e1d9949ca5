/*
 * Describes where a hearing aid side was last known, with coordinates stored as strings and the
 * disconnection time.
 */
using System;
using evlaLio.Common;

namespace evlaLio.Data
{
    public interface ILocation
    {
        Side AidSide { get; set; }
        LocationKey KeyLocation { get; set; }
        string Longitude { get; set; }
        string Latitude { get; set; }
        DateTime DisconnectDateTime { get; set; }
    }
}
