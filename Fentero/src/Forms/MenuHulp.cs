using System;
using System.Xml;
using System.Collections.Generic;
using System.Windows.Forms;
namespace Fentero.Forms
{
	/// <summary>
	/// Loads optional menu entries from XML files that sit beside the program, one entry per file.
	/// </summary>
	class MenuHulp
	{
		public class UserAssembly
		{
			string menu;
			string assembly;
			string evnt;
			/// <summary>
			/// Pairs a menu name with the DLL path and the method name to call when that menu item
			/// is clicked.
			/// </summary>
			public UserAssembly(string mnu ,string asm ,string ev)   // only called when allright , need not bool function
			{
				menu=mnu;
				assembly=asm;
				evnt=ev;
			}
			public bool IsMenuItem(string itm, out string asm, out string ev)
			{
				if(menu==itm)
				{
					asm=assembly;
					ev=evnt;
					return true;
				}
				asm=null;
				ev=null;
				return false;
			}
		}
		public static List<UserAssembly> UserAssemblies;
		/// <summary>
		/// Scans the whole file; if several UserMenuItem elements occur, the last name and event
		/// attributes win. An entry is only recorded when both attributes are found. The DLL path
		/// is the XML path with its extension changed to ".dll".
		/// </summary>
		public static bool UserMenuItem(string file ,out string mnu ,out string ev)
		{
			mnu=null;
			ev=null;			
			using(XmlTextReader reader=new XmlTextReader(file))
			{
				// With a null resolver, external entities and DTDs in the XML are not fetched.
				reader.XmlResolver=null;
				while(reader.Read())
				if(reader.NodeType==XmlNodeType.Element && reader.Name=="UserMenuItem")  // no children
				{
					while(reader.MoveToNextAttribute())
					{
						if(reader.Name=="name")
						{
							mnu=reader.Value;
						}
						else if(reader.Name=="event")
						{
							ev=reader.Value;
						}
					}
				}
			}
			if(mnu!=null && ev!=null)
			{
				if(UserAssemblies==null)
				{
					UserAssemblies = new List<UserAssembly>();
				}
				UserAssemblies.Add(new UserAssembly(mnu,System.IO.Path.ChangeExtension(file,".dll"),ev));
			}
			return(mnu!=null && ev!=null);
		}
	}
}
