/*
 * Prints or previews a text file through Windows Forms printing. Print and View each open a shared
 * reader and build a PrintDocument; its BeginPrint handler rewinds that reader and resets the page
 * counter, and its PrintPage handler draws as many lines as fit between the margins. The reader
 * stays open only inside the using blocks, so printing must finish there.
 */
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Drawing;

namespace WinPrint2_0
{
	class TextFilePrinter
	{
		private string fileName;
		private Encoding theEncode;
		private Font theFont;
		private StreamReader srToPrint;
		private int currPage;  //指示当前待打印的页码

		/// <summary>
		/// 默认构造函数
		/// </summary>
		/// <param name="fileName">待打印文件名</param>
		public TextFilePrinter(string fileName):this(fileName, Encoding.GetEncoding("GB18030"), new Font("新宋体",10))
		{
		}

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="fileName">待打印文件名</param>
		/// <param name="theEncode">编码方式</param>
		/// <param name="theFont">打印时文件使用的字体</param>
		public TextFilePrinter(string fileName,Encoding theEncode,Font theFont)
		{
			this.fileName=fileName;
			this.theEncode=theEncode;
			this.theFont=theFont;
		}

		public void Print()
		{
			using(srToPrint=new StreamReader(fileName,theEncode))
			{
				PrintDialog pd=new PrintDialog();
				pd.Document=GetPrintDocument();
				pd.AllowSomePages=true;   
				pd.AllowPrintToFile=false;

				PrinterSettings ps=new PrinterSettings();
				ps.PrintRange=PrintRange.SomePages;
				ps.FromPage=2;
				ps.ToPage=3;
				pd.Document.PrinterSettings=ps;
				pd.Document.Print();
			}
		}

		public void View()
		{
			using(srToPrint=new StreamReader(fileName,theEncode))
			{
				PrintPreviewDialog p=new PrintPreviewDialog();
				p.Document=GetPrintDocument();
				p.ShowDialog();
			}
		}

		/// <summary>
		/// 将文本文件封装为PrintDocument
		/// </summary>
		private PrintDocument GetPrintDocument()
		{
			currPage=1;
			PrintDocument result=new PrintDocument();
			result.DocumentName=fileName;
			result.PrintPage+=new PrintPageEventHandler(PrintPageEvent);
			result.BeginPrint+=delegate
			{
				currPage=1;
				// Moving the stream alone would leave stale characters in the reader's buffer, so
				// DiscardBufferedData is needed for the next ReadLine to start from the beginning.
				srToPrint.BaseStream.Position=0;
				srToPrint.DiscardBufferedData();
			};
			return result;
		}

		/// <summary>
		/// PrintDocument中用于控制打印过程的相关事件
		/// </summary>
		private void PrintPageEvent(object sender, PrintPageEventArgs ev)
		{
			PrinterSettings ps=((PrintDocument)sender).PrinterSettings;
			bool somePages=ps.PrintRange==PrintRange.SomePages;
			float lineHeight=theFont.GetHeight(ev.Graphics);
			// The fraction is truncated, e.g. a margin height of 900 with a line height of 15
			// gives 60 lines.
			int linesPerPage=(int)(ev.MarginBounds.Height/lineHeight);
			string line;
			// Skips the pages before FromPage by reading and discarding whole pages of lines, e.g.
			// FromPage 2 drops 60 lines.
			for(;somePages&&currPage<ps.FromPage;currPage++)
				for(int i=0;i<linesPerPage;i++)
					srToPrint.ReadLine();
			for(int i=0;i<linesPerPage&&(line=srToPrint.ReadLine())!=null;i++)
				ev.Graphics.DrawString(line,theFont,Brushes.Black,ev.MarginBounds.Left,ev.MarginBounds.Top+i*lineHeight);
			currPage++;
			// More pages follow only while characters remain and, for a page range, the next page
			// is not past ToPage.
			ev.HasMorePages=srToPrint.Peek()>=0&&!(somePages&&currPage>ps.ToPage);
		}

	}
}
