/*
 * Reads an INI-style text file, merges sections whose headers repeat (compared case-insensitively
 * after trimming) and writes each section once, in order of first appearance. Main loads every
 * line into memory and collects the distinct header lines. For each header it calls SectionString,
 * which rescans all lines and gathers the body lines of every occurrence of that header. Lines
 * before the first header and blank lines are dropped, body lines are trimmed, and each section
 * ends with one empty line.
 */
using System;
using System.Collections;
using System.IO;

namespace Inf.Optimization
{
    class CleanIni
    {
        /// <summary>
        /// Returns the trimmed, non-blank body lines of every block headed by Section. For lines
        /// "[A]", "x", "[B]", "y", "[a]", "z", asking for "[A]" yields "x", "z". Repeated keys are
        /// all kept.
        /// </summary>
        public static ArrayList SectionString(string Section, ArrayList CurrentIniString)
        {
            ArrayList tempArray = new ArrayList();
            tempArray.Clear();
            bool status = false;
            foreach (string item in CurrentIniString)
            {
                // Only a line whose very first character is '[' counts as a header, so an indented
                // header is treated as an ordinary body line.
                if (item.StartsWith("["))
                {
                    // Any header closes the current block, so collection resumes only at the next
                    // matching header.
                    status = false;
                    if (String.Compare(item.Trim(), Section, true) == 0)
                    {
                        status = true;
                    }
                }
                else if (status && item.Trim() != "")
                {
                    tempArray.Add(item.Trim());
                }
            }
            return tempArray;
        }

        public static int Main(string[] args)
        {
            #region Initial arguments validate

            // With no arguments, the usage text is shown and the program waits for a key, then
            // exits with 0.
            if (args.Length == 0)
            {
                System.Console.WriteLine(Inf.Optimization.Properties.Resources.UsageInformation);
                System.Console.WriteLine();
                System.Console.WriteLine(" Press any key to continue ...");
                System.Console.ReadKey();
                return 0;
            }

            string InputFileName = args[0].Trim();
            string OutputFileName;
            // With a single argument, the result overwrites the input file.
            if (args.Length == 1)
            {
                OutputFileName = args[0].Trim();
            }
            else
            {
                OutputFileName = args[1].Trim();
            }

            #endregion Initial arguments validate

            #region Declare string array for cleaning process

            ArrayList AllLinesOnFile = new ArrayList();
            ArrayList UniqueSections = new ArrayList();
            ArrayList InfOrdered = new ArrayList();

            string line = null;

            #endregion Declare string array for cleaning process

            #region Load and validate file

            StreamReader InputFile;
            try
            {
                InputFile = File.OpenText(InputFileName);
                System.Console.WriteLine(" Loaded file: {0}", InputFileName);
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                // A file that cannot be opened ends the run with -1 before anything is written.
                return -1;
            }

            #endregion Load and validate file

            #region Load to memory all lines in file

            while ((line = InputFile.ReadLine()) != null)
            {
                AllLinesOnFile.Add(line);
            }

            System.Console.WriteLine(" Loaded string: {0}.", AllLinesOnFile.Count);

            #endregion Load to memory all lines in file

            #region Indentify all sections on file

            // Sections counts every header line, duplicates included. UniqueSections keeps the
            // first spelling seen. For "[A]", "[B]", "[a]" the count is 3, with 2 unique sections:
            // "[A]" and "[B]".
            int Sections = 0;

            // Process string array to eliminated redundant sections
            foreach (string item in AllLinesOnFile)
            {
                if (item.StartsWith("["))
                {
                    bool AlreadyExist = false;
                    Sections++;
                    if (UniqueSections.Count > 0)
                    {
                        // Verify if [Section] already exist on array
                        //  true  : already exist
                        //  false : not exist
                        foreach (string knownSection in UniqueSections)
                        {
                            // The loop does not stop at a match, and later matches change nothing.
                            if (String.Compare(item.Trim(), knownSection, true) == 0)
                            {
                                AlreadyExist = true;
                            }
                        }
                        if (!AlreadyExist)
                        {
                            UniqueSections.Add(item.Trim());
                        }
                    }
                    else
                    {
                        UniqueSections.Add(item.Trim());
                    }
                }
            }

            System.Console.WriteLine(" Sections: {0}.", Sections);
            System.Console.WriteLine(" Unique sections: {0}.", UniqueSections.Count);

            #endregion Indentify all sections on file

            #region Processing sections data

            System.Console.WriteLine("");
            System.Console.WriteLine(" Start of the process to optimization of the structure:");
            System.Console.WriteLine("");

            // Process array with Sections like: [Sections]
            foreach (string item in UniqueSections)
            {
                System.Console.WriteLine(" Processing to sections: {0}", item);

                // First add the section
                InfOrdered.Add(item);

                // Second add the value inside of section
                foreach (string element in Inf.Optimization.CleanIni.SectionString(item, AllLinesOnFile))
                {
                    InfOrdered.Add(element);
                }

                // Third the break line to separate sections of values in file
                InfOrdered.Add("");
            }

            #endregion Processing sections data

            #region Close input file

            // This must happen before the output is created. With one argument both names refer to
            // the same file, and the open reader would keep the write from succeeding.
            InputFile.Close();

            #endregion Close input file

            #region Create output file

            System.IO.StreamWriter OutputFile;
            try
            {
                // CreateText replaces any existing file at this path.
                OutputFile = File.CreateText(OutputFileName);
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                return -1;
            }

            #endregion Create output file

            #region Create and save output file

            foreach (string element in InfOrdered)
            {
                OutputFile.WriteLine(element);
            }

            #endregion Create and save output file

            #region Close output file

            // Closing flushes the writer. Without it, buffered lines may never reach the file.
            OutputFile.Close();

            #endregion Close output file

            return 0;
        }
    }
}
