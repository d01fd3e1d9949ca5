/*
 * Supplies Google Maps info windows for markers, filling a map_info_window layout with each
 * marker's title and snippet.
 */
using System;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Views;
using Android.Widget;
using Java.Lang;
using evlaLio.Audiology;
using evlaLio.Common;
using evlaLio.Logic;

namespace AndroidApp.Views
{
    public class MapInfoWindowAdapter : Java.Lang.Object, GoogleMap.IInfoWindowAdapter, IGenericInfoWindowAdapter
    {
        public void SetId(string id, IMapAnnotation annotation)
        {
        }

        LayoutInflater _inflater;

        public MapInfoWindowAdapter(LayoutInflater inflater)
        {
            _inflater = inflater;
        }

        public View GetInfoContents(Marker p0)
        {
            // A new view is inflated on every call, with no parent.
            var view = _inflater.Inflate(Resource.Layout.map_info_window, null);
            var title = view.FindViewById<TextView>(Resource.Id.map_balloon_title);
            var snippet = view.FindViewById<TextView>(Resource.Id.map_balloon_snippet);

            title.Text = p0.Title;
            snippet.Text = p0.Snippet;

            return view;
        }

        /// <summary>
        /// Returning null makes the map keep its default window frame and ask GetInfoContents for
        /// the inner view.
        /// </summary>
        public View GetInfoWindow(Marker p0)
        {
            return null;
        }
    }
}
