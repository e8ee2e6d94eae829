/*
 * Parses a key=value file into the data dictionary. Blank lines, lines starting with # and lines
 * with no key before the first = are skipped, and a repeated key keeps its last value.
 */
using System.Collections.Generic;
using System.IO;

namespace Dallatro.Core
{
    internal class ConfigurationData
    {
        internal Dictionary<string, string> data;

        internal ConfigurationData(string FilePath)
        {
            data = new Dictionary<string, string>();

            foreach (string Line in File.ReadAllLines(FilePath))
            {
                string Trimmed = Line.Trim();
                int Separator = Trimmed.IndexOf('=');

                if (Trimmed.Length == 0 || Trimmed.StartsWith("#") || Separator < 1)
                    continue;

                // The split is at the first =, so a value may itself contain = characters.
                data[Trimmed.Substring(0, Separator).Trim()] = Trimmed.Substring(Separator + 1).Trim();
            }
        }
    }
}
