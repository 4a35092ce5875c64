/*
 * Calls each of the three delegate types from pyDelegate once, the array one also with null. It
 * then creates a font through each overload of PyFont.create and prints the properties each
 * resulting Font reports.
 */
using System;
using System.Drawing;
using pyDelegate;
using pyNetHelper;

namespace pyExample
{
	/// <summary>
	/// Beispiel für die beiden Bibliotheken: ruft jeden Delegattyp auf und erzeugt eine Schrift
	/// mit jeder Überladung von PyFont.create.
	/// </summary>
	public class Program
	{
		static void Main(string[] args)
		{
			new ObjectArgDelegate(a => Console.WriteLine("ObjectArgDelegate: " + a))("Hallo");
			// The lambda checks for null because it is called with null two lines down, and
			// string.Join throws on a null array.
			ArrayArgDelegate arrayArg = a => Console.WriteLine("ArrayArgDelegate: " + (a == null ? "null" : string.Join(", ", a)));
			arrayArg(new object[] { 1, "zwei", 3.5 });
			arrayArg(null);
			new NoArgDelegate(() => Console.WriteLine("NoArgDelegate: aufgerufen"))();

			// The first command-line argument picks the font family; without arguments a fixed
			// family is used.
			string family = args.Length > 0 ? args[0] : "DejaVu Sans";
			print(PyFont.create(family, 12f));
			print(PyFont.create(family, 10f, FontStyle.Bold));
			print(PyFont.create(family, 16f, FontStyle.Italic, GraphicsUnit.Pixel));
			// Bold and Underline combine as flags, and print shows the last argument, 2, back as
			// GdiCharSet.
			print(PyFont.create(family, 9f, FontStyle.Bold | FontStyle.Underline, GraphicsUnit.Point, 2));
		}

		static void print(Font f)
		{
			Console.WriteLine("Font: " + f.Name + ", " + f.Size + ", " + f.Style + ", " + f.Unit + ", Charset " + f.GdiCharSet);
		}
	}
}
