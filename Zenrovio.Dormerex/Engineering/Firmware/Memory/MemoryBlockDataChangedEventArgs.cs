using System;

namespace Zenrovio.Dormerex.Engineering.Firmware.Memory
{
    /// <summary>
    /// This class holds the start address and the length of the region where
    /// the data changed.  It is used to simplify and limit number of parameters passsed arround
    /// to functions.
    /// </summary>
    public class MemoryBlockDataChangedEventArgs : EventArgs
    {
        private int m_StartAddress;	    //address where change occured
        private int m_Length;	            //length of changed region

        //constructor
        public MemoryBlockDataChangedEventArgs(int wordStartAddress, int length)
        {	
            // Values are stored as given, with no check on sign or size.
            this.StartAddress = wordStartAddress;
            this.Length = length;
        }

        /// <summary>
        /// Tests if the supplied address is in the range of addresses in the changed region.
        /// </summary>
        /// <param name="testAddress">address to test</param>
        /// <returns>true if supplied address is in range</returns>
        public bool IsInRange(int testAddress)
        {
            bool inRange = false;
            // The range is half-open: StartAddress 10 and Length 4 cover 10 to 13, and 14 is
            // outside. A Length of zero or less matches no address.
            if ((testAddress >= this.StartAddress) && (testAddress < this.StartAddress + this.Length))
            {
                inRange = true;
            }
            return inRange;	//valid	
        }

        
        /// <summary>
        /// property setget for StartAddress
        /// </summary>
        public int StartAddress 
        {get{return m_StartAddress;} set{m_StartAddress = value;}}

        /// <summary>
        /// property setget for length of change
        /// </summary>
        public int Length 
        {get{return m_Length;} set{m_Length = value;}}    

    }
}
