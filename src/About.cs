/*
 * Provides fixed descriptive text about the library through four static get-only string
 * properties, each building its text by concatenating literals; they keep no state, so they can be
 * read in any order.
 */
using System;

namespace Rennetix
{
    public class About
    {
        public static string Description
        {
            get
            {
            // Each literal except the last ends with \r\n, so the result reads as separate lines
            // and carries no trailing line break.
            return ("This DLL contain my most used functions. I am currently learning to program (always learning)\r\n" +
                    "  Some of the codes were ported from  my visual C++ and Java Libraries. It uses .Net framework 2.0 \r\n" +
                    " DevTwo has joined the project since version 2.0, and a lot of good stuff came out. lib is supported by DevTwo & DevOne \r\n" +
                    " Research from: \r\n" +
                    " STFS Package: free60, 360haven, ToolAuthor's X360 and lots of random websites I came across \r\n" +
                    " Others: from reading lots of books and using Google to research \r\n" +
                    " Special thanks to: Everyone at 360Haven.com, HelperOne, HelperTwo,HelperThree - always there to answer any programming questions");
                    }
        }
            public static string Legal
            {
                get{
            // Same layout as Description: three lines, with no break after the last.
            return ("The Programmer does not take credit for the invention of said objects, but merely rewriting them \r\n"+
                    " Cryptographic methods, Any media, such as pictures or audio, belongs to the respected owners\r\n"+
                    "  Do not make profit off this Library!");
                    }
            }
        public static string Programmer
         {
            get
            {
                // A single line with no line break.
                return ("alias: DevOne (From:2.0.0) DevTwo");
            }
        }
        public static string Release
        {
            get
            {
                // Unlike the other properties, every entry here ends with \r\n, the last included,
                // so the text ends with a line break; each line pairs a version with its date.
                return ("Version: 1.0.0 Date: 24/08/2011 \r\n" +
                          "Version: 1.1.0 Date: 06/09/2011 \r\n" +
                          "Version: 1.2.0 Date: 07/10/2011 \r\n" +
                          "Version: 1.2.1 Date: 08/10/2011 \r\n" +
                          "Version: 1.3.0 Date: 29/11/2011 \r\n" +
                          "Version: 1.3.2 Date: 12/01/2012 \r\n" +
                          "Version: 2.0.0 Date: 16/08/2012 \r\n" +
                          "Version: 2.1.0 Date: unreleased \r\n" +
                          "Version: 2.2.0 Date: 06/01/2013 \r\n");
            }
        }
    }
}
