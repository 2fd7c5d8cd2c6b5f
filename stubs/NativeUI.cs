// Small working replacement for NativeUI, with only the members that the scripts call: menus that
// take the game's controls of this frame and draw to what the player sees.
using System;
using System.Collections.Generic;
using System.Drawing;
using GTA;

namespace NativeUI
{
    public delegate void ItemSelectEvent(UIMenu sender, UIMenuItem selectedItem, int index);
    public delegate void MenuCloseEvent(UIMenu sender);

    /// <summary>
    /// Keeps the menus and, each frame, takes the input of each visible menu and draws it.
    /// </summary>
    public class MenuPool
    {
        private readonly List<UIMenu> menus = new List<UIMenu>();

        public void Add(UIMenu menu)
        {
            menus.Add(menu);
        }

        public void ProcessMenus()
        {
            foreach (UIMenu menu in menus)
            {
                menu.ProcessControl();
                menu.Draw();
            }
        }
    }

    /// <summary>
    /// A menu of items in the order they were added, with one item selected.
    /// </summary>
    public class UIMenu
    {
        private readonly string subtitle;
        private int index;
        private int drawnIndex = -1; // The selection last drawn; -1 until the menu is drawn again.
        private bool visible;

        public readonly List<UIMenuItem> MenuItems = new List<UIMenuItem>();

        public event ItemSelectEvent OnItemSelect;
        public event MenuCloseEvent OnMenuClose;

        public UIMenu(string title, string subtitle, Point offset)
        {
            this.subtitle = subtitle;
        }

        public bool Visible
        {
            get { return visible; }
            set
            {
                visible = value;
                drawnIndex = -1; // Drawn anew when it opens.
            }
        }

        public void SetBannerType(UIResRectangle rectangle)
        {
            // The banner is a plain rectangle, which the console does not draw.
        }

        public void AddItem(UIMenuItem item)
        {
            MenuItems.Add(item);
        }

        public void RefreshIndex()
        {
            index = 0;
        }

        internal void ProcessControl()
        {
            if (!Visible || MenuItems.Count == 0)
            {
                return;
            }
            if (Game.IsControlJustPressed(0, GTA.Control.FrontendDown))
            {
                index = (index + 1) % MenuItems.Count; // Wraps to the first item.
            }
            if (Game.IsControlJustPressed(0, GTA.Control.FrontendUp))
            {
                index = (index + MenuItems.Count - 1) % MenuItems.Count; // Wraps to the last item.
            }
            if (Game.IsControlJustPressed(0, GTA.Control.FrontendAccept))
            {
                OnItemSelect?.Invoke(this, MenuItems[index], index);
            }
            if (Game.IsControlJustPressed(0, GTA.Control.FrontendCancel))
            {
                Visible = false;
                OnMenuClose?.Invoke(this);
            }
        }

        internal void Draw()
        {
            if (!Visible || drawnIndex == index) // Drawn when it opens and when its selection changes.
            {
                return;
            }
            drawnIndex = index;
            Console.WriteLine("menu: " + subtitle);
            for (int i = 0; i < MenuItems.Count; i++)
            {
                Console.WriteLine((i == index ? "  > " : "    ") + MenuItems[i].Text + "  " + MenuItems[i].RightLabel);
            }
        }
    }

    /// <summary>
    /// An item of a menu, with a label on its right.
    /// </summary>
    public class UIMenuItem
    {
        public readonly string Text;
        public string RightLabel = "";

        public UIMenuItem(string text)
        {
            Text = text;
        }

        public void SetRightLabel(string text)
        {
            RightLabel = text;
        }
    }

    /// <summary>
    /// A plain rectangle, used as the menu's banner.
    /// </summary>
    public class UIResRectangle
    {
        public UIResRectangle(Point position, Size size, Color color)
        {
        }
    }
}
