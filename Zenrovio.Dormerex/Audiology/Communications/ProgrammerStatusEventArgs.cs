using System;

namespace Zenrovio.Dormerex.Audiology.Communications
{
   #region ProgrammerStatusEventArgs
   /// <summary>
   /// Simple EventArgs class for reporting status changes and errors of the programming machine.
   /// </summary>
   public class ProgrammerStatusEventArgs : EventArgs
   {
      /// <summary>
      /// New status the programming machine assumed.
      /// </summary>
      public readonly ProgrammerStatus    ProgrammerStatus;
      /// <summary>
      /// Descriptive reference to the programmer
      /// </summary>
      public readonly string              ProgrammerHandle;
      /// <summary>
      /// Error encountered in acquiring the new status. Null upon success.
      /// </summary>
      public readonly Exception           Error;

      /// <summary>
      /// Constructor for new ProgrammerStatusEventArgs objects.
      /// </summary>
      /// <param name="ex">Error encountered when acquiring the status. Null if there isn't one.</param>
      public ProgrammerStatusEventArgs( string programmerHandle, ProgrammerStatus status, Exception ex )
      {
         // All three values are stored exactly as given, with no validation, so ProgrammerHandle
         // may be null or empty.
         ProgrammerHandle                         = programmerHandle ;
         this.ProgrammerStatus                    = status;
         // Null means the status change succeeded; a non-null Error still comes with whatever
         // ProgrammerStatus the caller supplied.
         Error                                    = ex;
      }
   }
   #endregion
}
