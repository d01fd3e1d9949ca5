/*
 * Lets a user control be switched to or from acting like DRVC.
 */
namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public interface IUserControlFunctionLikeDRVC
    {
        void FunctionLikeDRVC(bool enable);
    }
}
