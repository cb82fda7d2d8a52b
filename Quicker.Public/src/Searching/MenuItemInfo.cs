/*
 * Describes one menu entry: its display text, icon and tooltip, an optional command and an
 * arbitrary tag. Child entries use the same type, so the entries form a menu tree.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace Quicker.Public.Searching
{
    public class MenuItemInfo
    {
        public string Icon { get; set; }
        public string Title { get; set; }
        public string Tooltip { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// 用于托管数据
        /// </summary>
        public object Tag { get; set; }

        public ICommand Command { get; set; }

        public IList<MenuItemInfo> SubMenus { get; set; }
    }

}
