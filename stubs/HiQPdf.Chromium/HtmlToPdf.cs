// Stand-in for the HiQPdf.Chromium HTML-to-PDF renderer (not served here): no real rendering; it writes a minimal valid PDF holding the HTML's text, page size, orientation and margins as set.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace HiQPdf.Chromium
{
	public enum PdfPageOrientation
	{
		Portrait = 0,
		Landscape = 1,
	}

	/// <summary>A page size in points (1/72 inch), given in portrait.</summary>
	public class PdfPageSize
	{
		public PdfPageSize(float width, float height)
		{
			Width = width;
			Height = height;
		}

		public float Width { get; }
		public float Height { get; }

		public static readonly PdfPageSize A4 = new PdfPageSize(595f, 842f);
		public static readonly PdfPageSize A3 = new PdfPageSize(842f, 1191f);
		public static readonly PdfPageSize Letter = new PdfPageSize(612f, 792f);
		public static readonly PdfPageSize Ledger = new PdfPageSize(792f, 1224f);
	}

	/// <summary>Page margins in points.</summary>
	public class PdfMargins
	{
		public float Left { get; set; }
		public float Right { get; set; }
		public float Top { get; set; }
		public float Bottom { get; set; }
	}

	public class PdfDocumentControl
	{
		public PdfPageSize PageSize { get; set; } = PdfPageSize.A4;
		public PdfPageOrientation PageOrientation { get; set; } = PdfPageOrientation.Portrait;
		public PdfMargins Margins { get; } = new PdfMargins();
		public bool AutoResizePdfPageWidth { get; set; } = true;
	}

	public class HtmlToPdf
	{
		private const float FontSize = 9f;
		private const float LineHeight = 11f;

		public string SerialNumber { get; set; }

		public PdfDocumentControl Document { get; } = new PdfDocumentControl();

		/// <summary>
		/// Gives the PDF file's bytes: the text of <paramref name="html"/> (tags dropped, block
		/// elements and &lt;br&gt; as line breaks, entities decoded) in Helvetica, wrapped to the
		/// page width and carried over as many pages as it needs. <paramref name="baseUrl"/> is
		/// not used: nothing is fetched.
		/// </summary>
		public byte[] ConvertHtmlToMemory(string html, string baseUrl)
		{
			var size = Document.PageSize ?? PdfPageSize.A4;
			bool landscape = Document.PageOrientation == PdfPageOrientation.Landscape;
			float width = landscape ? size.Height : size.Width;
			float height = landscape ? size.Width : size.Height;
			var margins = Document.Margins;
			// Helvetica averages about half an em per character.
			int charsPerLine = Math.Max(10, (int)((width - margins.Left - margins.Right) / (FontSize * 0.5f)));
			int linesPerPage = Math.Max(1, (int)((height - margins.Top - margins.Bottom - FontSize) / LineHeight));

			var lines = Wrap(HtmlToText(html ?? string.Empty), charsPerLine);
			var pages = new List<List<string>>();
			for (int i = 0; i < lines.Count || pages.Count == 0; i += linesPerPage)
			{
				pages.Add(lines.GetRange(i, Math.Min(linesPerPage, Math.Max(0, lines.Count - i))));
			}
			return WritePdf(pages, width, height, margins.Left, height - margins.Top - FontSize);
		}

		private static string HtmlToText(string html)
		{
			var text = Regex.Replace(html, @"<(script|style|head)\b.*?</\1\s*>", string.Empty, RegexOptions.Singleline | RegexOptions.IgnoreCase);
			text = Regex.Replace(text, @"<!--.*?-->", string.Empty, RegexOptions.Singleline);
			text = Regex.Replace(text, @"\s+", " ");
			text = Regex.Replace(text, @"<(br|/p|/div|/tr|/h[1-6]|/li|/table)\b[^>]*>", "\n", RegexOptions.IgnoreCase);
			text = Regex.Replace(text, @"</t[dh]\s*>", "\t", RegexOptions.IgnoreCase);
			text = Regex.Replace(text, @"<[^>]*>", string.Empty);
			return WebUtility.HtmlDecode(text);
		}

		private static List<string> Wrap(string text, int charsPerLine)
		{
			var lines = new List<string>();
			foreach (var rawLine in text.Split('\n'))
			{
				var line = rawLine.Replace('\t', ' ').Trim();
				if (line.Length == 0)
				{
					continue;
				}
				while (line.Length > charsPerLine)
				{
					int cut = line.LastIndexOf(' ', charsPerLine);
					if (cut <= 0)
					{
						cut = charsPerLine;
					}
					lines.Add(line.Substring(0, cut).TrimEnd());
					line = line.Substring(cut).TrimStart();
				}
				lines.Add(line);
			}
			return lines;
		}

		/// <summary>PDF 1.4 with one content stream per page, the standard Helvetica font and a cross-reference table.</summary>
		private static byte[] WritePdf(List<List<string>> pages, float width, float height, float left, float top)
		{
			var latin1 = Encoding.Latin1;
			var output = new MemoryStream();
			var offsets = new List<long>();
			void Write(string s)
			{
				var bytes = latin1.GetBytes(s);
				output.Write(bytes, 0, bytes.Length);
			}
			void Object(string body)
			{
				offsets.Add(output.Position);
				Write($"{offsets.Count} 0 obj\n{body}\nendobj\n");
			}
			string F(float v) => v.ToString("0.##", CultureInfo.InvariantCulture);

			// Objects: 1 catalog, 2 page tree, 3 font, then a page and its content for each page.
			int pageCount = pages.Count;
			var kids = new StringBuilder();
			for (int i = 0; i < pageCount; i++)
			{
				kids.Append($"{4 + i * 2} 0 R ");
			}

			Write("%PDF-1.4\n%\xE2\xE3\xCF\xD3\n");
			Object("<< /Type /Catalog /Pages 2 0 R >>");
			Object($"<< /Type /Pages /Kids [{kids.ToString().TrimEnd()}] /Count {pageCount} >>");
			Object("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>");
			for (int i = 0; i < pageCount; i++)
			{
				var content = new StringBuilder();
				content.Append($"BT /F1 {F(FontSize)} Tf {F(LineHeight)} TL {F(left)} {F(top)} Td\n");
				foreach (var line in pages[i])
				{
					content.Append('(').Append(Escape(line)).Append(") Tj T*\n");
				}
				content.Append("ET");
				var stream = content.ToString();
				Object($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {F(width)} {F(height)}] /Resources << /Font << /F1 3 0 R >> >> /Contents {5 + i * 2} 0 R >>");
				Object($"<< /Length {latin1.GetByteCount(stream)} >>\nstream\n{stream}\nendstream");
			}

			long xref = output.Position;
			Write($"xref\n0 {offsets.Count + 1}\n0000000000 65535 f \n");
			foreach (var offset in offsets)
			{
				Write(offset.ToString("D10", CultureInfo.InvariantCulture) + " 00000 n \n");
			}
			Write($"trailer\n<< /Size {offsets.Count + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
			return output.ToArray();
		}

		/// <summary>Escapes a PDF string; characters outside Latin-1 become '?'.</summary>
		private static string Escape(string line)
		{
			var sb = new StringBuilder(line.Length);
			foreach (var c in line)
			{
				if (c == '(' || c == ')' || c == '\\')
				{
					sb.Append('\\').Append(c);
				}
				else if (c < 32 || c > 255)
				{
					sb.Append(c < 32 ? ' ' : '?');
				}
				else
				{
					sb.Append(c);
				}
			}
			return sb.ToString();
		}
	}
}
