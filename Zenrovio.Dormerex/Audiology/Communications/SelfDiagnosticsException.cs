using System;

namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// Exception thrown when Self-Diagnostic exception occurs.
    /// </summary>
    public class SelfDiagnosticsException : CommunicationsException
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">message</param>
        public SelfDiagnosticsException(string message)
            : base(message)
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">message</param>
        /// <param name="inner">exception</param>
        public SelfDiagnosticsException(string message, Exception inner)
            : base(message, inner)
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="side">side</param>
        /// <param name="message">message</param>
        /// <param name="inner">exception</param>
        public SelfDiagnosticsException(Side side, string message, Exception inner)
            : base(side, message, inner)
        { }
    }

    /// <summary>
    /// Exception thrown when the user cancelled Self-Diagnostics.
    /// </summary>
    public class SelfDiagnosticsCancelException : SelfDiagnosticsException
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">message</param>
        public SelfDiagnosticsCancelException(string message)
            : base(message)
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">message</param>
        /// <param name="inner">exception</param>
        public SelfDiagnosticsCancelException(string message, Exception inner)
            : base(message, inner)
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="side">side</param>
        /// <param name="message">message</param>
        /// <param name="inner">exception</param>
        public SelfDiagnosticsCancelException(Side side, string message, Exception inner)
            : base(side, message, inner)
        { }
    }

    /// <summary>
    /// Exception thrown when Self-Diagnostics fails to complete on one or both sides.
    /// </summary>
    public class SelfDiagnosticsFailException : SelfDiagnosticsException
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">message</param>
        public SelfDiagnosticsFailException(string message)
            : base(message)
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">message</param>
        /// <param name="inner">exception</param>
        public SelfDiagnosticsFailException(string message, Exception inner)
            : base(message, inner)
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="side">side</param>
        /// <param name="message">message</param>
        /// <param name="inner">exception</param>
        public SelfDiagnosticsFailException(Side side, string message, Exception inner)
            : base(side, message, inner)
        { }
    }

    /// <summary>
    /// Exception thrown when Self-Diagnostic is detecting too little or loud noise to run Self-Diagnostics.
    /// </summary>
    public class SelfDiagnosticsTooMuchNoiseException : SelfDiagnosticsException
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">message</param>
        public SelfDiagnosticsTooMuchNoiseException(string message)
            : base(message)
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">message</param>
        /// <param name="inner">exception</param>
        public SelfDiagnosticsTooMuchNoiseException(string message, Exception inner)
            : base(message, inner)
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="side">side</param>
        /// <param name="message">message</param>
        /// <param name="inner">exception</param>
        public SelfDiagnosticsTooMuchNoiseException(Side side, string message, Exception inner)
            : base(side, message, inner)
        { }
    }
}
