using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml.Linq;
namespace Fentero.FileDescriptions
{
	/// <summary>
	/// The setup file Setup.xml in the FenteRo folder of the Documents folder. Its settings are
	/// shared, so the static layout members and every document read the same setup.
	/// </summary>
	class SetupMgr
	{
		internal static readonly string Folder=Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal),"FenteRo");
		static readonly string setupPath=Path.Combine(Folder,"Setup.xml");
		static XElement setup;
		internal static string Chosen;
		public SetupMgr()
		{
			Load();
		}
		internal static void Load()
		{
			setup=XElement.Load(setupPath);
		}
		static string Value(string name)
		{
			return setup.Element(name).Attribute("value").Value;
		}
		internal static bool Landscape
		{
			get { return Value("Landscape")=="true"; }
		}
		internal static string Language
		{
			get { return Value("Language"); }
		}
		internal static string DescriptionsFile
		{
			get { return Path.Combine(Folder,Value("Descriptions")); }
		}
		public string FontFile
		{
			get { return Path.Combine(Folder,Value("Font")); }
		}
		public string DataFilePath
		{
			get { return Folder; }
		}
		public string ImagesFolder
		{
			get { return Path.Combine(Folder,Value("Images")); }
		}
		public bool IsLandscape
		{
			get { return Landscape; }
			set { setup.Element("Landscape").SetAttributeValue("value",value?"true":"false"); }
		}
		public bool English
		{
			set { setup.Element("Language").SetAttributeValue("value",value?"English":"Dutch"); }
		}
		/// <summary>
		/// Chooses the file that the console loads: "" is the setup file itself, a menu name
		/// (Setup > Descriptions) the descriptions file.
		/// </summary>
		public void SetupFile(string name)
		{
			Chosen=name==""?setupPath:DescriptionsFile;
		}
		public void SaveSetup()
		{
			setup.Save(setupPath);
		}
		/// <summary>
		/// Adds a setting element, replacing one of the same name.
		/// </summary>
		public void Add(string element)
		{
			XElement elt=XElement.Parse(element);
			setup.Elements(elt.Name).Remove();
			setup.Add(elt);
		}
		static SplitterPanel ConsolePanel(Form form)
		{
			return ((SplitContainer)form.Controls.Find("splitContainer3",true)[0]).Panel2;
		}
		/// <summary>
		/// Portrait is tall, landscape wide; the current document's console goes into its panel.
		/// The form docks both panels of splitContainer3, so they are laid out again at its splitter
		/// distance: the quickzoom view in Panel1, the console in Panel2.
		/// </summary>
		public static void Resize(Form form)
		{
			form.ClientSize=Landscape?new Size(1000,600):new Size(700,800);
			SplitterPanel console=ConsolePanel(form);
			SplitContainer container=(SplitContainer)console.Parent;
			container.Panel1.Dock=container.Panel2.Dock=DockStyle.None;
			console.Controls.Add(hyperManager.Current.Console.Box);
		}
		public static void Remove(Form form)
		{
			ConsolePanel(form).Controls.Clear();
		}
	}
}
