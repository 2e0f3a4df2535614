// Stand-in for the PdfiumLight PDF renderer (not served here): plain stand-in; it counts a PDF's pages and gives a PrintDocument that goes through them without rendering.
using System;
using System.Drawing.Printing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace PdfiumLight
{
	public class PdfDocument : IDisposable
	{
		private readonly Stream m_stream;

		/// <summary>Reads the PDF from <paramref name="stream"/>; throws <see cref="InvalidDataException"/> when it is no PDF.</summary>
		public PdfDocument(Stream stream)
		{
			m_stream = stream ?? throw new ArgumentNullException(nameof(stream));
			using (var copy = new MemoryStream())
			{
				stream.CopyTo(copy);
				var text = Encoding.Latin1.GetString(copy.ToArray());
				if (!text.StartsWith("%PDF-", StringComparison.Ordinal))
				{
					throw new InvalidDataException("The data is not a PDF document");
				}
				// Page objects are "/Type /Page" (not "/Pages").
				PageCount = Math.Max(1, Regex.Matches(text, @"/Type\s*/Page(?![a-zA-Z])").Count);
			}
		}

		public int PageCount { get; }

		/// <summary>
		/// A <see cref="PrintDocument"/> with one printed page per PDF page; the pages are not
		/// rendered (no rendering engine stands behind this stand-in).
		/// </summary>
		public PrintDocument CreatePrintDocument()
		{
			var document = new PrintDocument();
			int page = 0;
			document.BeginPrint += (sender, e) => page = 0;
			document.PrintPage += (sender, e) =>
			{
				page++;
				e.HasMorePages = page < PageCount;
			};
			return document;
		}

		public void Dispose()
		{
			m_stream.Dispose();
		}
	}
}
