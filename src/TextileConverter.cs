/*
 * Turns Textile-style text into a full HTML page and writes it to a new file in the temporary
 * folder, whose address TempFileUri gives. The constructor normalises line ends, splits the text
 * into blocks at blank lines and passes each block to ConvertBlock. ConvertBlock picks heading,
 * quote, list or paragraph and hands the words to ConvertLines and ConvertInline for bold, italic
 * and code.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace ZennoVik
{
    /// <summary>
    /// Converts Textile markup to an HTML page in a temporary file.
    /// </summary>
    public class TextileConverter
    {
        /// <summary>
        /// Converts the text and writes the page: header, converted text, footer.
        /// </summary>
        public TextileConverter(string header, string text, string footer)
        {
            StringBuilder html = new StringBuilder("<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\" /><title>Vorschau</title></head><body>\n");
            html.AppendLine(header);
            // Lines holding only whitespace count as blank, and a run of them gives a single
            // split. An empty text still gives one empty block, written as <p></p>.
            foreach (string block in Regex.Split(text.Replace("\r\n", "\n").Trim(), @"\n\s*\n"))
            {
                html.AppendLine(ConvertBlock(block.Trim()));
            }
            html.AppendLine(footer);
            html.Append("</body></html>");

            // The GUID in the name means every conversion writes its own file.
            string path = Path.Combine(Path.GetTempPath(), "ZennoVik-" + Guid.NewGuid().ToString("N") + ".html");
            File.WriteAllText(path, html.ToString(), Encoding.UTF8);
            TempFileUri = new Uri(path);
        }

        /// <summary>
        /// The address of the written page.
        /// </summary>
        public Uri TempFileUri { get; private set; }

        private static string ConvertBlock(string block)
        {
            // A leading signature picks the tag: "h2. Titel" gives <h2>Titel</h2>, and "bq. x"
            // gives <blockquote><p>x</p></blockquote>.
            Match signature = Regex.Match(block, @"^(h[1-6]|p|bq)\. ");
            if (signature.Success)
            {
                string content = ConvertLines(block.Substring(signature.Length));
                string tag = signature.Groups[1].Value;
                return tag == "bq" ? "<blockquote><p>" + content + "</p></blockquote>" : "<" + tag + ">" + content + "</" + tag + ">";
            }

            string[] lines = block.Split('\n');
            // Each entry packs the two-character marker and the tag name, so "* ul" means lines
            // starting with "* " form a <ul>. Every line of the block must carry the marker;
            // otherwise the block becomes a paragraph.
            foreach (string list in new[] { "* ul", "# ol" })
            {
                if (lines.All(line => line.StartsWith(list.Substring(0, 2))))
                {
                    string items = String.Concat(lines.Select(line => "<li>" + ConvertInline(line.Substring(2).Trim()) + "</li>"));
                    return "<" + list.Substring(2) + ">" + items + "</" + list.Substring(2) + ">";
                }
            }
            return "<p>" + ConvertLines(block) + "</p>";
        }

        private static string ConvertLines(string text)
        {
            // Single line breaks inside a block become <br />, and each line is trimmed.
            return String.Join("<br />", text.Split('\n').Select(line => ConvertInline(line.Trim())));
        }

        private static string ConvertInline(string text)
        {
            // The lookarounds demand no word character outside the markers and no space after the
            // opening one. So "Mein *erster* Beitrag" bolds erster, while "a*b*c" stays as it is.
            text = Regex.Replace(text, @"(?<!\w)\*(?=\S)([^*]+?)\*(?!\w)", "<strong>$1</strong>");
            text = Regex.Replace(text, @"(?<!\w)_(?=\S)([^_]+?)_(?!\w)", "<em>$1</em>");
            return Regex.Replace(text, @"@([^@]+)@", "<code>$1</code>");
        }
    }
}
