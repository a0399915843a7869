/*
 * Reads a CSV file into a list of comma-joined lines and turns such lines into an in-memory XML
 * document. ConvertCsvToXml checks the file exists and then calls LoadCsv. LoadCsv parses the
 * header with quote handling, copies each later line raw, and collects the distinct first-column
 * values into the caller's list. GetXml takes those lines, uses the first as element names, and
 * writes one Part per remaining line under a VendorParts root.
 */
using Microsoft.VisualBasic.FileIO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

/// <summary>
/// Convert CSV to XML
/// </summary>
public class CsvToXml
{
    public List<string> ConvertCsvToXml(string sourcePath, ref List<string> DistinctParentCategory)
    {
        if (!File.Exists(sourcePath))
        {
            // A missing file returns null and leaves the category list untouched.
            return null;
        }

        return LoadCsv(sourcePath, ref DistinctParentCategory);
    }

    public MemoryStream GetXml(List<string> formattedLines)
    {
        try
        {
            var result = new MemoryStream();

            // Header names lose their quotes and spaces, so "Part Number" becomes PartNumber; a
            // name that is still not valid in XML throws and ends in the null return.
            var headers = formattedLines[0].Split(',').Select(x => x.Trim('\"').Replace(" ", string.Empty)).ToArray();

            var xml = new XElement("VendorParts",
                from line in formattedLines.Where((line, index) => index > 0)
                select new XElement("Part",
                    (new TextFieldParser(new StringReader(line)) { Delimiters = new[] { "," }, TrimWhiteSpace = false }.ReadFields() ?? new[] { line }).Select((field, index) => new XElement(headers[index], field)))
            );

            // Save leaves the stream positioned at its end, so a reader must rewind it first.
            xml.Save(result);
            return result;
        }
        catch (Exception ex)
        {
            return null;
        }
    }

    private List<string> LoadCsv(string sourcePath, ref List<string> DistinctParentCategory)
    {
        List<string> tempResult = new List<string>();
        using (var csvParser = new TextFieldParser(sourcePath, System.Text.Encoding.GetEncoding("iso-8859-1")))
        {
            csvParser.SetDelimiters(",");
            csvParser.HasFieldsEnclosedInQuotes = true;
            csvParser.TrimWhiteSpace = false;

            //This doesn't strip newlines within the fields (will make it's way into the generated XML).
            var fields = csvParser.ReadFields();
            if (fields != null && fields.Length > 0)
            {
                tempResult.Add(string.Join(",", fields));
            }

            while (!csvParser.EndOfData)
            {
                // Later lines are read raw without quote parsing, keeping their quotes for GetXml
                // to parse again.
                var line = csvParser.ReadLine();
                if (!string.IsNullOrEmpty(line))
                {
                    // The code is the text before the first raw comma, so a quoted first field
                    // containing a comma is cut short and keeps its opening quote.
                    string ParentCategoryCode = line.Split(',')[0];

                    if (!string.IsNullOrEmpty(ParentCategoryCode))
                    {
                        if (DistinctParentCategory != null)
                        {
                            if (DistinctParentCategory.Count > 0)
                            {
                                // Matching ignores case and surrounding spaces but stores the code
                                // as read, so "A", "a " and "B" leave the list as "A", "B".
                                var ParentCategory = DistinctParentCategory.Where(x => x.Trim().ToLower() == ParentCategoryCode.Trim().ToLower()).FirstOrDefault();
                                if (string.IsNullOrEmpty(ParentCategory))
                                {
                                    DistinctParentCategory.Add(ParentCategoryCode);
                                }
                            }
                            else
                            {
                                DistinctParentCategory.Add(ParentCategoryCode);
                            }
                        }
                        else
                        {
                            // Because the list is passed by ref, the caller's variable now points
                            // at this new list.
                            DistinctParentCategory = new List<string>();
                            DistinctParentCategory.Add(ParentCategoryCode);
                        }
                    }
                }

                //This doesn't strip newlines within the fields (will make it's way into the generated XML).
                tempResult.Add(line);
            }
        }

        return tempResult;
    }
}
