using System;
using System.Collections.Generic;
using System.IO;

// Stands in for Thought.vCards' vCard: one contact card read from vCard text (versions 2.1,
// 3.0, 4.0). Only the formatted name (FN) is read.
namespace Thought.vCards
{
    public class vCard
    {
        public vCard(TextReader input)
        {
            foreach (string line in Unfold(input))
            {
                int colon = line.IndexOf(':');
                if (colon <= 0)
                {
                    continue;
                }
                string[] nameAndParameters = line.Substring(0, colon).Split(';');
                string name = nameAndParameters[0];
                int group = name.LastIndexOf('.');
                if (group >= 0)
                {
                    name = name.Substring(group + 1);
                }
                if (name.Equals("FN", StringComparison.OrdinalIgnoreCase) && FormattedName == null)
                {
                    FormattedName = Unescape(line.Substring(colon + 1));
                }
            }
        }

        /// <summary>
        /// The FN property: the name as it is shown; null when the card has none.
        /// </summary>
        public string FormattedName { get; set; }

        /// <summary>
        /// Lines whose next line starts with a space or tab continue on it (RFC 6350 folding).
        /// </summary>
        private static IEnumerable<string> Unfold(TextReader input)
        {
            string current = null;
            string line;
            while ((line = input.ReadLine()) != null)
            {
                if (current != null && line.Length > 0 && (line[0] == ' ' || line[0] == '\t'))
                {
                    current += line.Substring(1);
                    continue;
                }
                if (current != null)
                {
                    yield return current;
                }
                current = line;
            }
            if (current != null)
            {
                yield return current;
            }
        }

        private static string Unescape(string value)
        {
            return value.Replace("\\,", ",").Replace("\\;", ";").Replace("\\n", "\n").Replace("\\N", "\n").Replace("\\\\", "\\");
        }
    }
}
