// Stand-in for TD.SandBar (commercial menus and toolbars, no package): the members the client calls. Items
// are kept in order and raise their events; the bars are plain WinForms controls that draw nothing of their own.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TD.SandBar
{
	public enum AutoToggleType { None, Toggle, Group }

	/// <summary>Space around an item's image and text; its sides are set one by one.</summary>
	public class Padding
	{
		public int Left, Top, Right, Bottom;
	}

	public class ToolbarItemBase : Component
	{
		private bool _bEnabled = true;
		private bool _bVisible = true;

		public string Text { get; set; } = "";
		public string ToolTipText { get; set; } = "";
		public string Name { get; set; } = "";
		public Image Image { get; set; }
		public int ImageIndex { get; set; } = -1;
		public Size IconSize { get; set; }
		public bool BeginGroup { get; set; }
		public object Tag { get; set; }
		public Padding Padding { get; } = new Padding();
		public ContentAlignment TextAlign { get; set; }
		public Rectangle ButtonBounds { get; set; }

		public bool Enabled
		{
			get { return _bEnabled; }
			set { _bEnabled = value; }
		}

		public bool Visible
		{
			get { return _bVisible; }
			set { _bVisible = value; }
		}

		public event EventHandler Activate;

		/// <summary>What a click on the item does: raises Activate when the item is enabled.</summary>
		public virtual void PerformClick()
		{
			if (_bEnabled && Activate != null)
				Activate(this, EventArgs.Empty);
		}
	}

	public class ToolbarItemBaseCollection : CollectionBase
	{
		public ToolbarItemBase this[int index] { get { return (ToolbarItemBase)List[index]; } }
		public int Add(ToolbarItemBase item) { return List.Add(item); }
		public void AddRange(ToolbarItemBase[] items) { foreach (ToolbarItemBase item in items) Add(item); }
		public void Remove(ToolbarItemBase item) { List.Remove(item); }
	}

	public class MenuItemCollection : ToolbarItemBaseCollection
	{
		public new MenuButtonItem this[int index] { get { return (MenuButtonItem)List[index]; } }
	}

	public class ButtonItem : ToolbarItemBase
	{
		public bool Checked { get; set; }
		public AutoToggleType AutoToggle { get; set; }

		public override void PerformClick()
		{
			if (Enabled && AutoToggle != AutoToggleType.None)
				Checked = !Checked;
			base.PerformClick();
		}
	}

	public class MenuPopupEventArgs : EventArgs
	{
		public bool Cancel { get; set; }
	}

	public class MenuItemBase : ToolbarItemBase
	{
		public MenuItemCollection Items { get; } = new MenuItemCollection();
		public bool Checked { get; set; }
		public Icon Icon { get; set; }

		public delegate void BeforePopupEventHandler(object sender, MenuPopupEventArgs e);

		public event BeforePopupEventHandler BeforePopup;

		/// <summary>Opening the menu: its BeforePopup handlers run first and may cancel it; true when it opens.</summary>
		public bool Popup()
		{
			MenuPopupEventArgs e = new MenuPopupEventArgs();
			if (BeforePopup != null)
				BeforePopup(this, e);
			return !e.Cancel;
		}
	}

	public class MenuButtonItem : MenuItemBase
	{
	}

	public class MenuBarItem : MenuItemBase
	{
	}

	public class ContextMenuBarItem : MenuBarItem
	{
	}

	public class DropDownMenuItem : ButtonItem
	{
		public MenuItemCollection Items { get; } = new MenuItemCollection();
	}

	public class ComboBoxItem : ToolbarItemBase
	{
		private ComboBox _ComboBox = new ComboBox();

		/// <summary>
		/// This combo box is never added to any control, so it never appears on screen, unlike a
		/// SandBar ComboBoxItem, which shows its combo box on the bar.
		/// </summary>
		public ComboBox ComboBox { get { return _ComboBox; } }
		public int ControlHeight { get; set; }
		public int MinimumControlWidth { get; set; }
		public ComboBoxStyle DropDownStyle { get { return _ComboBox.DropDownStyle; } set { _ComboBox.DropDownStyle = value; } }
		public ComboBox.ObjectCollection Items { get { return _ComboBox.Items; } }
	}

	public class ToolBarItemEventArgs : EventArgs
	{
		private ToolbarItemBase _Item;

		public ToolBarItemEventArgs(ToolbarItemBase item)
		{
			_Item = item;
		}

		public ToolbarItemBase Item { get { return _Item; } }
	}

	public class ToolBar : Control
	{
		public delegate void ButtonClickEventHandler(object sender, ToolBarItemEventArgs e);

		public ToolbarItemBaseCollection Items { get; } = new ToolbarItemBaseCollection();
		public Guid Guid { get; set; }
		public int DockLine { get; set; }
		public bool Movable { get; set; } = true;
		public bool Resizable { get; set; } = true;
		public bool Tearable { get; set; } = true;
		public bool Closable { get; set; } = true;
		public bool AddRemoveButtonsVisible { get; set; } = true;
		public bool DrawActionsButton { get; set; } = true;
		public bool AllowRightToLeft { get; set; }
		public bool AllowVerticalDock { get; set; } = true;
		public ImageList ImageList { get; set; }
		public Form OwnerForm { get; set; }
		public ToolBarTextAlign TextAlign { get; set; }

		public event ButtonClickEventHandler ButtonClick;

		/// <summary>A click on one of the bar's buttons: the item's Activate, then the bar's ButtonClick.</summary>
		public void PerformClick(ToolbarItemBase item)
		{
			item.PerformClick();
			if (ButtonClick != null)
				ButtonClick(this, new ToolBarItemEventArgs(item));
		}
	}

	public class MenuBar : ToolBar
	{
		private Hashtable _Menus = new Hashtable();

		/// <summary>The context menu a control shows.</summary>
		public void SetSandBarMenu(Control control, ContextMenuBarItem menu)
		{
			// Only records the menu in the table; nothing shows it on a right click, unlike
			// SandBar, where the control then shows this menu as its context menu.
			_Menus[control] = menu;
		}
	}

	public class ToolBarContainer : Panel
	{
		public SandBarManager Manager { get; set; }
		public Guid Guid { get; set; }
	}

	/// <summary>Draws the bars; a subclass changes what its overrides draw.</summary>
	public class RendererBase
	{
		public virtual void DrawActionsButton(Graphics graphics, Rectangle bounds)
		{
			ControlPaint.DrawComboButton(graphics, bounds, ButtonState.Flat);
		}
	}

	public class SandBarManager : Component
	{
		public SandBarManager(IContainer container) { container.Add(this); }

		public Form OwnerForm { get; set; }
		public RendererBase Renderer { get; set; } = new RendererBase();
		public bool EnableContextMenu { get; set; } = true;
	}
}
