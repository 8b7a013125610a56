// Stands in for the company's API server (issue 11): draws a voucher's PDF from its current-account row with PdfSharpCore.
using System;
using System.IO;
using System.Linq;
using PdfSharpCore.Drawing;
using PdfSharpCore.Fonts;
using PdfSharpCore.Pdf;

namespace RalraVan.Gestion.Backend
{
    public static class VoucherPdf
    {
        static VoucherPdf()
        {
            GlobalFontSettings.FontResolver = new FileFontResolver();
        }

        public static byte[] Draw(CurrentAccount voucher, User user)
        {
            var document = new PdfDocument();
            document.Info.Title = $"{voucher.ShortDescriptioneType} {voucher.Letter} {voucher.TransmitterCenter:0000}-{voucher.VoucherNumber:00000000}";
            var page = document.AddPage();
            using (var gfx = XGraphics.FromPdfPage(page))
            {
                var font = new XFont(FileFontResolver.Family, 11);
                gfx.DrawString(document.Info.Title, new XFont(FileFontResolver.Family, 16), XBrushes.Black, new XPoint(50, 70));
                string[] lines =
                {
                    $"Cliente: {user.ClientCode} - {user.ClientName}",
                    $"Sucursal: {voucher.BranchOfficeId}",
                    $"Fecha de emisión: {voucher.Date:dd/MM/yyyy}",
                    $"Fecha de vencimiento: {voucher.ExpirationDate:dd/MM/yyyy}",
                    $"Debe: {voucher.Debit:N2}   Haber: {voucher.Assets:N2}",
                    $"Importe: {voucher.FeeAmount:N2}",
                    $"Saldo pendiente: {voucher.BalanceFee:N2}",
                };
                for (int i = 0; i < lines.Length; i++)
                {
                    gfx.DrawString(lines[i], font, XBrushes.Black, new XPoint(50, 110 + i * 20));
                }
            }
            using (var stream = new MemoryStream())
            {
                document.Save(stream, false);
                return stream.ToArray();
            }
        }

        // One TrueType file that is on this machine serves every face asked for.
        class FileFontResolver : IFontResolver
        {
            public const string Family = "Voucher";
            static readonly string[] Folders = { "/usr/share/fonts", "/usr/local/share/fonts", "/Library/Fonts", Environment.GetFolderPath(Environment.SpecialFolder.Fonts) };
            readonly byte[] font;

            public FileFontResolver()
            {
                var files = Folders.Where(f => f != "" && Directory.Exists(f)).SelectMany(f => Directory.GetFiles(f, "*.ttf", SearchOption.AllDirectories)).ToList();
                var file = files.FirstOrDefault(f => Path.GetFileName(f) == "DejaVuSans.ttf") ?? files.OrderBy(f => f).FirstOrDefault()
                    ?? throw new InvalidOperationException("No TrueType font on this machine to draw voucher PDFs (install fonts-dejavu-core).");
                font = File.ReadAllBytes(file);
            }

            public string DefaultFontName => Family;

            public byte[] GetFont(string faceName) => font;

            public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic) => new FontResolverInfo(Family, isBold, isItalic);
        }
    }
}
