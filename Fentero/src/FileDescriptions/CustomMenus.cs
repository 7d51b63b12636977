using System;
using System.Windows.Forms;
using System.Xml.Linq;
namespace Fentero.FileDescriptions
{
	/// <summary>
	/// Adds the menu items listed in a menu file, e.g. &lt;MenuItem name="Square" click="SquareClick"/&gt;;
	/// click names a public handler of the form that holds the menu.
	/// </summary>
	static class CustomMenus
	{
		public static void MenuLoad(MenuStrip menu,string file)
		{
			Form form=menu.FindForm();
			foreach(XElement elt in XElement.Load(file).Elements("MenuItem"))
			{
				ToolStripMenuItem item=new ToolStripMenuItem(elt.Attribute("name").Value);
				item.Name=elt.Attribute("name").Value;
				item.Click+=(EventHandler)Delegate.CreateDelegate(typeof(EventHandler),form,elt.Attribute("click").Value);
				menu.Items.Add(item);
			}
		}
	}
}
