/*
 * Supplies Google Maps info windows from a registry of marker ids. GetInfoWindow returns the
 * registered annotation's own view; for an unregistered marker both methods return null, so the
 * map falls back to its default window.
 */
using System;
using System.Collections.Generic;

using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Views;

namespace AndroidApp
{
	public class FindHearingInfoWindowAdapter : Java.Lang.Object, GoogleMap.IInfoWindowAdapter, IGenericInfoWindowAdapter
	{
		readonly IDictionary<string, IMapAnnotation> _annotationMap = new Dictionary<string, IMapAnnotation> ();

		public void SetId (String id, IMapAnnotation annotation)
		{
			// Dictionary.Add throws if the same marker id is registered twice.
			_annotationMap.Add (id, annotation);
		}

		public View GetInfoContents (Marker p0)
		{
			return null;
		}

		public View GetInfoWindow (Marker p0)
		{
			if (_annotationMap.ContainsKey (p0.Id))
			{
				return _annotationMap [p0.Id].GetAnnotationView ();
			}
			return null;
		}
	}
}
