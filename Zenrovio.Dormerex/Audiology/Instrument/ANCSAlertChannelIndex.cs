/*
 * Alert channel indices, Generic = 0 then IncomingCall through Email = 5.
 */
namespace Zenrovio.Dormerex.Audiology.Instrument
{
	public enum ANCSAlertChannelIndex
	{
		Generic = 0,    
		IncomingCall,    
		Voicemail,    
		Social,    
		Schedule,    
		Email,
	}
}
