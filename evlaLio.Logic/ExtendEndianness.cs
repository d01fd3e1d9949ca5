using System;

namespace evlaLio.Logic
{
    public static class ExtendEndianness
    {
        public static Endianness EffectiveEndianness(this Endianness input,Endianness ifTarget=Endianness.TargetPlatform)
        {
            // Default resolves to the byte order of the platform running this code.
            if( Endianness.CurrentPlatform == input )
            {
                if( BitConverter.IsLittleEndian )
                    return Endianness.LittleEndian;
                else
                    return Endianness.BigEndian;
            }
            else if(Endianness.TargetPlatform == input && Endianness.CurrentPlatform != ifTarget)
            {
                return ifTarget;
            }
            return input;
        }

        /// <summary>
        /// Reverses endianness.
        /// </summary>
        /// <param name="input">Endian enum to reverse.</param>
        /// <param name="ifTarget">If <paramref name="input"/> is Endian.TargetPlatform, then 
        /// <paramref name="ifTarget"/> will be used in place of Endian.TargetPlatform.  If this is uspplied,
        /// then it cannot be Endian.TargetPlatform as well.
        /// </param>
        /// <returns>The reversed endianness</returns>
        public static Endianness ReverseEndianness(this Endianness input,Endianness ifTarget=Endianness.TargetPlatform)
        {
            input = EffectiveEndianness( input, ifTarget );

            // TargetPlatform stays after resolution when no replacement is supplied, and then has
            // no fixed order to reverse.
            if(Endianness.TargetPlatform == input )
                throw new InvalidOperationException( "Unable to convert endianness from or to TargetPlatform. TargetPlatform endianness may vary." );
            else if(Endianness.LittleEndian == input )
                return Endianness.BigEndian;
            else
                return Endianness.LittleEndian;
        }
    }
}
