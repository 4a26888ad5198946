// Stand-in for the maker's content match engine (Obrabex.Sdx.Dlp.Engines), loaded by name at run
// time: it reads a file as text and counts how often the policy's terms occur in it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obrabex.Sdx.ClientServer.CommonData.ClientPolicies;

namespace Obrabex.Sdx.Dlp.Engines.Tika
{
    public class TikaMatchEngine : IMatchEngine
    {
        public int CountMatches(Stream content, IList<string> terms)
        {
            string text = new StreamReader(content).ReadToEnd();
            return terms.Sum(term => Count(text, term));
        }

        private static int Count(string text, string term)
        {
            int count = 0;
            for (int at = text.IndexOf(term, StringComparison.OrdinalIgnoreCase); at >= 0; at = text.IndexOf(term, at + term.Length, StringComparison.OrdinalIgnoreCase))
            {
                count++;
            }
            return count;
        }
    }
}
