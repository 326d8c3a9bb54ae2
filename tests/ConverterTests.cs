/*
 * Runs the converter program in-process and checks what it prints and what files it leaves. Run
 * loads the converter's assembly, invokes its entry point with the given arguments, and captures
 * console output. Each test writes its inputs into a fresh temporary folder.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Xunit;

public class ConverterTests
{
    /// <summary>
    /// The Separator item's text is a single space, which the round-trip test checks survives
    /// conversion.
    /// </summary>
    private const string Sample =
        "<Archive name=\"Root\"><chunk name=\"Definition\"><items count=\"3\">" +
        "<item name=\"Name\" type_name=\"gh_string\">Test</item><item name=\"Count\">3</item>" +
        "<item name=\"Separator\" type_name=\"gh_string\"> </item>" +
        "</items></chunk></Archive>";

    private readonly string folder = Directory.CreateTempSubdirectory().FullName;

    private static string Run(params string[] args)
    {
        var output = new StringWriter();
        TextWriter previous = Console.Out;
        // Console output is redirected for the call and restored in finally, so a throwing entry
        // point doesn't leave later output captured.
        Console.SetOut(output);
        try
        {
            Assembly.Load("GrasshopperConverter").EntryPoint.Invoke(null, new object[] { args });
        }
        finally
        {
            Console.SetOut(previous);
        }
        return output.ToString();
    }

    private string WriteFile(string name, string content)
    {
        string path = Path.Combine(folder, name);
        File.WriteAllText(path, content);
        return path;
    }

    [Fact]
    public void ConvertsGhxToGhAndBack()
    {
        string ghx = WriteFile("a.ghx", Sample);
        string gh = Path.Combine(folder, "a.gh");
        string output = Run(ghx);
        Assert.Contains("Conversion successful!", output);
        Assert.Contains($"Output file: {gh}", output);
        // The .gh output is expected not to be plain XML, so loading it as XML must throw.
        Assert.Throws<XmlException>(() => XDocument.Load(gh));

        // Deleting the .ghx means the second run must rebuild it from the .gh alone.
        File.Delete(ghx);
        Assert.Contains("Conversion successful!", Run(gh));
        Assert.True(XNode.DeepEquals(XDocument.Parse(Sample), XDocument.Load(ghx)));
        // DeepEquals checks structure, while this raw-text check confirms the whitespace-only item
        // kept its space.
        Assert.Contains("<item name=\"Separator\" type_name=\"gh_string\"> </item>", File.ReadAllText(ghx));
    }

    [Fact]
    public void RefusesGhThatIsNeitherFormat()
    {
        string gh = Path.Combine(folder, "a.gh");
        // The test expects these bytes to be unreadable as either format, so nothing is written.
        File.WriteAllBytes(gh, new byte[] { 0x3C, 0x00, 0x9F, 0x12, 0xFF, 0x41 });
        Assert.Contains("Failed to read input file", Run(gh));
        Assert.False(File.Exists(Path.ChangeExtension(gh, ".ghx")));
    }

    [Fact]
    public void ReportsFailedWrite()
    {
        string ghx = WriteFile("a.ghx", Sample);
        // A directory at the output path makes file creation fail, exercising the write-failure
        // message.
        Directory.CreateDirectory(Path.Combine(folder, "a.gh"));
        string output = Run(ghx);
        Assert.Contains("Failed to write output file.", output);
        Assert.DoesNotContain("Conversion successful!", output);
    }

    [Fact]
    public void ChecksInput()
    {
        Assert.Contains("Usage: GrasshopperConverter", Run());
        Assert.Contains("File not found", Run(Path.Combine(folder, "missing.gh")));
        Assert.Contains("must be either .gh or .ghx", Run(WriteFile("a.txt", Sample)));
    }
}
