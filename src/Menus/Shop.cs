using System.Linq;
using GTA;
using GTA.Math;
using GTA.Native;
using NativeUI;
using System.Windows.Forms;

namespace FightClubV.Menus
{
    /// <summary>
    /// Builds the shop menu and registers it in Main's menuPool. OnItemSelect indexes follow the
    /// order in which AddItem is called.
    /// </summary>
    public class Shop : Script
    {
        public static UIMenu menu;

        public Shop() // Menu system
        {
            // define a menu. Real simple.

            menu = new UIMenu("", "Fight Club Shop", new System.Drawing.Point(0, -107));
            Main.menuPool.Add(menu);

            // set the menu to only show the header, not the banner.
            menu.SetBannerType(new UIResRectangle(new System.Drawing.Point(0, 0), new System.Drawing.Size(0, 0), System.Drawing.Color.FromArgb(0, 0, 0, 0)));

            // add some items.
            menu.AddItem(new UIMenuItem("Health"));
            menu.AddItem(new UIMenuItem("Weapon"));
            menu.AddItem(new UIMenuItem("Friend"));

            // The price labels are text only. The actual charge is the constant passed to Buy in
            // OnItemSelect, so each price must be changed in both places.
            menu.MenuItems[0].SetRightLabel("$500");
            menu.MenuItems[1].SetRightLabel("$1500");
            menu.MenuItems[2].SetRightLabel("$3000");

            // NativeUI provides events to work with instead of methods that need to be called from within the Tick event.
            menu.OnItemSelect += (sender, item, index) =>
            {
                switch (index)
                {
                    case 0:
                        if (Buy(500)) // If Buy method returns 'true'.
                        {
                            // Bought health is added on top of current health with no upper limit.
                            Game.Player.Character.Health = Game.Player.Character.Health + 25; // Give them 25 health.
                            UI.Notify("Successfully bought health!"); // Prompt success.
                        }
                        else // If Buy method returns 'false'.
                        {
                            UI.Notify("You need $500 to buy health."); // Prompt unsuccess.
                        }
                        break;

                    case 1:
                        // The weapon is one of five melee types chosen uniformly, each with
                        // probability 1/5.
                        if (Buy(1500)) // If Buy method returns 'true'.
                        {
                            int r = Main.rand.Next(1, 6); // Pick a random number between 1 and 5.
                            if (r == 1) // Give them a Knife if 1.
                            {
                                Game.Player.Character.Weapons.Give(WeaponHash.Knife, 0, true, true);
                            }
                            if (r == 2) // Give them a Machete if 2.
                            {
                                Game.Player.Character.Weapons.Give(WeaponHash.Machete, 0, true, true);
                            }
                            if (r == 3) // Give them a Bat if 3.
                            {
                                Game.Player.Character.Weapons.Give(WeaponHash.Bat, 0, true, true);
                            }
                            if (r == 4) // Give them a Bottle if 4.
                            {
                                Game.Player.Character.Weapons.Give(WeaponHash.Bottle, 0, true, true);
                            }
                            if (r == 5) // Give them a Crowbar if 5.
                            {
                                Game.Player.Character.Weapons.Give(WeaponHash.Crowbar, 0, true, true);
                            }
                            UI.Notify("Successfully bought a weapon!"); // Prompt success.
                        }
                        else // If Buy method returns 'false'.
                        {
                            UI.Notify("You need $1500 to buy a weapon."); // Prompt unsuccess.
                        }
                        break;

                    case 2:
                        if (Buy(3000)) // If Buy method returns 'true'.
                        {
                            // The friend spawns with the current enemy health, so later allies are
                            // sturdier.
                            Main.CreateFriend(); // Create a friend.
                            UI.Notify("Successfully bought a friend!"); // Prompt success.
                        }
                        else // If Buy method returns 'false'.
                        {
                            UI.Notify("You need $3000 to buy a friend."); // Prompt unsuccess.
                        }
                        break;
                }
            };

            menu.OnMenuClose += (sender) =>
            {
                menu.RefreshIndex();
            };

            // Refresh all menus to apply changes.
            menu.RefreshIndex();
        }

        /// <summary>
        /// Takes the money only when the balance covers the amount, so the balance never drops
        /// below zero here. For example, 1200 minus 500 leaves 700.
        /// </summary>
        private bool Buy(int amount) // Buy method. Returns 'true' if we have enough money
        {
            if (Main.money >= amount) // If money is more than or equal to the amount we want to buy.
            {
                Main.money = Main.money - amount; // Take the money.
                if (Main.money <= -1) // If we somehow spend more than we have.
                {
                    Main.money = 0; // Set money to 0 just in case.
                }
                return true; // We had enough money so we can buy it.
            }
            return false; // We didnt have enough money.
        }
    }
}
