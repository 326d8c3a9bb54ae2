/*
 * Command-line tool that takes one Grasshopper file path, checks that it exists and ends in .gh or
 * .ghx, and writes a copy next to it with the other extension. Main validates the argument and
 * reports the outcome, while ConvertGrasshopperFile picks the output path, asks before
 * overwriting, and passes the file through a GH_Archive read and write. Every failure or
 * cancellation inside the conversion is printed to the console and signalled by a null return
 * instead of a thrown exception.
 */
using System;
using GH_IO.Serialization;
using System.IO;

class Program
{
    static void Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.WriteLine("Usage: GrasshopperConverter <path to .gh or .ghx file>");
            Console.WriteLine("The program will automatically convert:");
            Console.WriteLine("  - .gh files to .ghx format");
            Console.WriteLine("  - .ghx files to .gh format");
            return;
        }

        string inputPath = args[0];

        if (!File.Exists(inputPath))
        {
            Console.WriteLine($"Error: File not found: {inputPath}");
            return;
        }

        // ToLower makes the check case-insensitive, so "Model.GH" is accepted, while a path with
        // no extension yields an empty string and is rejected.
        string extension = Path.GetExtension(inputPath).ToLower();
        if (extension != ".gh" && extension != ".ghx")
        {
            Console.WriteLine("Error: Input file must be either .gh or .ghx format.");
            return;
        }

        Console.WriteLine($"Converting: {inputPath}");
        string outputPath = ConvertGrasshopperFile(inputPath);
        if (outputPath != null)
        {
            Console.WriteLine("Conversion successful!");
            Console.WriteLine($"Input file:  {inputPath}");
            Console.WriteLine($"Output file: {outputPath}");
        }
        else
        {
            Console.WriteLine("Conversion failed. Please check the error messages above.");
        }
    }

    /// <summary>
    /// Returns the path it wrote, or null on any failure or cancellation, and Main prints its
    /// failure message on that null.
    /// </summary>
    static string ConvertGrasshopperFile(string inputPath)
    {
        try
        {
            // The extension is checked again here, so this method also rejects bad paths when
            // called without Main's validation.
            string extension = Path.GetExtension(inputPath).ToLower();
            string outputPath;
            string toFormat;
            
            if (extension == ".gh")
            {
                // ChangeExtension keeps the folder and base name, so "C:\models\a.gh" becomes
                // "C:\models\a.ghx".
                outputPath = Path.ChangeExtension(inputPath, ".ghx");
                toFormat = "GHX";
            }
            else if (extension == ".ghx")
            {
                outputPath = Path.ChangeExtension(inputPath, ".gh");
                toFormat = "GH";
            }
            else
            {
                Console.WriteLine("Invalid file format. Must be either .gh or .ghx");
                return null;
            }

            if (File.Exists(outputPath))
            {
                Console.WriteLine($"Warning: Output file already exists: {outputPath}");
                Console.Write("Do you want to overwrite it? (Y/N): ");
                var response = Console.ReadKey();
                Console.WriteLine();
                // ConsoleKey.Y matches the key with or without Shift, so both "y" and "Y" continue
                // and any other key cancels.
                if (response.Key != ConsoleKey.Y)
                {
                    Console.WriteLine("Conversion cancelled by user.");
                    return null;
                }
            }

            Console.WriteLine($"Converting to {toFormat} format...");
            
            // Read the input file
            GH_Archive archive = new GH_Archive();
            if (archive.ReadFromFile(inputPath))
            {
                // A false return from the write is handled like a failed read: a message is
                // printed and null is returned.
                if (!archive.WriteToFile(outputPath, true, true))
                {
                    Console.WriteLine("Failed to write output file.");
                    return null;
                }
                return outputPath;
            }
            else
            {
                Console.WriteLine("Failed to read input file. The file might be corrupted or in an invalid format.");
                return null;
            }
        }
        catch (Exception ex)
        {
            // Exceptions from the file checks, the console prompt or the archive calls all end
            // here, and the inner message is added when one exists.
            Console.WriteLine($"Error during conversion: {ex.Message}");
            if (ex.InnerException != null)
            {
                Console.WriteLine($"Additional details: {ex.InnerException.Message}");
            }
            return null;
        }
    }
}
