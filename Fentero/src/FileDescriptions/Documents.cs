/*
 * Declares the documents as subclasses of hyperManager that only pass on their console caption.
 * hyperManager finds each description by GetType().Name, so the class name, case included, is the
 * element name in the descriptions file: XElement.Element matches names exactly, and a renamed
 * class gets a null description until the file is changed to match. The partial classes get their
 * overrides in Documents.Tools.cs; the others keep hyperManager's ConsoleBox and CreateHypercube.
 */
namespace Fentero.FileDescriptions
{
	// The documents of Files > Open and of Tools; each shows its own description.
	partial class Hypercalculator:hyperManager { public Hypercalculator(string consolecaption):base(consolecaption) { } }
	/// <summary>
	/// The lower-case "hy" is part of the key: the descriptions file needs an element named
	/// hyCellCenter exactly.
	/// </summary>
	class hyCellCenter:hyperManager { public hyCellCenter(string consolecaption):base(consolecaption) { } }
	/// <summary>
	/// Without overrides, ConsoleBox only makes this document current and clears the matrix panel,
	/// and CreateHypercube asks NamedProductionControl for a cube.
	/// </summary>
	class Hypermagicsquarecubed:hyperManager { public Hypermagicsquarecubed(string consolecaption):base(consolecaption) { } }
	class Hyperdecidigits:hyperManager { public Hyperdecidigits(string consolecaption):base(consolecaption) { } }
	class Hyperdecoduck:hyperManager { public Hyperdecoduck(string consolecaption):base(consolecaption) { } }
	class Hyperdecosquare:hyperManager { public Hyperdecosquare(string consolecaption):base(consolecaption) { } }
	class HyperpandiagonalSquare:hyperManager { public HyperpandiagonalSquare(string consolecaption):base(consolecaption) { } }
	class Hyperpanmagicsquare:hyperManager { public Hyperpanmagicsquare(string consolecaption):base(consolecaption) { } }
	class Hyperhexagonal:hyperManager { public Hyperhexagonal(string consolecaption):base(consolecaption) { } }
	/// <summary>
	/// FenteRotructures and FenteRotructure below differ by one letter and are separate keys; only
	/// the singular one is partial and opens cube files.
	/// </summary>
	class FenteRotructures:hyperManager { public FenteRotructures(string consolecaption):base(consolecaption) { } }
	partial class FenteRotructure:hyperManager { public FenteRotructure(string consolecaption):base(consolecaption) { } }
	/// <summary>
	/// Constructing a document shows its description at once through ShowNormal, which loads the
	/// descriptions file on first use, so the setup must name an existing file before the first
	/// document is made.
	/// </summary>
	class Hypergridmagic:hyperManager { public Hypergridmagic(string consolecaption):base(consolecaption) { } }
	class Hyperkoreansquare:hyperManager { public Hyperkoreansquare(string consolecaption):base(consolecaption) { } }
	partial class HyperLatinSquare:hyperManager { public HyperLatinSquare(string consolecaption):base(consolecaption) { } }
	class Hypermagicdie:hyperManager { public Hypermagicdie(string consolecaption):base(consolecaption) { } }
	class Hypermagicmatrix:hyperManager { public Hypermagicmatrix(string consolecaption):base(consolecaption) { } }
	class Hyperparagon:hyperManager { public Hyperparagon(string consolecaption):base(consolecaption) { } }
	/// <summary>
	/// Each document owns its own console box named by its caption; SetupMgr.Resize puts the
	/// current document's box into the console panel.
	/// </summary>
	class Hypermagicsquare:hyperManager { public Hypermagicsquare(string consolecaption):base(consolecaption) { } }
	class hyMagicStar:hyperManager { public hyMagicStar(string consolecaption):base(consolecaption) { } }
	class hyMagicStarCube:hyperManager { public hyMagicStarCube(string consolecaption):base(consolecaption) { } }
	class hyMagicStarSquare:hyperManager { public hyMagicStarSquare(string consolecaption):base(consolecaption) { } }
	class hyMagicStarTesseract:hyperManager { public hyMagicStarTesseract(string consolecaption):base(consolecaption) { } }
	/// <summary>
	/// Typing in the console in Normal mode writes straight into this class's element under the
	/// current language; it reaches disk only through DescriptionsMgr.Update or SaveFile.
	/// </summary>
	class Hypermunchausen:hyperManager { public Hypermunchausen(string consolecaption):base(consolecaption) { } }
	class hyPentacle:hyperManager { public hyPentacle(string consolecaption):base(consolecaption) { } }
	class Hyperpentagoniumtool:hyperManager { public Hyperpentagoniumtool(string consolecaption):base(consolecaption) { } }
	class Hyperpolynomials:hyperManager { public Hyperpolynomials(string consolecaption):base(consolecaption) { } }
	class Hyperpughexes:hyperManager { public Hyperpughexes(string consolecaption):base(consolecaption) { } }
	class Hyperpugsquare:hyperManager { public Hyperpugsquare(string consolecaption):base(consolecaption) { } }
	class Hypersquaresquare:hyperManager { public Hypersquaresquare(string consolecaption):base(consolecaption) { } }
	class HyperTranslationTable:hyperManager { public HyperTranslationTable(string consolecaption):base(consolecaption) { } }
	class Hypervisual:hyperManager { public Hypervisual(string consolecaption):base(consolecaption) { } }
	class Hyperwildcard:hyperManager { public Hyperwildcard(string consolecaption):base(consolecaption) { } }
	class Hyperwildrose:hyperManager { public Hyperwildrose(string consolecaption):base(consolecaption) { } }
	class Hyperwildtree:hyperManager { public Hyperwildtree(string consolecaption):base(consolecaption) { } }
	class Hyperxmastree:hyperManager { public Hyperxmastree(string consolecaption):base(consolecaption) { } }
	// Tools
	partial class HyperMagictools:hyperManager { public HyperMagictools(string consolecaption):base(consolecaption) { } }
	/// <summary>
	/// Having no CreateHypercube of its own, this tool keeps the NamedProductionControl one and
	/// stores the cube it makes in its cube field.
	/// </summary>
	class HyperArithmetictools:hyperManager { public HyperArithmetictools(string consolecaption):base(consolecaption) { } }
	partial class HyperStructuretools:hyperManager { public HyperStructuretools(string consolecaption):base(consolecaption) { } }
	partial class Hypertraversaltools:hyperManager { public Hypertraversaltools(string consolecaption):base(consolecaption) { } }
	/// <summary>
	/// cube is an instance field, so a cube made under one document is not seen by Get values in
	/// another.
	/// </summary>
	class HyperPowertools:hyperManager { public HyperPowertools(string consolecaption):base(consolecaption) { } }
	partial class HyperAlgebratools:hyperManager { public HyperAlgebratools(string consolecaption):base(consolecaption) { } }
	/// <summary>
	/// A document reads its language from the setup when it is constructed; later it changes only
	/// through UseLanguage, which refuses a language without a description.
	/// </summary>
	class Hypermodulotools:hyperManager { public Hypermodulotools(string consolecaption):base(consolecaption) { } }
	partial class HyperGeometrytools:hyperManager { public HyperGeometrytools(string consolecaption):base(consolecaption) { } }
	partial class HyperCombinationtools:hyperManager { public HyperCombinationtools(string consolecaption):base(consolecaption) { } }
}
namespace Fentero.Forms
{
	// Help lives here: in an imported namespace it would clash with System.Windows.Forms.Help.
	class Help:Fentero.FileDescriptions.hyperManager { public Help(string consolecaption):base(consolecaption) { } }
}
