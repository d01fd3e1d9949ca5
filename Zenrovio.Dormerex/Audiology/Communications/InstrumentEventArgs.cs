using System;

namespace Zenrovio.Dormerex.Audiology.Communications
{
   #region InstrumentEventArgs
   /// <summary>
   /// Encapsulates reporting instrument operation events to event handlers.
   /// </summary>
   public class InstrumentEventArgs : EventArgs
   {
      /// <summary>
      /// Fields are set once in a constructor and exposed read-only, so handlers cannot alter what
      /// other subscribers see.
      /// </summary>
      private InstrumentOperation           _operation;
      private InstrumentOperationEvent      _event;
      private InstrumentOperationInitiator  _initiator;
      private Side                          _side;
      private Exception                     _error;

      /// <summary>
      /// Construct event args which do not report an error event.
      /// </summary>
      internal InstrumentEventArgs(InstrumentOperation        operation, 
                                   InstrumentOperationEvent   operationEvent,
                                   InstrumentOperationInitiator   initiator,
                                   Side                       side )
      {
         // Error events must go through the other constructor so that an Error event always
         // carries its exception; this one always leaves Error null.
         if (operationEvent == InstrumentOperationEvent.Error)
         {
            throw new ArgumentException("Use other constructor to report an InstrumentOperationEvent.Error.");
         }
         _operation = operation;
         _event = operationEvent;
         _initiator = initiator;
         _side = side;
         _error = null;
      }

      /// <summary>
      /// Construct event args reporting an error event.
      /// </summary>
      internal InstrumentEventArgs(InstrumentOperation        operation, 
                                   InstrumentOperationInitiator   initiator,
                                   Side                       side,
                                   Exception                  error)
      {
         // Event is forced to Error here whatever the caller intends, so an error report never
         // carries a different event value. The error argument is not checked, so Error can still
         // be null.
         _operation = operation;
         _event = InstrumentOperationEvent.Error;
         _initiator = initiator;
         _side = side;
         _error = error;
      }

      /// <summary>
      /// The instrument operation this event is reporting.
      /// </summary>
      public InstrumentOperation InstrumentOperation
      {
          get { return _operation; }
      }

      /// <summary>
      /// The event that occurred in the instrument operation.
      /// </summary>
      public InstrumentOperationEvent Event
      {
         get { return _event; }
      }

      /// <summary>
      /// Identifies whether the event was initiated by the user or internally.
      /// </summary>
      public InstrumentOperationInitiator Initiator
      {
         get { return _initiator; }
      }

      /// <summary>
      /// Identifier for what instrument the operation event is reporting on.
      /// </summary>
      public Side Side
      {
         get {  return _side ;  }
      }

      /// <summary>
      /// In the case of an error event, Error provides the exception thrown.
      /// </summary>
      public Exception Error
      {
         get { return _error; }
      }
    }
    #endregion
}
