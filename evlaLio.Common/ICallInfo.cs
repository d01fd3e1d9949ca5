/*
 * Phone call state queries, plus a method to reset that state.
 */
namespace evlaLio.Common
{
	public interface ICallInfo
	{
      bool IsCallConnected();
		bool IsIncomingCall();
		bool DidCallDisconnect();
	   void ResetCallState();
	}
}
