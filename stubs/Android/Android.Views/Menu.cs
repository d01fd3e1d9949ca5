// Stands in for Android.Views IMenu, IMenuItem and ISubMenu: the options menu an activity and its
// fragments build, kept as a list of items.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics.Drawables;
using Android.Runtime;

namespace Android.Views
{
	[Flags]
	public enum ShowAsAction
	{
		Never = 0,
		IfRoom = 1,
		Always = 2,
		WithText = 4,
		CollapseActionView = 8
	}

	public interface IMenuItem : IJavaObject
	{
		int ItemId { get; }
		int GroupId { get; }
		int Order { get; }
		Java.Lang.ICharSequence TitleFormatted { get; }
		bool IsVisible { get; }
		bool IsEnabled { get; }
		bool IsCheckable { get; }
		bool IsChecked { get; }
		bool HasSubMenu { get; }
		ISubMenu SubMenu { get; }
		View ActionView { get; }
		IMenuItem SetTitle(Java.Lang.ICharSequence title);
		IMenuItem SetTitle(int title);
		IMenuItem SetVisible(bool visible);
		IMenuItem SetEnabled(bool enabled);
		IMenuItem SetCheckable(bool checkable);
		IMenuItem SetChecked(bool isChecked);
		IMenuItem SetIcon(int iconRes);
		IMenuItem SetIcon(Drawable icon);
		IMenuItem SetActionView(View view);
		void SetShowAsAction(ShowAsAction actionEnum);
	}

	public interface IMenu : IJavaObject
	{
		IMenuItem Add(Java.Lang.ICharSequence title);
		IMenuItem Add(int titleRes);
		IMenuItem Add(int groupId, int itemId, int order, Java.Lang.ICharSequence title);
		IMenuItem Add(int groupId, int itemId, int order, int titleRes);
		ISubMenu AddSubMenu(Java.Lang.ICharSequence title);
		IMenuItem FindItem(int id);
		IMenuItem GetItem(int index);
		int Size();
		bool HasVisibleItems { get; }
		void Clear();
		void RemoveItem(int id);
		void SetGroupVisible(int group, bool visible);
		void SetGroupEnabled(int group, bool enabled);
	}

	public interface ISubMenu : IMenu
	{
		IMenuItem Item { get; }
	}

	public static class IMenuExtensions
	{
		public static IMenuItem Add(this IMenu menu, string title) { return menu.Add(new Java.Lang.String(title)); }
		public static IMenuItem Add(this IMenu menu, int groupId, int itemId, int order, string title) { return menu.Add(groupId, itemId, order, new Java.Lang.String(title)); }
	}

	public static class IMenuItemExtensions
	{
		public static IMenuItem SetTitle(this IMenuItem item, string title) { return item.SetTitle(new Java.Lang.String(title)); }
	}

	internal class MenuImpl : Java.Lang.Object, IMenu
	{
		readonly List<MenuItemImpl> _items = new List<MenuItemImpl>();

		public IMenuItem Add(Java.Lang.ICharSequence title) { return Add(0, 0, 0, title); }
		public IMenuItem Add(int titleRes) { return Add(0, 0, 0, titleRes); }
		public IMenuItem Add(int groupId, int itemId, int order, int titleRes) { return Add(groupId, itemId, order, new Java.Lang.String(Android.App.ActivityThread.AppContext.GetString(titleRes))); }

		public IMenuItem Add(int groupId, int itemId, int order, Java.Lang.ICharSequence title)
		{
			var item = new MenuItemImpl(itemId, groupId, order) { Title = title };
			int i = 0;
			while (i < _items.Count && _items[i].Order <= order)
				i++;
			_items.Insert(i, item);
			return item;
		}

		public ISubMenu AddSubMenu(Java.Lang.ICharSequence title)
		{
			var item = (MenuItemImpl)Add(title);
			item.Sub = new SubMenuImpl(item);
			return item.Sub;
		}

		/// <summary>Finds an item here or in a sub menu.</summary>
		public IMenuItem FindItem(int id)
		{
			foreach (var item in _items)
			{
				if (item.ItemId == id)
					return item;
				var inner = item.Sub?.FindItem(id);
				if (inner != null)
					return inner;
			}
			return null;
		}

		public IMenuItem GetItem(int index) { return _items[index]; }
		public int Size() { return _items.Count; }
		public bool HasVisibleItems { get { return _items.Any(i => i.IsVisible); } }
		public void Clear() { _items.Clear(); }
		public void RemoveItem(int id) { _items.RemoveAll(i => i.ItemId == id); }
		public void SetGroupVisible(int group, bool visible) { foreach (var i in _items.Where(i => i.GroupId == group)) i.SetVisible(visible); }
		public void SetGroupEnabled(int group, bool enabled) { foreach (var i in _items.Where(i => i.GroupId == group)) i.SetEnabled(enabled); }
		internal IEnumerable<MenuItemImpl> Items { get { return _items; } }
	}

	internal sealed class SubMenuImpl : MenuImpl, ISubMenu
	{
		public SubMenuImpl(MenuItemImpl item) { Item = item; }
		public IMenuItem Item { get; }
	}

	internal sealed class MenuItemImpl : Java.Lang.Object, IMenuItem
	{
		public MenuItemImpl(int itemId, int groupId, int order) { ItemId = itemId; GroupId = groupId; Order = order; }

		internal Java.Lang.ICharSequence Title;
		internal SubMenuImpl Sub;

		public int ItemId { get; }
		public int GroupId { get; }
		public int Order { get; }
		public Java.Lang.ICharSequence TitleFormatted { get { return Title; } }
		public bool IsVisible { get; private set; } = true;
		public bool IsEnabled { get; private set; } = true;
		public bool IsCheckable { get; private set; }
		public bool IsChecked { get; private set; }
		public bool HasSubMenu { get { return Sub != null; } }
		public ISubMenu SubMenu { get { return Sub; } }
		public View ActionView { get; private set; }
		public IMenuItem SetTitle(Java.Lang.ICharSequence title) { Title = title; return this; }
		public IMenuItem SetTitle(int title) { Title = new Java.Lang.String(Android.App.ActivityThread.AppContext.GetString(title)); return this; }
		public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
		public IMenuItem SetEnabled(bool enabled) { IsEnabled = enabled; return this; }
		public IMenuItem SetCheckable(bool checkable) { IsCheckable = checkable; return this; }
		public IMenuItem SetChecked(bool isChecked) { IsChecked = isChecked; return this; }
		/// <summary>
		/// The icon is dropped in this stub, unlike Android, where the item keeps it and GetIcon
		/// gives it back; the drawable overload below drops it too.
		/// </summary>
		public IMenuItem SetIcon(int iconRes) { return this; }
		public IMenuItem SetIcon(Drawable icon) { return this; }
		public IMenuItem SetActionView(View view) { ActionView = view; return this; }
		/// <summary>
		/// Ignored in this stub; Android uses these flags to decide whether the item shows in the
		/// action bar or in the overflow menu.
		/// </summary>
		public void SetShowAsAction(ShowAsAction actionEnum) { }
	}
}
