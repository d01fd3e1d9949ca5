/*
 * Maps a nullable Boolean onto YesNoUnknown: null becomes Unknown, true becomes Yes and false
 * becomes No.
 */
using System;



namespace Zenrovio.Dormerex.Audiology
{
    public static class YesNoUnknownExtension
    {
        public static YesNoUnknown ToYesNoUnknown(this Boolean? arg)
        {
            if (!arg.HasValue)
            {
                return YesNoUnknown.Unknown;
            }

            if (arg.Value)
            {
                return YesNoUnknown.Yes;
            }

            return YesNoUnknown.No;
        }
    }
}
