// Replacement for the Microsoft Translator V2 HTTP service that the app calls: a web service on
// loopback answering GetLanguagesForTranslate, GetLanguagesForSpeak, Translate and Speak in the
// service's formats, translating with Debian's apertium and speaking with espeak-ng. The app keeps
// its addresses; it reaches this service as its HTTP proxy (http_proxy=http://127.0.0.1:PORT).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Translator
{
    public static class Program
    {
        /// <summary>
        /// Usage: Translator PORT
        /// </summary>
        public static void Main(string[] args)
        {
            Start(int.Parse(args[0])).WaitForShutdown();
        }

        public static WebApplication Start(int port)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            WebApplication app = builder.Build();
            app.Urls.Add("http://127.0.0.1:" + port);
            app.MapGet("/V2/Http.svc/GetLanguagesForTranslate", () => Serialized(Modes().Keys.SelectMany(pair => pair).Distinct().OrderBy(code => code).ToList()));
            app.MapGet("/V2/Http.svc/GetLanguagesForSpeak", () => Serialized(SpeakLanguages()));
            app.MapGet("/V2/Http.svc/Translate", (string from, string to, string text) => Translate(from, to, text));
            app.MapGet("/V2/Http.svc/Speak", (string text, string language) => Speak(text, language));
            app.Start();
            return app;
        }

        private static IResult Serialized<T>(T value)
        {
            MemoryStream stream = new MemoryStream();
            new DataContractSerializer(typeof(T)).WriteObject(stream, value);
            return Results.Bytes(stream.ToArray(), "application/xml");
        }

        /// <summary>
        /// The installed apertium pairs by their two languages, as the app names them ("eng-spa"
        /// gives en and es).
        /// </summary>
        private static Dictionary<string[], string> Modes()
        {
            Dictionary<string[], string> modes = new Dictionary<string[], string>();
            foreach (Match mode in Regex.Matches(Run("apertium", null, "-l"), @"^\s*([a-z]{2,3})-([a-z]{2,3})\s*$", RegexOptions.Multiline))
            {
                modes[new[] { Code(mode.Groups[1].Value), Code(mode.Groups[2].Value) }] = mode.Value.Trim();
            }
            return modes;
        }

        private static string Code(string apertiumCode)
        {
            CultureInfo culture = CultureInfo.GetCultures(CultureTypes.NeutralCultures).FirstOrDefault(c => c.ThreeLetterISOLanguageName == apertiumCode);
            return apertiumCode.Length == 3 && culture != null ? culture.TwoLetterISOLanguageName : apertiumCode;
        }

        /// <summary>
        /// espeak-ng's languages, and the language of each regional voice ("en-gb" gives en too).
        /// </summary>
        private static List<string> SpeakLanguages()
        {
            IEnumerable<string> voices = Run("espeak-ng", null, "--voices").Split('\n').Skip(1).Select(line => line.Split(' ', StringSplitOptions.RemoveEmptyEntries)).Where(words => words.Length > 1).Select(words => words[1]);
            return voices.Concat(voices.Select(code => code.Split('-')[0])).Distinct().OrderBy(code => code).ToList();
        }

        /// <summary>
        /// Through a direct pair, else through Spanish; a pair that can't be had, or the same
        /// language twice, answers 400.
        /// </summary>
        private static IResult Translate(string from, string to, string text)
        {
            Dictionary<string[], string> modes = Modes();
            Func<string, string, string> mode = (a, b) => modes.Where(m => m.Key[0] == a && m.Key[1] == b).Select(m => m.Value).FirstOrDefault();
            if (mode(from, to) != null)
            {
                return Serialized(Run("apertium", text, "-u", mode(from, to)).Trim());
            }
            if (from != to && mode(from, "es") != null && mode("es", to) != null)
            {
                return Serialized(Run("apertium", Run("apertium", text, "-u", mode(from, "es")), "-u", mode("es", to)).Trim());
            }
            return Results.BadRequest("No translation from '" + from + "' to '" + to + "'.");
        }

        private static IResult Speak(string text, string language)
        {
            if (!SpeakLanguages().Contains(language))
            {
                return Results.BadRequest("No voice for '" + language + "'.");
            }
            string file = Path.GetTempFileName();
            try
            {
                Run("espeak-ng", null, "-v", language, "-w", file, text);
                return Results.Bytes(File.ReadAllBytes(file), "audio/wav");
            }
            finally
            {
                File.Delete(file);
            }
        }

        private static string Run(string program, string input, params string[] arguments)
        {
            ProcessStartInfo start = new ProcessStartInfo(program) { RedirectStandardInput = true, RedirectStandardOutput = true, StandardInputEncoding = new UTF8Encoding(false) };
            foreach (string argument in arguments)
            {
                start.ArgumentList.Add(argument);
            }
            using (Process process = Process.Start(start))
            {
                process.StandardInput.Write(input ?? string.Empty);
                process.StandardInput.Close();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }
    }
}
