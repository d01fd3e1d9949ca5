/*
 * Reports a write to a read-only parameter and keeps its identifier.
 */
using System;

namespace Zenrovio.Dormerex.Engineering.Firmware.Interfaces
{
    /// <summary>
    /// A read-only parameter was set.
    /// </summary>
    public class WriteToReadOnlyException : EngineeringException
    {
        /// <summary>
        /// The message is joined to the identifier with no separator, so "Set failed: " gives "Set
        /// failed: &lt;identifier&gt; is read-only.".
        /// </summary>
        public WriteToReadOnlyException(string message, ParamIdentifier paramId)
            : base(message + paramId.ToString() + " is read-only.")
        {
            ParamId = paramId;
        }

        public ParamIdentifier ParamId { get; private set; }
    }
}
