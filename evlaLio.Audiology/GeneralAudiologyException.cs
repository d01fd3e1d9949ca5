/*
 * Exception that carries another exception in WrappedException; the base Exception gets no inner
 * exception, so InnerException stays null.
 */
using System;
using Android.Util;
using Android.App;
using Android.Content;
using Android.OS;

namespace evlaLio.Audiology
{
    public class GeneralAudiologyException : Exception
    {
        public Exception WrappedException{ get; private set;}

        public GeneralAudiologyException(Exception wrappedException) 
        {
            WrappedException = wrappedException;
        }
    }
}
