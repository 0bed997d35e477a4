/*
 * Prints the file named by the last argument when the first is /p, otherwise previews it.
 */
using System;

namespace WinPrint2_0
{
	static class Program
	{
		[STAThread]
		static void Main(string[] args)
		{
			TextFilePrinter printer=new TextFilePrinter(args[args.Length-1]);
			if(args[0]=="/p")
				printer.Print();
			else
				printer.View();
		}
	}
}
