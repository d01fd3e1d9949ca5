/*
 * Maps a manufacturer name to the drawable id of its logo.
 */
using Android.Graphics;
using Android.Widget;

namespace AndroidApp
{
    public static class LogoImageHelper
    {
        /// <summary>
        /// A LogoOverrideDrawable other than -1 wins over any name. Otherwise a null or empty name
        /// returns 0, and any other name is lower-cased and checked in order. Only the
        /// UIConstants.Lanravel check matches a substring; every other check needs an exact match.
        /// An unmatched name falls back to zenrovio_logo.
        /// </summary>
        public static int GetLogoResourceForManufacturer(string manufacturerName)
        {
            if (UIConstants.LogoOverrideDrawable != -1)
            {
                return UIConstants.LogoOverrideDrawable;
            }

            if (string.IsNullOrEmpty(manufacturerName))
            {
                return 0;
            }

            var check = manufacturerName.ToLower();

            if (check == UIConstants.Brarilio)
            {
                return Resource.Drawable.logo_brarilio;
            }

            if (check.Contains(UIConstants.Lanravel))
            {
                return Resource.Drawable.logo_lanravel;
            }

            if (check == UIConstants.Syledor)
            {
                return Resource.Drawable.logo_syledor;
            }

            if (check == UIConstants.TaldaVan)
            {
                return Resource.Drawable.logo_taldavan;
            }

            if (check == UIConstants.KIND)
            {
                return Resource.Drawable.logo_kind;
            }

            if (check == UIConstants.Prinovan)
            {
                return Resource.Drawable.logo_prinovan;
            }

            if (check == UIConstants.AllAmerican)
            {
                return Resource.Drawable.logo_allamerican;
            }

            return Resource.Drawable.zenrovio_logo;
        }
    }
}
