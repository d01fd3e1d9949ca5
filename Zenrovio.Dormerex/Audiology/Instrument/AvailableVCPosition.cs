/*
 * Lists the VC position layouts; Undefined is 0 and the others follow from 1 to 12 in declaration
 * order.
 */
namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public enum AvailableVCPosition
    {
        Undefined = 0,
        /// <summary>
        /// Each total is the decrease and increase counts plus one, e.g. 3 + 3 + 1 = 7.
        /// </summary>
        SevenPositions_3Decrease3Increase,
        SixPositions_3Decrease2Increase,
        FivePositions_3Decrease1Increase,
        FourPositions_3Decrease0Increase,
        SixPositions_2Decrease3Increase,
        FivePositions_1Decrease3Increase,
        FourPositions_0Decrease3Increase,
        FivePositions_2Decrease2Increase,
        FourPositions_2Decrease1Increase,
        ThreePositions_2Decrease0Increase,
        FourPositions_1Decrease2Increase,
        ThreePositions_0Decrease2Increase
    }
}
