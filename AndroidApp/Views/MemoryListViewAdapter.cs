/*
 * Shows each item's ToString in the text view of an inflated row. SetItems swaps the whole list
 * and notifies the view to redraw.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using evlaLio.Data;

namespace AndroidApp.Views
{
	public class MemoryListViewAdapter<T> : BaseAdapter<T> 
	{
		List<T> _items;
		Activity _context;

		public void SetItems(List<T> items)
		{
			_items = items;
			NotifyDataSetChanged ();
		}

		public MemoryListViewAdapter (Activity context, List<T> items) 
		{
			_context = context;
			_items = items;
		}

		public override T this[int position]
		{
			get { return _items[position]; }
		}

		public override int Count
		{
			get { return _items.Count; }
		}

		public override long GetItemId(int position)
		{
			// The id is just the position, so it changes when items shift.
			return position;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			// A recycled row is reused when given; a new one is inflated only otherwise.
			var view = convertView ?? _context.LayoutInflater.Inflate(Resource.Layout.memory_list_item, null);
			view.FindViewById<TextView> (Resource.Id.memory_list_item_textview).Text = _items [position].ToString();
			return view;
		}
	}
}
