/*
 * Turns each entry of a data source into an element built from a template and places those
 * elements in a Canvas created from a XAML string in the constructor. Assigning a source, or
 * changing the filter, StartIndex or ItemCount, clears the Canvas and rebuilds its children; after
 * that, collection change notifications add or remove single elements. Selection goes through the
 * SelectedItem property, whose change callback moves elements between the "Selected" and
 * "Unselected" visual states and raises OnItemSelected. The mDoUpdate flag is shared by the
 * collection and size handlers so that bursts of changes produce one call to UpdateItemLayout,
 * which subclasses override to position the elements.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

using System.Windows.Threading;

namespace ca.talvetec.view.controls
{
	/// <summary>
	/// Generic container that creates one templated element per
	/// item of a data source, with filtering, paging and selection.
	/// </summary>
	///
	public class ItemListRenderer : ControlEx
	{
		/// <summary>
		/// Its change callback clears the old elements, unsubscribes from the old source, builds
		/// elements for the new one and subscribes to it if it raises collection changes.
		/// </summary>
		public static DependencyProperty
			ItemsSourceProperty = DependencyProperty.Register(
				"ItemsSource",
				typeof(System.Collections.IEnumerable),
				typeof(ItemListRenderer),
				new PropertyMetadata(
					new PropertyChangedCallback(
						ItemsSourceChanged)));
		/// <summary>
		/// The filter, StartIndex and ItemCount share one callback that rebuilds every element from
		/// the current source and clears the selection.
		/// </summary>
		public static DependencyProperty
			ItemsSourceFilterProperty = DependencyProperty.Register(
			"ItemsSourceFilter",
			typeof(IDataFilter),
			typeof(ItemListRenderer),
			new PropertyMetadata(
				new PropertyChangedCallback(
					OnDependencyChanged)));
		public static DependencyProperty
			StartIndexProperty = DependencyProperty.Register(
				"StartIndex",
				typeof(int),
				typeof(ItemListRenderer),
				new PropertyMetadata(
					new PropertyChangedCallback(
						OnDependencyChanged)));
		/// <summary>
		/// A value of 0 means no limit on the number of elements; any positive value caps the
		/// container's child count.
		/// </summary>
		public static DependencyProperty
			ItemCountProperty = DependencyProperty.Register(
				"ItemCount",
				typeof(int),
				typeof(ItemListRenderer),
				new PropertyMetadata(
					new PropertyChangedCallback(
						OnDependencyChanged)));
		/// <summary>
		/// Elements are matched to the selected value by reference equality on their DataContext.
		/// </summary>
		public static DependencyProperty
			SelectedItemProperty = DependencyProperty.Register(
				"SelectedItem",
				typeof(object),
				typeof(ItemListRenderer),
				new PropertyMetadata(
					new PropertyChangedCallback(
						SelectedItemChanged)));
		/// <summary>
		/// Defaults to false, so an item is selected on release unless this is set.
		/// </summary>
		public static DependencyProperty
			SelectOnPressProperty = DependencyProperty.Register(
				"SelectOnPress",
				typeof(bool),
				typeof(ItemListRenderer),
				new PropertyMetadata(
					false));

		/// <summary>
		/// Gets or Sets the Data Template for creating a label item.
		/// </summary>
		public DataTemplate ItemTemplate { get; set; }

		/// <summary>
		/// Gets or Sets the items to be used for display.
		/// </summary>
		public System.Collections.IEnumerable ItemsSource
		{
			get
			{
				return (System.Collections.IEnumerable)GetValue(ItemsSourceProperty);
			}
			set
			{
				SetValue(ItemsSourceProperty, value);
			}
		}
		/// <summary>
		/// Gets or Sets the method to filter the data items
		/// </summary>
		public IDataFilter ItemsSourceFilter
		{
			get
			{
				return (IDataFilter)GetValue(ItemsSourceFilterProperty);
			}
			set
			{
				SetValue(ItemsSourceFilterProperty, value);
			}
		}
		/// <summary>
		/// Gets or Sets the starting index in the items source to
		/// start displaying items from.
		/// </summary>
		public int StartIndex
		{
			get
			{
				return (int)GetValue(StartIndexProperty);
			}
			set
			{
				SetValue(StartIndexProperty, value);
			}
		}
		/// <summary>
		/// Gets or Sets the number of items to display.
		/// Items are generated on an as needed basis.
		/// </summary>
		public int ItemCount
		{
			get
			{
				return (int)GetValue(ItemCountProperty);
			}
			set
			{
				SetValue(ItemCountProperty, value);
			}
		}
		/// <summary>
		/// Gets or Sets the selected item.
		/// </summary>
		public object SelectedItem
		{
			get
			{
				return GetValue(SelectedItemProperty);
			}
			set
			{
				SetValue(SelectedItemProperty, value);
			}
		}
		/// <summary>
		/// Gets or Sets whether the item should be selected when the pointer goes down or
		/// goes up.
		/// </summary>
		public bool SelectedOnPress
		{
			get
			{
				return (bool)GetValue(SelectOnPressProperty);
			}
			set
			{
				SetValue(SelectOnPressProperty, value);
			}
		}
		/// <summary>
		/// Event delegate when an item is selected.
		/// </summary>
		public delegate void OnItemSelectedDelegate(object sender, ItemSelectedEventArgs e);
		/// <summary>
		/// Event trigger when an item is selected.
		/// </summary>
		public event OnItemSelectedDelegate OnItemSelected;
		/// <summary>
		/// Event delegate when an item is clicked (down and up within the item).
		/// </summary>
		public delegate void OnItemClickDelegate(object sender, MouseButtonEventArgs e);
		/// <summary>
		/// Event Trigger when an item is clicked (down and up within the item).
		/// </summary>
		public event OnItemClickDelegate OnItemClick;
		/// <summary>
		/// Event delegate when our pointer enters the item.
		/// </summary>
		public delegate void OnItemMouseEnterDelegate(object sender, MouseEventArgs e);
		/// <summary>
		/// Event Trigger when our pointer enters our item.
		/// </summary>
		public event OnItemMouseEnterDelegate OnItemMouseEnter;
		/// <summary>
		/// Event delegate when our pointer leaves the item.
		/// </summary>
		public delegate void OnItemMouseLeaveDelegate(object sender, MouseEventArgs e);
		/// <summary>
		/// Event trigger when our pointer leaves the item.
		/// </summary>
		public event OnItemMouseLeaveDelegate OnItemMouseLeave;

		// The container where we add our labels into.
		protected Panel ItemContainer { get; set; }
		/// <summary>
		/// Gets the elements stored in the item panel.
		/// </summary>
		public UIElementCollection Children
		{
			get
			{
				return ItemContainer.Children;
			}
		}
		/// <summary>
		/// Gets the current number of items in our container.
		/// </summary>
		public int NumItem
		{
			get
			{
				return ItemContainer.Children.Count;
			}
		}
		// Our current item source.

		private System.Collections.IEnumerable mItemSource;
		// Whether a layout update is already pending.
		private bool mDoUpdate;
		/// <summary>
		/// Construct an item list renderer.
		/// </summary>
		public ItemListRenderer()
		{
			// Set default style.
			this.DefaultStyleKey = typeof(ItemListRenderer);
			// The Canvas must be named ItemContainer because OnApplyTemplate looks it up by that
			// name. Calling ApplyTemplate right away sets ItemContainer before any property
			// callback can use it.
			this.Template = (ControlTemplate)XamlReader.Load(
			@"<ControlTemplate xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"" xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml""><Canvas x:Name=""ItemContainer"" /></ControlTemplate>");
			ApplyTemplate();


			// Don't update the layout just yet
			mDoUpdate = false;

			// Our starting trigger.
			this.SizeChanged += OnSizeChanged;
			// Teardown clears the source, selection, subscription and every element so their
			// handlers are detached.
			this.Unloaded += OnUnloaded;
		}

		/// <summary>
		/// Triggered when the items source collection changes; adds or
		/// removes the matching item elements.
		/// </summary>
		protected virtual void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			IDataFilter filter;
			int max;
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					filter = this.ItemsSourceFilter;
					max = this.ItemCount;
					// New elements are appended after the existing ones in the order of
					// e.NewItems, using the filter and the ItemCount cap but not the StartIndex
					// offset. Example: ItemCount 5, four elements shown and three new items that
					// pass: one element is added, the count reaches 5 and the loop stops.
					if(max == 0 || ItemContainer.Children.Count < max)
					{
						foreach(object obj in e.NewItems)
						{
							// Filter returning true excludes an item; only items for which it
							// returns false get an element.
							if (filter == null || (filter != null && filter.Filter(obj) == false))
							{
								ItemContainer.Children.Add(CreateItem(obj));
								if (max != 0 && ItemContainer.Children.Count >= max)
									break;
							}

						}
					}

					break;
				case NotifyCollectionChangedAction.Remove:
					foreach(object obj in e.OldItems)
					{
						// Only the first element whose DataContext is the removed object by
						// reference is removed, then the search moves on to the next old item.
						for (int i = 0; i < ItemContainer.Children.Count; ++i)
						{
							if (((FrameworkElement)ItemContainer.Children[i]).DataContext == obj)
							{
								// The selection is cleared while the element is still in the
								// container, so SelectedItemChanged can still find it and set it
								// to "Unselected".
								if (this.SelectedItem == ((FrameworkElement)ItemContainer.Children[i]).DataContext)
									this.SelectedItem = null;
								RemoveItem((FrameworkElement)ItemContainer.Children[i]);
								break;
							}
						}
					}
					break;
				case NotifyCollectionChangedAction.Reset:
					this.SelectedItem = null;
					// Removing from the end keeps the indexes of the remaining children stable
					// while the loop runs.
					while (ItemContainer.Children.Count > 0)
					{
						RemoveItem((FrameworkElement)ItemContainer.Children[ItemContainer.Children.Count-1]);
					}
					break;
			}

			// Layout runs later on the dispatcher, so several collection changes before that turn
			// cause one UpdateItemLayout call. If a pass is already pending, this change relies on
			// it.
			if (this.mDoUpdate == false)
			{
				mDoUpdate = true;
				Dispatcher.BeginInvoke(() =>
				{
					this.UpdateItemLayout();
					mDoUpdate = false;
				});
			}
		}
		/// <summary>
		/// Item clicked on with mouse (or tapped)
		/// </summary>
		private void OnItemMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// OnItemClick is raised on button down, before any selection change.
			if (this.OnItemClick != null)
				this.OnItemClick(sender, e);
			if (this.SelectedOnPress == true)
			{
				FrameworkElement element = (FrameworkElement)sender;
				// The comparison skips the assignment when this item is already selected.
				if (element.DataContext != this.SelectedItem)
					this.SelectedItem = element.DataContext;
			}
		}
		/// <summary>
		/// Item released with mouse (or touch).
		/// </summary>
		private void OnItemMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			FrameworkElement element = (FrameworkElement)sender;

			// With SelectOnPress false, selection follows the release over the element.
			if (this.SelectedOnPress == false)
			{
				if (element.DataContext != this.SelectedItem)
					this.SelectedItem = element.DataContext;
			}
		}
		/// <summary>
		/// Mouse (or touch) goes over the item.
		/// </summary>
		private void OnMouseEnterItem(object sender, MouseEventArgs e)
		{
			if (this.OnItemMouseEnter != null)
				this.OnItemMouseEnter(sender, e);
		}
		/// <summary>
		/// Mouse (or touch) leaves the item.
		/// </summary>
		private void OnMouseLeaveItem(object sender, MouseEventArgs e)
		{
			if (this.OnItemMouseLeave != null)
				this.OnItemMouseLeave(sender, e);
		}

		/// <summary>
		/// Triggered when the size (actual width/height) changes.
		/// </summary>
		private void OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			// Both the control's and every item's SizeChanged events come here. Layout runs at
			// once, and the flag stays set until the next dispatcher turn, so size changes caused
			// by that layout don't start another pass and a collection change in that window
			// schedules no pass of its own.
			if (mDoUpdate == false)
			{
				mDoUpdate = true;
				UpdateItemLayout();
				Dispatcher.BeginInvoke(() =>
				{
					mDoUpdate = false;
				});
			}
		}
		/// <summary>
		/// Triggered when our object is being removed from the system.
		/// </summary>
		private void OnUnloaded(object sender, RoutedEventArgs e)
		{
			// unhook all our labels.
			// remove all our labels.
			ItemsSource = null;
			// Clearing ItemsSource above already ran ItemsSourceChanged, which removes the
			// elements, unsubscribes and clears mItemSource, so the unsubscribe below finds
			// nothing left to do.
			SelectedItem = null;
			if (mItemSource != null && mItemSource is System.Collections.Specialized.INotifyCollectionChanged)
			{
				// Make sure we hooked up the event...
				((INotifyCollectionChanged)mItemSource).CollectionChanged -= OnCollectionChanged;
			}
			while (ItemContainer.Children.Count > 0)
			{
				RemoveItem((FrameworkElement)ItemContainer.Children[ItemContainer.Children.Count - 1]);
			}
		}

		/// <summary>
		/// Static event trigger when our items source changes.
		/// </summary>
		private static void ItemsSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			// Steps run in a fixed order: clear old elements and selection, unsubscribe from the
			// previous source, build from the new source, subscribe, then lay out. mItemSource
			// takes the new value, null included.
			ItemListRenderer render = (ItemListRenderer)sender;

			// A new item source was assigned!
			// clear the old item.
			if (e.OldValue != null)
			{
				while (render.ItemContainer.Children.Count > 0)
				{
					render.RemoveItem((FrameworkElement)render.ItemContainer.Children[render.ItemContainer.Children.Count - 1]);
				}
				render.SelectedItem = null;
			}
			// Remove old subscription..
			if (render.mItemSource != null && render.mItemSource is System.Collections.Specialized.INotifyCollectionChanged)
			{
				((System.Collections.Specialized.INotifyCollectionChanged)render.mItemSource).CollectionChanged -= render.OnCollectionChanged;
			}
			// Set new item source
			render.mItemSource =(System.Collections.IEnumerable)e.NewValue;
			if (e.NewValue != null)
			{
				IDataFilter filter = render.ItemsSourceFilter;
				// index counts only items that pass the filter, so StartIndex skips filtered
				// positions. Example: source a,b,c,d,e,f, filter excludes c, StartIndex 2,
				// ItemCount 3: passing items a,b,d,e,f get indexes 0 to 4, elements are made for
				// d, e and f, and the loop stops at three.
				int startIndex = render.StartIndex;
				int max = render.ItemCount;
				int index = 0;
				if (max == 0 || render.ItemContainer.Children.Count < max)
				{
					foreach (object obj in render.mItemSource)
					{
						if (filter == null || (filter != null && filter.Filter(obj) == false))
						{
							if (index >= startIndex)
							{
								render.ItemContainer.Children.Add(render.CreateItem(obj));
								if (max != 0 && render.ItemContainer.Children.Count >= max)
									break;
							}
							index++;
						}
					}
				}
				// Make sure we hooked up to any updates...
				if (render.mItemSource is System.Collections.Specialized.INotifyCollectionChanged)
				{
					((INotifyCollectionChanged)render.mItemSource).CollectionChanged += render.OnCollectionChanged;
				}
			}
			// Unlike collection changes, a new source is laid out synchronously.
			render.UpdateItemLayout();
		}
		/// <summary>
		/// Static event trigger when our selected item changes.
		/// </summary>
		private static void SelectedItemChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			ItemListRenderer render = (ItemListRenderer)sender;

			// Unselect the previously selected item.
			if (e.OldValue != null)
			{
				// Only elements that are Controls can change visual state; the item template has
				// to define "Selected" and "Unselected" states for highlighting to show.
				FrameworkElement element = render.FindChild(e.OldValue);
				if (element is Control)
					VisualStateManager.GoToState((Control)element, "Unselected", true);
			}
			// Select the new item
			if (e.NewValue != null)
			{
				FrameworkElement element = render.FindChild(e.NewValue);
				if (element is Control)
					VisualStateManager.GoToState((Control)element, "Selected", true);
			}
			// Event trigger
			if (render.OnItemSelected != null)
				render.OnItemSelected(render, new ItemSelectedEventArgs(e.NewValue, e.OldValue));
		}

		/// <summary>
		/// Common dependency changed event trigger.
		/// </summary>
		private static void OnDependencyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			// Nothing happens until a source has been assigned. A rebuild clears the selection, so
			// OnItemSelected fires with a null new value if something was selected.
			ItemListRenderer render = (ItemListRenderer)sender;
			if (render.mItemSource != null)
			{
				while (render.ItemContainer.Children.Count > 0)
				{
					render.RemoveItem((FrameworkElement)render.ItemContainer.Children[render.ItemContainer.Children.Count - 1]);
				}
				render.SelectedItem = null;
				IDataFilter filter = render.ItemsSourceFilter;
				int startIndex = render.StartIndex;
				int max = render.ItemCount;
				int index = 0;
				// This is the same filter, offset and cap walk as in ItemsSourceChanged; no
				// UpdateItemLayout call follows it here.
				if (max == 0 || render.ItemContainer.Children.Count < max)
				{
					foreach (object obj in render.mItemSource)
					{
						if (filter == null || (filter != null && filter.Filter(obj) == false))
						{
							if (index >= startIndex)
							{
								render.ItemContainer.Children.Add(render.CreateItem(obj));
								if (max != 0 && render.ItemContainer.Children.Count >= max)
									break;
							}
							index++;
						}
					}
				}
			}
		}
		/// <summary>
		/// Called when our template is being applied.
		/// Must retrieve our template inner custom component
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// Children below is the same collection as ItemContainer.Children. When this runs from
			// the constructor, no source is set yet, so nothing is built.
			ItemContainer = (System.Windows.Controls.Panel)GetTemplateChild("ItemContainer");
			if (ItemContainer != null)
			{
				if (this.mItemSource != null)
				{
					IDataFilter filter = ItemsSourceFilter;
					int startIndex = StartIndex;
					int max = ItemCount;
					int index = 0;
					if (max == 0 || Children.Count < max)
					{
						foreach (object obj in mItemSource)
						{
							if (filter == null || (filter != null && filter.Filter(obj) == false))
							{
								if (index >= startIndex)
								{
									Children.Add(CreateItem(obj));
									if (max != 0 && Children.Count >= max)
										break;
								}
								index++;
							}
						}
						// This is the framework's measure and arrange pass, not UpdateItemLayout.
						UpdateLayout();
					}
				}
			}
		}

		/// <summary>
		/// Method that constructs a UI Element item.
		/// Override to provide an item implemenation different
		/// from the itemdatatemplate.
		/// </summary>
		protected virtual FrameworkElement CreateItem(object data)
		{
			// ItemTemplate must be set before any element is built, and the template's root must
			// be a FrameworkElement for the cast. Each call creates a new element tree.
			FrameworkElement element = (FrameworkElement)ItemTemplate.LoadContent();
			element.DataContext = data;
			element.MouseEnter += OnMouseEnterItem;
			element.MouseLeave += OnMouseLeaveItem;
			element.MouseLeftButtonDown += OnItemMouseLeftButtonDown;
			element.MouseLeftButtonUp += OnItemMouseLeftButtonUp;
			// Hooking the item's SizeChanged means an item that resizes triggers a layout pass for
			// the whole list.
			element.SizeChanged += OnSizeChanged;
			return element;
		}
		/// <summary>
		/// Method that removes a UI Element - it's events
		/// are unhooked.
		/// </summary>
		protected virtual void RemoveItem(FrameworkElement element)
		{
			// These are exactly the five handlers CreateItem attaches. An override of either
			// method should keep the two in step so no element stays hooked to this control after
			// removal.
			element.MouseEnter -= OnMouseEnterItem;
			element.MouseLeave -= OnMouseLeaveItem;
			element.MouseLeftButtonDown -= OnItemMouseLeftButtonDown;
			element.MouseLeftButtonUp -= OnItemMouseLeftButtonUp;
			element.SizeChanged -= OnSizeChanged;
			ItemContainer.Children.Remove(element);
		}
		/// <summary>
		/// Updates the layout of all our item elements.
		/// Does nothing here; override to position the items.
		/// </summary>
		public virtual void UpdateItemLayout()
		{
		}
		/// <summary>
		/// Finds the element that was generated with the specified data.
		/// </summary>
		public FrameworkElement FindChild(object data)
		{
			// This is a linear scan that returns the first element whose DataContext is the same
			// reference as data, or null if none is found.
			for (int i = 0; i < ItemContainer.Children.Count; ++i)
			{
				if (((FrameworkElement)ItemContainer.Children[i]).DataContext == data)
				{
					return (FrameworkElement)ItemContainer.Children[i];
				}
			}
			return null;
		}
	}
}
