using System;
using System.IO;
using System.Xml.Linq;
namespace Fentero.FileDescriptions
{
	/// <summary>
	/// The descriptions file: for each document class an element of its name holding an English
	/// and a Dutch text.
	/// </summary>
	static class DescriptionsMgr
	{
		static XElement descriptions;
		internal static void Load()
		{
			descriptions=XElement.Load(SetupMgr.DescriptionsFile);
		}
		internal static string Text(string name,string language)
		{
			if(descriptions==null)
			{
				Load();
			}
			XElement text=descriptions.Element(name)?.Element(language);
			return text==null?null:text.Value;
		}
		internal static void Set(string name,string language,string text)
		{
			descriptions.Element(name).SetElementValue(language,text);
		}
		/// <summary>
		/// Saves the descriptions; the previous file is kept renamed to .bak.
		/// </summary>
		public static void SaveFile()
		{
			File.Copy(SetupMgr.DescriptionsFile,SetupMgr.DescriptionsFile+".bak",true);
			Update();
		}
		public static void Update()
		{
			descriptions.Save(SetupMgr.DescriptionsFile);
		}
	}
}
