/*
 * Tests that TextFilePrinter output reaches the print queue: each test writes a 200-line GB18030
 * temp file, prints or previews it, then reads the resulting PDF in /tmp/printed with pdftotext,
 * splitting pages on form feeds.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace WinPrint2_0.Tests
{
	public class JobTests
	{
		public JobTests()
		{
			foreach(string f in Directory.GetFiles("/tmp/printed"))
				File.Delete(f);
		}

		private static string MakeFile()
		{
			string file=Path.GetTempFileName();
			File.WriteAllLines(file,Enumerable.Range(1,200).Select(i=>"<"+i+">"),Encoding.GetEncoding("GB18030"));
			return file;
		}

		private static string Run(string command,string arguments)
		{
			Process p=Process.Start(new ProcessStartInfo(command,arguments){UseShellExecute=false,RedirectStandardOutput=true});
			string output=p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			return output;
		}

		private static string[] Printed()
		{
			// lpstat -o prints nothing once no jobs are queued, so this polls until printing
			// finishes.
			while(Run("lpstat","-o")!="")
				System.Threading.Thread.Sleep(500);
			// Single needs exactly one PDF, which is why the constructor empties the folder.
			return Run("pdftotext",Directory.GetFiles("/tmp/printed","*.pdf").Single()+" -").Split('\f');
		}

		[Fact]
		public void PrintPrintsPagesTwoAndThree()
		{
			new TextFilePrinter(MakeFile()).Print();
			string[] pages=Printed();
			Assert.Equal(3,pages.Length);
			// With n lines per page, page two starts at <n+1> and page three at <2n+1>, e.g. 51
			// and 101 for n=50.
			int first=int.Parse(pages[0].Split('\n')[0].Trim('<','>'));
			Assert.StartsWith("<"+(2*first-1)+">\n",pages[1]);
		}

		[Fact]
		public void ViewPreviewsEveryPage()
		{
			int pages=0;
			Timer timer=new Timer();
			// Runs once the dialog is open, because View returns only after it closes.
			timer.Tick+=(s,e)=>
			{
				timer.Stop();
				PrintPreviewDialog dialog=Application.OpenForms.OfType<PrintPreviewDialog>().Single();
				dialog.PrintPreviewControl.Refresh();
				pages=((Array)typeof(PrintPreviewControl).GetField("page_infos",BindingFlags.NonPublic|BindingFlags.Instance).GetValue(dialog.PrintPreviewControl)).Length;
				dialog.Document.PrintController=new System.Drawing.Printing.StandardPrintController();
				dialog.Document.Print();
				dialog.Close();
			};
			timer.Start();
			new TextFilePrinter(MakeFile()).View();
			Assert.Equal(4,pages);
			Assert.StartsWith("<1>\n",Printed()[0]);
		}
	}
}
