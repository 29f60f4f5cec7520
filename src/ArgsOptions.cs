/*
 * Command-line options that the CommandLine parser fills from the program arguments.
 */
using System;
using CommandLine;
using MeldeRen;

namespace MeldeRen
{
    public class ArgsOptions
    {
        [Option("env", Default = "PROD", HelpText = "Set initial enviroment")]
        public string enviroment { get; set; }

        [Option("url", HelpText = "URL")]
        public string url { get; set; }

        /// <summary>
        /// Not marked as an Option, so no argument can set it.
        /// </summary>
        public String DefaultURL = "https://downloads.example";
    }
}
