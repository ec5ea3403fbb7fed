/*
 * Turns the command-line tokens into a map from option kind to value, held by a lazily created
 * singleton. AnalysisArg walks the tokens once, looks each one up in ArgMapper and stores the
 * token after it as its value, so it must run before Operations is read. It returns an empty
 * string on success, or an error or hint text otherwise.
 */
using System.Collections.Generic;
using System.Text;

namespace Project.Handler.Utilities
{
    class AnalysisArguments
    {
        static object _lockInit = new object();

        static AnalysisArguments _instance = null;

        /// <summary>
        /// Exact, case-sensitive table from token to kind; "?" and "-h" both map to Help.
        /// </summary>
        Dictionary<string, EnumArg> ArgMapper;

        public Dictionary<EnumArg, string> Operations { get; }

        private AnalysisArguments()
        {
            Operations = new Dictionary<EnumArg, string>();

            InitArgMapper();
        }

        private void InitArgMapper()
        {
            ArgMapper = new Dictionary<string, EnumArg>();
            ArgMapper.Add("?", EnumArg.Help);
            ArgMapper.Add("-h", EnumArg.Help);
            ArgMapper.Add("-d", EnumArg.Delete);
            ArgMapper.Add("-log", EnumArg.LogPath);
        }

        public static AnalysisArguments Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockInit)
                    {
                        if (_instance == null) _instance = new AnalysisArguments();
                    }
                }

                return _instance;
            }

        }

        internal string AnalysisArg(string[] args)
        {
            StringBuilder result = new StringBuilder();
            if (args.Length == 0)
            {
                result.AppendLine("-h for help");
            }
            else
            {
                for (int i = 0; i < args.Length; i++)
                {
                    string param = args[i];
                    EnumArg arg;
                    // An unknown token stops parsing, and options stored before it remain in
                    // Operations.
                    if (!ArgMapper.TryGetValue(param, out arg))
                    {
                        result.AppendLine("\"" + param + "\" is not a available command");
                        break;
                    }

                    //排除帮助命令
                    if (param != "?" && (arg != EnumArg.Help || i + 1 < args.Length))
                    {
                        // The pre-increment moves i onto the value so the loop's own increment
                        // skips it. For example, "-d a;b -log c" stores Delete="a;b" and
                        // LogPath="c". Any following token, even one like "-log", is taken as the
                        // value.
                        if (args.Length == ++i)
                        {
                            result.AppendLine("\"" + param + "\" need a parameter");
                            break;
                        }
                    }

                    // For "?", or "-h" as the last argument, no value is consumed, so the stored
                    // value is the help token itself.
                    Operations[arg] = args[i];

                    Log.WriteLine("command line: " + param + " " + Operations[arg]);
                }

                Log.NewLine();
            }

            return result.ToString();
        }
    }
}
