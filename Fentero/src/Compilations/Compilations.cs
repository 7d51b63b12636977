using System;
using System.Windows.Forms;
using System.IO;
using System.Collections.Generic;
using System.Text;

using System.CodeDom.Compiler;
using Microsoft.CSharp;
using Microsoft.VisualBasic;
using System.Globalization;
using System.Security.Policy;
using System.Xml;
namespace Fentero.Compilations{
	static class Compilations
	{
		#region Classes
		/// <summary>
		/// Defines a menuitem that calls a userdefined function
		/// </summary>
		public class UserEvent{
			private string name;
			private string eventname;
	
			public string Name { get { return name; } }
			public string EventName { get { return eventname; } }
			public UserEvent(string nam,string ev){name=nam; eventname=ev;}
	
		}
		/// <summary>
		/// defines a complete artifact whether executable or dll
		/// </summary>
		public class Compilation{
			private string name;// e.g. ShowCircles.exe
			private string source;// e.g. ShowCircles.cs
			private UserEvent _Event=null;
			private List<string> refs;  // system names, e.g. system.dll
			public UserEvent Event { get { return _Event; } }
			public Compilation(string nam)
			{
				name=nam;
				refs=new List<string>();
				
			}
			public void Addref(string refr)
			{
				refs.Add(refr);
			}
			public void AddSource(string src)
			{
				// A later SourceCode element replaces an earlier one, so only the last is
				// compiled.
				source=src;
			}
			public void AddEvent(string nam,string ev)
			{
				_Event = new UserEvent(nam,ev);
			}
			/// <summary>
			/// False when no source was given; hands out the live reference list rather than a copy.
			/// </summary>
			public bool GetCompile(out string sourceFile,out string exeName,out List<string> refrs)
			{
				sourceFile=source;
				exeName=name;
				refrs=refs;
				return source!=null;
			}
	
		}
		#endregion
		/// <summary>
		/// Compiles an executable giving a filename of code text and a list of references to dlls
		/// the references list may be the full name of a dll, say found on %ProgramFiles%,
		/// or just some file name assuming the dll is in the same directory at runtime
		/// </summary>
		public static bool CompileExecutable(string sourceName,string exeName,
		                                     List<string> refs)
		{
			string appdir=AppDomain.CurrentDomain.BaseDirectory;
			FileInfo fio = new FileInfo(sourceName);
			// Select the code provider based on the input file extension.
			CodeDomProvider provider = null;
			bool Success=false;
			// Determine whether to compile a C# or VB source file (based on file extension)
			if(fio.Extension.ToUpper(CultureInfo.InvariantCulture) == ".CS")
			{
				provider = new CSharpCodeProvider();
			}else if (fio.Extension.ToUpper(CultureInfo.InvariantCulture) == ".VB")
			{
				provider = new VBCodeProvider();
			}else{
				MessageBox.Show("Source file must have a .cs or .vb extension");
			}
			if (provider != null)
			{
				// Configure compiler parameters
				CompilerParameters param = new CompilerParameters();
				// A name without ".exe" builds a library instead of an executable.
				param.GenerateExecutable = exeName.IndexOf(".exe") >= 0;
				param.OutputAssembly = exeName;
				param.GenerateInMemory = false;
				param.TreatWarningsAsErrors = false;
				foreach(string st in refs){
					// A reference found in the application directory is passed with its full path;
					// otherwise the bare name is left for the compiler to resolve.
					if(File.Exists(Path.Combine(appdir,st))) param.ReferencedAssemblies.Add(Path.Combine(appdir,st));
					else param.ReferencedAssemblies.Add(st);
				}
	
				// Invoke compilation
				CompilerResults cr = provider.CompileAssemblyFromFile(param,sourceName);
				string errs="";
				// Return any compilation errors
				if(cr.Errors.Count > 0)
				{
					// Display compilation errors.
					errs+="Errors building "+sourceName+" into "+
						cr.PathToAssembly+"\r\n";
					foreach(CompilerError ce in cr.Errors)
					{
						errs+= ce.ToString() + "\r\n";
					}
				}
				if(errs!="")MessageBox.Show(errs);
				Success = !cr.Errors.HasErrors;
			}
			return Success;
		}
		/// <summary>
		/// Reads a Compilation from XmlTextReader
		/// </summary>
		static Compilation ReadCompilation(XmlTextReader rd)
		{
			Compilation comp=null;
			// Returns null unless the element has a name attribute containing ".exe" or ".dll"
			// after its first character.
			if(rd.Name=="Compilation" && rd.HasAttributes){
				while(rd.MoveToNextAttribute()){
					if(rd.Name=="name"){
						if(rd.Value.IndexOf(".exe")>0 || rd.Value.IndexOf(".dll")>0){
							comp = new Compilation(rd.Value);
						}else{
							MessageBox.Show("Compilation either .exe or .dll");
						}
					}
				}
			}
			if(comp!=null){
				// Reads to the end of this element.
				while(rd.Read() && (rd.NodeType != XmlNodeType.EndElement || rd.Name != "Compilation")){
					switch (rd.NodeType)
					{
						case XmlNodeType.Element:
						{

							switch(rd.Name){
								case "References":
									while (rd.Read() && 
										(rd.NodeType != XmlNodeType.EndElement || rd.Name != "References"))
									{
										if(rd.NodeType == XmlNodeType.Element && rd.Name=="Reference")
										{
											while(rd.MoveToNextAttribute()){
												if(rd.Name=="name"){
													// Names without ".dll" or ".exe" after the first
													// character are skipped without notice.
													if(rd.Value.IndexOf(".dll")>0 || rd.Value.IndexOf(".exe")>0) 
														comp.Addref(rd.Value);
												}
											}
										}
									}
									break;
								case "SourceCode":
									while(rd.MoveToNextAttribute()){
										if(rd.Name=="name"){
											if(rd.Value.IndexOf(".cs")>0 || rd.Value.IndexOf(".vb")>0) comp.AddSource(rd.Value);
										}
									}
									break;
								case "EventDefinition":
									string evn = null;
									string nam = null;
									while(rd.MoveToNextAttribute()){
										if(rd.Name=="name"){
											nam = rd.Value;
										}else if(rd.Name=="event")
										{
											evn = rd.Value;
										}
									}
									if(evn!=null && nam!=null) comp.AddEvent(nam,evn);
									break;
								default: break;
							}
							break; 
						}
					}
				}
			}
			return comp;
		}
		/// <summary>
		/// Runs a compilation, assemblies that are .exe's are executed. For other assemblies a user menu file is written
		/// if an event has been defined
		/// </summary>
		static bool RunCompilation(Compilation comp)
		{
			string source,exe;
			List<string> refrs=new List<string>();
			// returns filename of csharp code, and filename of exe or dll, and a list of assembly files (exe or dll) to link with
			if(comp.GetCompile(out source,out exe,out refrs))
			{
				string dire = Directory.GetCurrentDirectory();
				source = Path.Combine(dire,source);
				// Output goes to a sibling folder found by replacing "Sources" in the working
				// directory with "Executables" or "Assemblies", made when missing; with no
				// "Sources" in the path it stays beside the source.
				if(exe.IndexOf(".exe")>0){
					exe=Path.Combine(dire.Replace(@"Sources",@"Executables"),exe);
				}else{
					exe = Path.Combine(dire.Replace(@"Sources",@"Assemblies"),exe);
				}
				Directory.CreateDirectory(Path.GetDirectoryName(exe));
				if(!File.Exists(source))MessageBox.Show(source+" does not exist");
				else if(CompileExecutable(source,exe,refrs))
				{
					if(exe.IndexOf(".exe")>0){
						try{
							// Create and app domain for the new assembly
							AppDomainSetup domainInfo = new AppDomainSetup();
							domainInfo.ApplicationBase = Environment.CurrentDirectory;
							domainInfo.ConfigurationFile = Environment.CurrentDirectory+"\\ADCreateDomain.exe.config";
							domainInfo.ApplicationName="MyApplication";
							domainInfo.LicenseFile = Environment.CurrentDirectory+"\\license.txt";
							Evidence adevidence = AppDomain.CurrentDomain.Evidence;
							// The executable runs in its own domain with the caller's evidence and
							// is unloaded afterwards; only InvalidOperationException is caught
							// here.
							AppDomain firstAD = AppDomain.CreateDomain("MyDomain", adevidence, domainInfo);
							firstAD.ExecuteAssembly(exe);
							// Unload the AppDomain.
							AppDomain.Unload(firstAD);
						}
						catch( InvalidOperationException invalidEx)
						{
							MessageBox.Show(invalidEx.ToString());
						}
					}else{
						UserEvent ue = comp.Event;
						if(ue!=null){
							// The menu file takes the library's path with ".dll" replaced by
							// ".xml" and holds one UserMenuItem.
							using (XmlTextWriter wr = new XmlTextWriter(exe.Replace(".dll",".xml"),Encoding.Unicode))
							{
								wr.Formatting = Formatting.Indented;
	                                 
								wr.WriteStartDocument();
								wr.WriteStartElement("UserMenu");
								wr.WriteStartElement("UserMenuItem");
								wr.WriteAttributeString("name", ue.Name);
								wr.WriteAttributeString("event", ue.EventName);
								wr.WriteEndElement();
								wr.WriteEndDocument();
							}
						}
						MessageBox.Show("Compilation successfull");
					}
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Gets list of commands to run from xml file
		/// </summary>
		public static bool CompileControl(string xmlFile)
		{
			// Each Compilation element is read and run in document order; a null result from
			// ReadCompilation is skipped. The result tells whether every compilation succeeded.
			bool ok=true;
			using (XmlTextReader r = new XmlTextReader(xmlFile)) 
			{
				// A null resolver stops external entities and DTDs from being fetched while
				// reading the control file.
				r.XmlResolver = null;
				while (r.Read()) 
				{
					switch (r.NodeType) {
						case XmlNodeType.Element:
						{
							switch(r.Name){
								case "Compilation":		
									Compilation comp = ReadCompilation(r); 
									if(comp!=null) ok&=RunCompilation(comp);
									break;
							}
							break;
						}
					}
				}
			}
			return ok;
		}
	}
}
