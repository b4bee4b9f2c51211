using System.Collections.Generic;
namespace cz.ralnoria.telvator.utils.cmdline
{
    /// <summary>
    /// Registry of known options and the parser that fills them from an argument array; parsing
    /// again clears the results of the previous run.
    /// </summary>
    public class CmdParameters
    {
        private List<CmdParameter> allParameters;
        private Dictionary<char, CmdParameter> parametersShortNameMap;
        private Dictionary<string, CmdParameter> parametersLongNameMap;
        public List<string> FileNameArguments { get; private set; }
        public CmdParameters()
        {
            allParameters = new List<CmdParameter>();
            parametersLongNameMap = new Dictionary<string, CmdParameter>();
            parametersShortNameMap = new Dictionary<char, CmdParameter>();
            FileNameArguments = new List<string>();
        }

        /// <summary>
        /// Gets an array of all command line parameters.
        /// </summary>
        public CmdParameter[] All
        {
            get
            {
                return allParameters.ToArray();
            }
        }

        /// <summary>
        /// Registers a new parameter. Both long and short version can be used,
        /// but there must be at least one present. That is, if the shortName parameter
        /// is zero, then the longName must be supplied and it must be non-empty.
        /// </summary>
        /// <param name="shortName">Short parameter name with value 0 for no short name version</param>
        /// <param name="longName">Long parameter name or "" no long name version</param>
        /// <param name="hasArgument">Can the parameter have an argument</param>
        /// <returns>the registered parameter</returns>
        public CmdParameter AddParameter(char shortName, string longName, bool hasArgument)
        {
            // An empty long name is treated like null, so it is never entered into the long name
            // lookup.
            if (longName == "")
            {
                longName = null;
            }
            if (shortName == '\0' && longName == null)
            {
                // Neither name was given, so the parameter could never be matched on the command
                // line.
                throw new System.ArgumentNullException();
            }
            CmdParameter param = new CmdParameter(shortName, longName, hasArgument);
            allParameters.Add(param);
            if (longName != null)
            {
                // Dictionary.Add throws ArgumentException for a name already registered; by then
                // the parameter is in allParameters but possibly not in the short name lookup.
                parametersLongNameMap.Add(longName, param);
            }
            if (shortName != '\0')
            {
                parametersShortNameMap.Add(shortName, param);
            }
            return param;
        }

        /// <summary>
        /// Registers new parameters having only short name version.
        /// </summary>
        /// <param name="shortName">Single character parameter name</param>
        /// <param name="hasArgument">Can the parameter have an argument</param>
        /// <returns>the registered parameter</returns>
        public CmdParameter AddShortParameter(char shortName, bool hasArgument)
        {
            return AddParameter(shortName, null, hasArgument);
        }

        /// <summary>
        /// Registers new parameters having only long name version.
        /// </summary>
        /// <param name="longName">Multi character parameter name</param>
        /// <param name="hasArgument">Can the parameter have an argument</param>
        /// <returns>the registered parameter</returns>
        public CmdParameter AddLongParameter(string longName, bool hasArgument)
        {
            return AddParameter('\0', longName, hasArgument);
        }

        private void ResetParams()
        {
            FileNameArguments.Clear();
            // A parameter with both names is reached twice here, which is harmless since Reset
            // only clears state.
            foreach (CmdParameter param in parametersShortNameMap.Values)
            {
                param.Reset();
            }
            foreach (CmdParameter param in parametersLongNameMap.Values)
            {
                param.Reset();
            }
        }

        /// <summary>
        /// Gets a command line parameter found at string arg.
        /// </summary>
        /// <param name="arg">string argument from the command line to be examined</param>
        /// <returns>null if there's no parameter at given argument
        /// or the CmdParameter instance that starts at arg.</returns>
        private CmdParameter GetParameter(string arg)
        {
            // Anything not starting with a dash is a plain argument, which the caller collects as
            // a file name.
            if (!arg.StartsWith("-"))
            {
                return null;
            }
            if (arg.Length == 1)
            {
                throw new CmdParameterFormatException(arg);
            }
            string longName;
            if (arg.StartsWith("--"))
            {
                if (arg.Length == 2)
                {
                    throw new CmdParameterFormatException(arg);
                }
                longName = arg.Substring(2);
                if (!parametersLongNameMap.ContainsKey(longName))
                {
                    throw new CmdParameterUnknownException(longName);
                }
                return parametersLongNameMap[longName];
            }
            // here we know we have only a single dash at beginning so that further inspection is required
            if (arg.Length != 2)
            {
                throw new CmdParameterFormatException(arg);
            }
            char c = arg[1];
            if (!parametersShortNameMap.ContainsKey(c))
            {
                throw new CmdParameterUnknownException("" + c);
            }
            return parametersShortNameMap[c];
        }

        /// <summary>
        /// Parses command line obtained directly from the CLR. Mainly, the Main(string[] args) method.
        /// </summary>
        public void Parse(string[] args)
        {
            ResetParams();
            for (int i = 0; i < args.Length; i++)
            {
                CmdParameter param = GetParameter(args[i]);
                if (param != null)
                {
                    // Checked before IsPresent is set so that the first occurrence always passes.
                    if (param.IsPresent && !param.MultipleOccurrences)
                    {
                        throw new CmdParameterCannotBeRepeatedException(param);
                    }
                    param.IsPresent = true;
                    if (param.HasArgument)
                    {
                        if (i + 1 == args.Length)
                        {
                            throw new CmdParameterMissingArgumentException(param);
                        }
                        string arg = args[i + 1];
                        // A following value that starts with a dash is taken as the next option,
                        // so an option argument can never begin with a dash, even a negative
                        // number.
                        if (arg.StartsWith("-"))
                        {
                            throw new CmdParameterMissingArgumentException(param);
                        }
                        param.Arguments.Add(arg);
                        // Skips the consumed value so it is not seen again as an option or a file
                        // name.
                        i++; // skip following argument as it has been processed already
                    }
                }
                else
                {
                    // Plain arguments keep their command line order and may appear anywhere
                    // between options.
                    FileNameArguments.Add(args[i]);
                }
            }
        }
    }
}
