using System;
namespace Fentero.FileDescriptions
{
	/// <summary>
	/// The images folder (lp) and the folder of the cube files (cv).
	/// </summary>
	static class FilePath
	{
		public static string lp;
		public static string cv;
	}
	static class hypercube
	{
		public static string ImagePath;
	}
	/// <summary>
	/// A text change: the old text, the question to ask about it, and the new text.
	/// </summary>
	class TextChangedEventArgs:EventArgs
	{
		public string OldText;
		public string Prompt;
		public string NewText;
		public TextChangedEventArgs(string oldtext,string prompt,string newtext)
		{
			OldText=oldtext;
			Prompt=prompt;
			NewText=newtext;
		}
	}
}
